using UnityEngine;

/// <summary>
/// Moves the battle camera along the road, within the backdrop; it starts in the middle.
/// </summary>
public class ScrollBattle : MonoBehaviour
{
    private const float RoadWidth = 768;

    private Camera battleCamera;

    public bool ScrollEnabled { get; private set; }

    public void Init(bool scrollEnabled, BackgroundManager backgroundManager, Camera battleCamera)
    {
        ScrollEnabled = scrollEnabled;
        this.battleCamera = battleCamera;
        ScrollTo(0);
    }

    /// <summary>
    /// Centres the camera on x, kept so the view does not leave the road.
    /// </summary>
    public void ScrollTo(float x)
    {
        float halfView = battleCamera.orthographicSize * battleCamera.aspect;
        float limit = Mathf.Max(0, RoadWidth / 2 - halfView);
        Vector3 position = battleCamera.transform.position;
        position.x = Mathf.Clamp(x, -limit, limit);
        battleCamera.transform.position = position;
    }
}
