using UnityEngine;

/// <summary>
/// Raises its sprites by the depth offset of the road: the farther along z, the higher on screen.
/// </summary>
public class ApplySpriteOffsetY : MonoBehaviour
{
    private const float OffsetYPerZ = 1f;

    public static float Get(float z)
    {
        return z * OffsetYPerZ;
    }

    private void LateUpdate()
    {
        Vector3 pos = transform.localPosition;
        pos.y = Get(transform.position.z);
        transform.localPosition = pos;
    }
}
