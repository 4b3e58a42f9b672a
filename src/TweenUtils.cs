using DG.Tweening;

public static class TweenUtils
{
    /// <summary>
    /// Kills the tween if there is one and clears the reference.
    /// </summary>
    public static void KillAndNull<T>(ref T tween, bool complete = false) where T : Tween
    {
        if (tween == null)
            return;

        T killed = tween;
        tween = null;
        killed.Kill(complete);
    }
}
