using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The front of a sandstorm wave: as it sweeps left it pushes each unit it passes.
/// </summary>
public class FxPushWall : MonoBehaviour
{
    // The wall starts at the right edge of the sand layers.
    private const float StartX = 766;

    private float duration;
    private float range;
    private float lastX;
    private readonly List<ICommonBehaviour> pushed = new List<ICommonBehaviour>();

    /// <summary>
    /// Each unit the wall passes is pushed left by range over duration seconds.
    /// </summary>
    public static FxPushWall Attach(Transform container, float duration, float range)
    {
        var wall = new GameObject("push_wall").AddComponent<FxPushWall>();
        wall.transform.SetParent(container, false);
        wall.transform.localPosition = Vector3.right * StartX;
        wall.duration = duration;
        wall.range = range;
        wall.lastX = wall.transform.position.x;
        return wall;
    }

    private void FixedUpdate()
    {
        float x = transform.position.x;
        if (x < lastX && GameController.Instance != null)
        {
            foreach (ICommonBehaviour unit in GameController.Instance.UnitRegister.Units)
            {
                if (unit.IsDead || pushed.Contains(unit) || unit.XYZ.x < x || unit.XYZ.x > lastX)
                    continue;

                pushed.Add(unit);
                if (GameController.Instance.PushManager.IsCanApplyPushTo(unit))
                    GameController.Instance.PushManager.ApplyPushTo(unit, range, -1, duration, Ease.OutQuad);
            }
        }
        lastX = x;
    }
}
