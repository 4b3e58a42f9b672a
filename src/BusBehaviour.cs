/*
 * Runs the player's bus as a base. Init reads durability and shield from the bus features, builds
 * the health bar with the damageable part windows, registers the unit and raises BusInited.
 * Attacked subtracts damage and spreads any shield loss over the queued parts. On death, the door
 * locks, base-destroyed is raised and the explosions play once the bus stops slowing.
 * BeginVictoryMove stops spawning and drives off after the driver has left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BusBehaviour : CommonBaseBehaviour
{
	/// <summary>
	/// Both events start with empty handlers so they can be raised without null checks.
	/// </summary>
	public event Action ExplosionsFinished = () => { };
	public event Action BusInited = () => { };

	public const float BusWidth = 300f;
	public const float BusHalfWidth = 150f;
	public const float BusRight = -197f;
	public const float BusExtraHalfWidthForAttackers = 10f;
	public const float BusMinZ = 72f;

	[SerializeField] private GameObject explosionOnDeath;

	private AnimationEventHandler explosion1, explosion2, explosion3, explosion4;

	private const int HealthBarWidth = 60;

	private const float BusCenterX = -347f;

	public override CreatureTemplate.CreatureType CreatureType { get { return CreatureTemplate.CreatureType.h_base; } }

	public BattleBus Bus { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		Bus = GetComponent<BattleBus>();
	}

	private void OnDisable()
	{
		// The GameController may already be gone when this is disabled, so unregistering is
		// skipped then.
		if (GameController.Instance != null)
		{
			GameController.Instance.UnitRegister.UnregisterUnit(this);
		}
	}

	public override void Init(UnitTeam team)
	{
		base.Init(team);
	
		explosion1 = explosionOnDeath.transform.Find("explosion1").GetComponent<AnimationEventHandler>();
		explosion2 = explosionOnDeath.transform.Find("explosion2").GetComponent<AnimationEventHandler>();
		explosion3 = explosionOnDeath.transform.Find("explosion3").GetComponent<AnimationEventHandler>();
		explosion4 = explosionOnDeath.transform.Find("explosion4").GetComponent<AnimationEventHandler>();

		Width = 320f;
		Depth = 1000f;

		// Only the shield from placed parts is stored, as the baseline CheckDamageForShieldParts
		// compares against.
		lastShieldValue = BusManager.Instance.GetFeatureValue(BusManager.Feature.Shield, BusManager.FeatureSource.PlacedParts);
		int dur = BusManager.Instance.GetFeatureValue(BusManager.Feature.Durability, BusManager.FeatureSource.Full);
		HealthPoints = new HealthPoints(dur, lastShieldValue);
		HealthPoints.RestoreFullShield();
	
		// The bar stays hidden until the bus raises CarSlowsFinished.
		HealthBar.HiddenByPreparing = true;
		var hpList = new List<HealthPoints>();
		hpList.Add(HealthPoints);
		var hpParts = new List<HealthPoints>();
		partsForDamage = Bus.Presenter.GetWindowsForMakeDamage();
		if (partsForDamage != null)
		{
			HealthBar.ShowHealthWhenFull = true;
			foreach (var partWindow in partsForDamage)
				hpParts.Add(partWindow.HP);
		}
		// The bar gets the parts in reverse queue order, so the part damaged first, at the queue's
		// head, is last in the bar's list.
		hpParts.Reverse();
		HealthBar.Init(hpList, hpParts, HealthPoints.ValueType.HP, HealthPoints.ValueType.HP);

		Bus.CarSlowsFinished += OnBusSlowsFinished;
		Type = UnitType.Base;
		GameController.Instance.UnitRegister.RegisterUnit(this);
		InitSounds();
		SoundManager.Instance.AddBattleAudioChecker(Bus.CarAudioSource, (paused) =>
		{
			return !paused;
		});
		BusInited();
	}

	void OnBusSlowsFinished()
	{
		HealthBar.HiddenByPreparing = false;
	}

	private int lastShieldValue;
	private Queue<CarPartBase> partsForDamage;

	public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
	{
		PlayBarricadeAttackedSound();
		// After this team has won, hits still play the sound but do nothing else.
		if(GameController.Instance.IsTeamWon(Team))
			return false;

		var hitTransform = options.TryGet<Transform>(AttackOption.TransformPosition, null);

		if (IsDead || dealer == null)
			return false;

		Vector3 spawnPos;
		if (hitTransform != null)
		{
			spawnPos = hitTransform.position + new Vector3(20f, 0f, 0f);
			SpawnSparkOnHit(hitTransform.position);
		}
		else
		{
			BossBehaviour boss = dealer as BossBehaviour;
			// Without a hit point, damage text goes 20 units left of the dealer, or 140 units
			// right of the bus when the dealer is a boss.
			spawnPos = boss == null ? (dealer.XYZ + new Vector3(-20f, 0f, 0f)) : (XYZ + new Vector3(140f, 0f, 0f));
		}

		base.Attacked(dealer, damage, dmgType, dmgDirX, options);

		if (!Settings.Instance.LocalSave.IsImmortalBasesOn)
			HealthPoints.Subtract(damage, options.TryGet<bool>(AttackOption.DamagePastShield, false));

		// Must run after Subtract, because it reads the shield that damage just lowered.
		CheckDamageForShieldParts();

		SpawnDamageTextOnHit(spawnPos, damage);

		DoBlinkOnHit();

		Bus.ShakeCarcassOnHit();

		if (IsDead)
		{
			GameController.Instance.UnitRegister.UnregisterUnit(this);
			Bus.Spawner.LockDoorNow();
			RaiseBaseDestroyed();
			StartCoroutine(CoDeathExplosion());

			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns shield loss into damage on the queued part windows. For example, if the shield falls
	/// from 100 to 70 and the head part's HP.Total is 20, Attacked(30) runs on it and, if
	/// destroyed, the part leaves the car and the player's owned parts, then the next part gets
	/// Attacked(10). Remaining damage drops by the Total read before each hit, and the queue
	/// becomes null once empty.
	/// </summary>
	private void CheckDamageForShieldParts()
	{
		if (partsForDamage == null)
			return;
		var shield = HealthPoints.ShieldCurrent;
		if (lastShieldValue == shield)
			return;
		int shieldDamage = lastShieldValue - shield;
		lastShieldValue = shield;
		if (shieldDamage < 0)
		{
			Debug.LogWarning("Look bus shield healed, remove this warning, if bus can restore shield");
			return;
		}
		int dmg = shieldDamage;
		while (dmg > 0 && partsForDamage != null)
		{
			var nextPart = partsForDamage.Peek();
			var hpTotal = nextPart.HP.Total;
			var isDestroyed = nextPart.Attacked(dmg);
			if (isDestroyed)
			{
				nextPart.OwnedPart.SetNoCar();
				CarPartsManager.Instance.DeleteUnequippedOwnedPart(nextPart.OwnedPart.Id, 1);
				partsForDamage.Dequeue();
				if (partsForDamage.Count < 1)
					partsForDamage = null;
			}
			dmg -= hpTotal;
		}
	}

	/// <summary>
	/// Waits while the bus is still slowing, then detaches ExplosionOnDeath so the blasts stay in
	/// place while the bus moves back. Four explosions then follow 0.4 s of fixed time apart.
	/// </summary>
	private IEnumerator CoDeathExplosion()
	{
		if (Bus != null)
		{
			while (Bus.CarState == CommonCar.State.Slows)
				yield return WaitFor.FixedUpdate;
		}
		PlayBarricadeExplosionSound();
		explosionOnDeath.transform.parent = null;
		explosionOnDeath.SetActive(true);
		const float delay = 0.4f;
		if (Bus != null)
		{
			Bus.CarState = CommonCar.State.MoveBack;
		}
		// The hide callback is set before the explosion is activated, so its animation event
		// already has a handler.
		explosion1.AnimationEvent = () =>
		{
			explosion1.gameObject.SetActive(false);
		};
		explosion1.gameObject.SetActive(true);
		var endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		explosion2.AnimationEvent = () =>
		{
			explosion2.gameObject.SetActive(false);
		};
		explosion2.gameObject.SetActive(true);
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		explosion3.AnimationEvent = () =>
		{
			explosion3.gameObject.SetActive(false);
		};
		explosion3.gameObject.SetActive(true);
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		explosion4.AnimationEvent = () =>
		{
			explosion4.gameObject.SetActive(false);
		};
		explosion4.gameObject.SetActive(true);
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		ExplosionsFinished();
	}

	public void BeginVictoryMove()
	{
		Bus.Spawner.Stop();
		Bus.Spawner.LockDoorNow();
		StartCoroutine(CoWaitForBillAndMove());
	}

	/// <summary>
	/// Waits until the DriverMoveFromBus object is inactive before the bus starts moving.
	/// </summary>
	private IEnumerator CoWaitForBillAndMove()
	{
		while (Bus.DriverMoveFromBus.gameObject.activeSelf)
			yield return WaitFor.FixedUpdate;

		Bus.CarState = CommonCar.State.Moving;
	}
}
