using UnityEngine;

/// <summary>
/// The part of the road where items can be dropped.
/// </summary>
public class DropAreaViewer : MonoBehaviour
{
    [SerializeField] private float minX = -250;
    [SerializeField] private float maxX = 200;
    [SerializeField] private float minZ = GameController.RoadMinZ;
    [SerializeField] private float maxZ = GameController.RoadMaxZ;

    public float MinX
    {
        get { return minX; }
    }

    public float MaxX
    {
        get { return maxX; }
    }

    public float MinZ
    {
        get { return minZ; }
    }

    public float MaxZ
    {
        get { return maxZ; }
    }
}
