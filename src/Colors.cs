/*
 * Holds one shared read-only colour constant, set to plain white.
 */
using UnityEngine;

public static class Colors
{
    public static readonly Color DefaultUnitColor = Color.white;
}
