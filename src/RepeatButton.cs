using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a Button: each press raises Clicked with the count of presses in a row (0 for the
/// first); a pause longer than RepeatInterval starts the count again.
/// </summary>
public class RepeatButton : MonoBehaviour
{
    private const float RepeatInterval = 0.5f;

    public event Action<int> Clicked = (repeatCount) => { };

    private int repeatCount;
    private float lastClickTime = float.MinValue;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        repeatCount = Time.unscaledTime - lastClickTime <= RepeatInterval ? repeatCount + 1 : 0;
        lastClickTime = Time.unscaledTime;
        Clicked(repeatCount);
    }

    /// <summary>
    /// 1 at first, 10 from the first threshold of repeats, 100 from the second.
    /// </summary>
    public static byte GetRepeatMultiplier(int repeatCount, int firstThreshold, int secondThreshold)
    {
        if (repeatCount >= secondThreshold)
            return 100;
        if (repeatCount >= firstThreshold)
            return 10;
        return 1;
    }
}
