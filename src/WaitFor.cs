using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines do not allocate one on every step.
/// </summary>
public static class WaitFor
{
    public static readonly WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();
}
