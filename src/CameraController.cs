/*
 * Shakes the camera by tweening two separate offsets, one for ground hits and one for bullet
 * shots, and writes their sum to the local position. Because the offsets are kept apart, both
 * shakes can overlap without overwriting each other. Starting either shake again kills its running
 * tween first, and each tween clears its own field when killed.
 */
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	private const int BulletShotLength = 4;

	private const float DurationForward = 0.016f;

	private const float DurationBack = 0.096f;

	private Tween shakeOnGroundHit;

	private Tween shakeOnBulletShot;

	private Vector3 currentGroundHitOffset;

	private Vector3 currentBulletShotOffset;

	public void ShakeOnGroundHit(float duration, int multiplier = 1)
	{
		if (shakeOnGroundHit != null)
		{
			TweenUtils.KillAndNull(ref shakeOnGroundHit);
		}
		// DOTween's Shake takes duration, strength, vibrato, randomness and fadeOut here, with the
		// strength scaled by multiplier.
		shakeOnGroundHit = DOTween.Shake(() => currentGroundHitOffset, delegate(Vector3 v)
		{
			currentGroundHitOffset = v;
			UpdatePosition();
		}, duration, new Vector3(2.5f, 5f, 0f) * multiplier, 20, 90f, true).OnKill(delegate
		{
			shakeOnGroundHit = null;
		});
	}

	public void ShakeOnBulletShot()
	{
		if (shakeOnBulletShot != null)
		{
			TweenUtils.KillAndNull(ref shakeOnBulletShot);
		}
		float angle = Random.Range(0f, Mathf.PI * 2f);
		// The kick is 4 units in a random direction on the x-y plane. It is added to the current
		// offset, so a shot that interrupts another kicks from wherever the camera is.
		Vector3 kick = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * BulletShotLength;
		Vector3 to = currentBulletShotOffset + kick;
		// Moves out to the kick point over 0.016 s, then back to zero over 0.096 s.
		shakeOnBulletShot = DOTween.Sequence().Append(DOTween.To(() => currentBulletShotOffset, delegate(Vector3 v)
		{
			currentBulletShotOffset = v;
			UpdatePosition();
		}, to, DurationForward)).Append(DOTween.To(() => to, delegate(Vector3 v)
		{
			currentBulletShotOffset = v;
			UpdatePosition();
		}, Vector3.zero, DurationBack))
			.OnKill(delegate
			{
				shakeOnBulletShot = null;
			});
	}

	private void UpdatePosition()
	{
		// Both setters call this, so either shake updates the combined offset.
		base.transform.localPosition = currentGroundHitOffset + currentBulletShotOffset;
	}

	/// <summary>
	/// Stops only the ground-hit shake; the bullet kick is also killed in OnDestroy.
	/// </summary>
	public void StopShake()
	{
		TweenUtils.KillAndNull(ref shakeOnGroundHit, true);
	}

	public void OnDestroy()
	{
		StopShake();
		TweenUtils.KillAndNull(ref shakeOnBulletShot, true);
	}
}
