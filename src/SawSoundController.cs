/*
 * Drives a saw's sound through None, Start, Loop and Release on its own AudioSource, which is
 * added to the battle unit. SawStart plays the start clip and then waits for it to stop before
 * switching to the looping state. SawRelease plays the release clip. Any pending wait is cancelled
 * first, so only the latest request can change the state.
 */
using System;
using System.Collections;
using UnityEngine;

public class SawSoundController
{
	public enum State
	{
		None,

		Start,
		Loop,
		Release
	}

	private SawBehaviour behaviour;
	private State currentState;
	private AudioSource source;
	private Coroutine wait;

	public void Init(SawBehaviour behaviour)
	{
		this.behaviour = behaviour;
		currentState = State.None;
		source = behaviour.BattleUnit.gameObject.AddComponent<AudioSource>();

		SoundManager.Instance.SetBattleMixerGroupToSource(source);
	}

	private void ChangeState(State state)
	{
		if (state != State.None)
		{
			// If a clip is still playing, the None state is sent to PlaySaw before the new state
			// is played.
			if (source.isPlaying)
				SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlaySaw(State.None, source));
		}

		source.loop = state == State.Loop;

		currentState = state;

		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlaySaw(currentState, source));
	}

	public void SawStart()
	{
		// Cancelling the pending wait first stops an earlier call's delayed switch to Loop from
		// firing after a newer request.
		ClearWait();
		switch (currentState)
		{
			case State.None: ChangeState(State.Start); wait = behaviour.StartCoroutine(CoWait(() => ChangeState(State.Loop))); break;
			case State.Start: break;
			case State.Release:
				
				if (!source.isPlaying)
				{
					ChangeState(State.Start);
					wait = behaviour.StartCoroutine(CoWait(() => ChangeState(State.Loop)));
				}
				else
				{
					// The release clip is still playing, so SawStart is retried once it ends; that
					// retry then goes through the not-playing branch.
					wait = behaviour.StartCoroutine(CoWait(() => SawStart()));
				}
				break;
			case State.Loop: break;
			default: throw new Exception("Unexpected SawSoundController.currentState: " + currentState);
		}
	}

	public void SawRelease()
	{
		ClearWait();
		if (currentState == State.None || currentState == State.Release)
			return;

		ChangeState(State.Release);
	}

	private IEnumerator CoWait(Action action)
	{
		while (source.isPlaying)
		{
			yield return WaitFor.FixedUpdate;
		}

		action();
	}

	private void ClearWait()
	{
		if (wait != null)
		{
			behaviour.StopCoroutine(wait);
			wait = null;
		}
	}
}
