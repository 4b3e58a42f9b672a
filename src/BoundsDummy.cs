/*
 * Holds a copy of another IBounds moved by a 2D shift, with x added to Left and Right and y to
 * Front and Back.
 */
using UnityEngine;

public class BoundsDummy : IBounds
{
	public float Left { get; private set; }

	public float Right { get; private set; }

	public float Front { get; private set; }

	public float Back { get; private set; }

	public void Set(IBounds copyFrom, Vector2 shift)
	{
		Left = copyFrom.Left + shift.x;
		Right = copyFrom.Right + shift.x;
		Front = copyFrom.Front + shift.y;
		Back = copyFrom.Back + shift.y;
	}
}
