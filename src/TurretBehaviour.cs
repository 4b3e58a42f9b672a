/*
 * Support turret that spawns and then loops for as long as it lives. Each pass it searches for a
 * target; with one, it plays Aim and then fires through repeated Fire clips until a round can no
 * longer be spent. After firing it sparks, damages itself and recharges while overheat visuals
 * play; with no target it idles. Shots come from animation events in the Fire state, while the
 * shooting coroutine only watches the ammo. Init sets the stats from item upgrade values and then
 * starts the state loop.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

// ItemHuman - Турель. Появляется на поле и стреляет по врагам.
//			   Расстреляв боезапас, перегревается, получает урон и перезаряжается.

public class TurretBehaviour: CommonBaseBehaviour, NoiseManager.INoiseEntity
{
	private const float OverheatFadeInTime = 0.1f;

	private TimelessWhileChecker coStatesWhileChecker = new TimelessWhileChecker();
	private float particlesDefaultAlpha;
	private float rechargeTime;
	private float overheatFadeOutTime;
	private float overheatDelayTime;
	private UnitShootingUtils shootingUtils = new UnitShootingUtils();
	private DG.Tweening.Sequence overheatTween;
	private int debugBulletsSpawned = 0;
	private FxDamageText debugDmgText;

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private BoxCollider boxCollider;
	[SerializeField]
	private AnimationEventHandler animationEventHandler;
	[SerializeField]
	private SpriteRenderer overheatSprite;
	[SerializeField]
	private FxBlackSmoke overheatSmoke;
	[SerializeField]
	private SoundList shootSoundList;
	[SerializeField]
	private Sprite afterDeath;
	[SerializeField]
	private Sprite afterSuicide;

	private UnitTargeter Targeter { get; set; }
	private ICommonBehaviour Target { get; set; }

	public NoiseManager.NoiseEmitter NoiseEmitter { get; set; }
	public override CreatureTemplate.CreatureType CreatureType { get { return CreatureTemplate.CreatureType.item_turret; } }

	protected override void Awake()
	{
		base.Awake();

		// Width and depth are the collider's full size, taken as twice its half extents.
		Width = boxCollider.bounds.extents.x * 2;
		Depth = boxCollider.bounds.extents.z * 2;

		Targeter = new UnitTargeter();

		animationEventHandler.AnimationEvent = OnAnimationEvent;
	}

	public override void Init(UnitTeam team)
	{
		base.Init(team);

		Creature = new CreatureInstance(UnitsManager.Instance.GetCreature(CreatureType), UnitUpgradeManager.Instance.GetBonusBattle(CreatureType));
		Type = UnitType.Support;

		// Damage and ammo come from the turret's upgrade values, rounded to the nearest integer;
		// hit points are truncated instead.
		Creature.Weapon.Damage.Value = Mathf.RoundToInt(BattleItemUpgradeManager.Instance.GetParameterValue(CreatureType, BattleItemUpgradeManager.UpgradeType.StatDamage));
		int spawnedAmmo = Mathf.RoundToInt(BattleItemUpgradeManager.Instance.GetParameterValue(CreatureType, BattleItemUpgradeManager.UpgradeType.StatAmount));
		Creature.Weapon.Cage = new AmmoCage(spawnedAmmo);
		if (Settings.Instance.LocalSave.IsDebugEffectsOn)
			DebugText(spawnedAmmo.ToString());
		int hp = (int)BattleItemUpgradeManager.Instance.GetParameterValue(CreatureType, BattleItemUpgradeManager.UpgradeType.StatHp);
		HealthPoints = new HealthPoints(hp);
		HealthBar.Init(HealthPoints, false, false);

		particlesDefaultAlpha = overheatSmoke.StartColor.a;

		AudioSource = gameObject.AddComponent<AudioSource>();

		SoundManager.Instance.SetMasterMixerGroupToSource(AudioSource);
		shootSoundList.Init(SoundManager.Instance.PlaySound);

		Targeter.Init(Spawner.TeamToDir(team), this, Targeter.GetHumanTargets(), creatureCanMove: false, Creature.Template.AoeRadius, Creature.Template.AoeHalfRadiusZ);
		shootingUtils.Init(Targeter, GetBulletSpawnPos, Creature.Weapon.RangeRadius, Creature.Weapon.ShootAngle);

		rechargeTime = BattleParams.Instance.TurretRechargeTime;
		overheatFadeOutTime = rechargeTime / 4;
		// The fade-in, the hold and the fade-out add up to rechargeTime. For example, rechargeTime
		// 2 gives fade-out 0.5 and hold 2 − 0.1 − 0.5 = 1.4.
		overheatDelayTime = rechargeTime - OverheatFadeInTime - overheatFadeOutTime;

		GameController.Instance.UnitRegister.RegisterUnit(this);

		StartCoroutine(CoStates());
	}

	private IEnumerator CoStates()
	{
		if (IsDead)
			throw new Exception("Turret.CoStates(): IsDead is true.");

		yield return CoSpawn();

		while (!IsDead)
		{
			coStatesWhileChecker.CheckTimelessWhile(() => CreatureType + " " + GetType());

			// A dead target is cleared so the search does not get it back as the current target.
			if (Target != null && Target.IsDead)
				Target = null;

			Target = Targeter.FindBestDistTargetForRangedHumanAttacker(Target, shootingUtils.TargetFilterCanMiss);
			if (Target != null)
			{
				if (!IsDead)
					yield return CoAim();
				if (!IsDead)
					yield return CoShoot();
				if (!IsDead)
				{
					var explosion = Instantiate(GameController.Instance.BattleEffects.FxBigSpark);
					explosion.transform.position = animator.transform.position + new Vector3(11, 31, -0.02f);
					explosion.transform.localScale = new Vector3(Targeter.MoveDirectionX, 1, 1);

					var crack = Instantiate(GameController.Instance.BattleEffects.FxCrack);
					crack.transform.position = animator.transform.position + new Vector3(11, 31, -0.03f);
					FxDamageText.GetHideTween(crack.transform, () => crack.color, c => crack.color = c)
						.OnComplete(() => Destroy(crack.gameObject));

					// Reloading costs the turret its own health, dealt as melee from behind its
					// facing. It can die here, which is why IsDead is checked again before
					// reloading.
					AttackManager.DoAttack(this, this, BattleParams.Instance.TurretOnReloadDamage, DamageType.Melee, -Targeter.MoveDirectionX);

					if (!IsDead)
						yield return CoReload();
				}
			}
			else
			{
				yield return CoIdle();
			}
		}
	}

	private Vector2 GetBulletSpawnPos()
	{
		// Bullets start OffsetX ahead along the facing direction; MoveDirectionX flips the offset
		// for the other side.
		return XZ + new Vector2(Creature.Weapon.OffsetX * Targeter.MoveDirectionX, 0);
	}

	private bool IsClipEnded(string clipName)
	{
		var ainfo = animator.GetCurrentAnimatorStateInfo(0);
		// A clip counts as ended only when the current state has this name and has reached
		// normalized time 1, so a finished previous state does not count.
		return ainfo.normalizedTime >= 1 && ainfo.IsName(clipName);
	}

	private IEnumerator CoAim()
	{
		if (IsDead)
			throw new Exception("Turret.CoAim(): IsDead = true.");

		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayTurretDetect(AudioSource));

		// Aim -> Fire
		animator.Play("Aim", layer: 0, normalizedTime: 0.0001f);
		do
		{
			yield return WaitFor.FixedUpdate;
		} while (!IsDead && !IsClipEnded("Aim"));
	}

	private IEnumerator CoShoot()
	{
		if (IsDead)
			throw new Exception("Turret.CoShoot(): IsDead = true.");

		// Smoke fades from 0 to its default alpha over 2 while firing.
		overheatSmoke.TweenParticlesAlpha(0, particlesDefaultAlpha, 2);

		while (!IsDead)
		{
			// Fire -> (Fire or Reload)
			animator.Play("Fire", layer: 0, normalizedTime: 0.0001f);
			// Each Fire clip is replayed when it ends. The loop exits mid-clip as soon as one
			// round can no longer be spent; the spending itself happens in Fire, which the
			// animation event calls.
			do
			{
				if (IsDead || !Creature.Weapon.Cage.CanSpendAmmo(1))
					yield break;
				yield return WaitFor.FixedUpdate;
			} while (!IsClipEnded("Fire"));
		}
	}

	private IEnumerator CoReload()
	{
		if (IsDead)
			throw new Exception("Turret.CoReload(): IsDead is true.");

		TweenUtils.KillAndNull(ref overheatTween);
		overheatTween = DOTween.Sequence()
			.Append(DOTween.ToAlpha(() => overheatSprite.color, c => overheatSprite.color = c, 1, OverheatFadeInTime))
			.AppendInterval(overheatDelayTime)
			.AppendCallback(() => overheatSmoke.TweenParticlesAlpha(particlesDefaultAlpha, 0, overheatFadeOutTime))
			.Append(DOTween.ToAlpha(() => overheatSprite.color, c => overheatSprite.color = c, 0, overheatFadeOutTime))
			.OnKill(() => overheatTween = null);

		// Idle clips are played until the fixed-time deadline, and CoCooldownIdle cuts the last
		// one short at that point.
		float cooldownEnd = Time.fixedTime + rechargeTime;
		while (!IsDead && Time.fixedTime < cooldownEnd)
			yield return CoCooldownIdle(cooldownEnd);

		debugBulletsSpawned = 0;
		// Ammo is refilled only after the cooldown, even if the turret died during it.
		Creature.Weapon.Cage.Reload(Creature.Weapon.Cage.AmmoOnReload);
	}

	private IEnumerator CoCooldownIdle(float cooldownEnd)
	{
		if (IsDead)
			throw new Exception("Turret.CoCooldownIdle(): IsDead is true.");

		var iter = CoIdle();
		while (!IsDead && Time.fixedTime < cooldownEnd && iter.MoveNext())
			yield return iter.Current;
	}

	private void OnAnimationEvent()
	{
		if (IsDead)
			return;

		int hash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		// Only events from the Fire state shoot; events from other clips are ignored.
		if (hash == ClipData.HashFire)
			Fire();
	}

	private void Fire()
	{
		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.WeaponShoot(source: null, type: Creature.Weapon.Type, soundList: shootSoundList));
		Creature.Weapon.Cage.SpendAmmo(1);

		debugBulletsSpawned++;
		if (Settings.Instance.LocalSave.IsDebugEffectsOn)
			DebugText(debugBulletsSpawned.ToString());

		// Each shot spawns Charges bullets, all from the same spawn point.
		for (int i = 0; i < Creature.Weapon.Charges; i++)
			SpawnBullet();

		var noise = NoiseEmitter;
		if (noise != null)
			noise.EmitNoise(Creature.Weapon.WeaponNoise);
	}

	private void SpawnBullet()
	{
		Vector2 bulletXz = GetBulletSpawnPos();
		var bullet = Instantiate(GameController.Instance.Bullet);
		bullet.transform.position = new Vector3(bulletXz.x, 0, bulletXz.y);
		bullet.Init(this, Creature.Weapon, transform.position, Creature.Weapon.ShootAngle, gameObject.layer, Targeter.MoveDirectionX, Team);
	}

	private void DebugText(string msg)
	{
		if (debugDmgText != null)
			Destroy(debugDmgText.gameObject);

		debugDmgText = Instantiate(GameController.Instance.BattleEffects.FxDamageText);
		Vector3 animatorPos = animator.transform.position;
		// The debug text sits 50 units above the animator and slightly in front; a newer text
		// replaces the old one.
		debugDmgText.transform.position = new Vector3(animatorPos.x, animatorPos.y + 50, animatorPos.z - 0.02f);
		debugDmgText.Init(msg, true);
	}

	private IEnumerator CoSpawn()
	{
		if (IsDead)
			throw new Exception("Turret.CoSpawn(): IsDead is true.");

		animator.Play("Spawn", layer: 0, normalizedTime: 0.0001f);
		while (!IsDead && !IsClipEnded("Spawn"))
			yield return WaitFor.FixedUpdate;

		if (IsDead)
			yield break;

		GameController.Instance.UnitRegister.RegisterUnit(this);
		boxCollider.enabled = true;
	}

	private IEnumerator CoIdle()
	{
		if (IsDead)
			throw new Exception("Turret.CoIdle(): IsDead is true.");

		// Idle -> Idle
		animator.Play("Idle", layer: 0, normalizedTime: 0.0001f);
		while (!IsDead && !IsClipEnded("Idle"))
			yield return WaitFor.FixedUpdate;
	}

	public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
	{
		if (IsDead)
			return false;

		bool isFatal = CommonAttacked(dealer, damage, dmgType, dmgDirX, options);

		// The turret explodes unless the killing blow is its own reload damage; in that case it
		// plays the Suicide clip with no area explosion.
		if (isFatal)
			StartCoroutine(CoDie(dealer as TurretBehaviour != this));
		
		base.Attacked(dealer, damage, dmgType, dmgDirX, options);
		return isFatal;
	}

	private IEnumerator CoDie(bool explode)
	{
		TweenUtils.KillAndNull(ref overheatTween);
		overheatSprite.SetAlpha(0);

		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.ObjectExplosion(AudioSource));

		string clipDeathName = "Suicide";
		Sprite spriteAfterDeath = afterSuicide;
		if (explode)
		{
			GameController.Instance.AoeTemplates.Spawn(Aoe.Template.SmallFireExplosion, XYZ);
			clipDeathName = "Death";
			spriteAfterDeath = afterDeath;
		}

		var coll = gameObject.GetComponent<BoxCollider>();
		if (coll != null)
			coll.enabled = false;

		animator.Play(clipDeathName, layer: 0, normalizedTime: 0.0001f);
		// This loop does not check IsDead, since the turret is already dead; it ends only when the
		// death clip finishes.
		while (!IsClipEnded(clipDeathName))
			yield return WaitFor.FixedUpdate;

		GameController.Instance.CorpseManager.SpawnDecal(spriteAfterDeath, XYZ, Targeter.MoveDirectionX, animator.transform.localPosition);
		Destroy();
	}

	private void OnDisable()
	{
		// GameController.Instance is checked because OnDisable can run when no controller exists.
		if (GameController.Instance != null)
			GameController.Instance.UnitRegister.UnregisterUnit(this);
	}
}
