/*
 * Runs the zombie-side barricade base: Awake creates its ZombieSpawner child and finds the four
 * death explosions, and InitBarricade must then be called to set size, HP, sprites, masks and
 * registration. Attacked subtracts damage and, once the barricade is dead, starts
 * CoMainBaseExplosions, which fires the explosions 0.4 s apart, spawns debris into a scene-root
 * container and raises ExplosionsFinished. In event missions with a barricade, a death is not
 * final: a reward drops, the level advances, the wave is reloaded and HP is refilled, so the
 * barricade keeps fighting. The battleEnded flag, set from GameController's BattleEnded, stops
 * further rewards and level-ups.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarricadeBehaviour : CommonBaseBehaviour
{
	public const float BarricadeWidth = 88f;
	public const float BarricadeDepth = 1000f;

	/// <summary>
	/// Starts with an empty handler so raising it needs no null check.
	/// </summary>
	public event Action ExplosionsFinished = () => { };

	[SerializeField] private SpriteRenderer bg2;
	[SerializeField] private SpriteRenderer bg2Mask;
	[SerializeField] private SpriteRenderer bg1;
	[SerializeField] private SpriteRenderer bg1Mask;
	[SerializeField] private SpriteRenderer fg;
	[SerializeField] private SpriteRenderer fgMask;

	[SerializeField] private Transform zombieNode;
	[SerializeField] private ZombieSpawner zombieSpawnerPrefab;

	/// <summary>
	/// Animator controllers for the fixed debris; SpawnOneParticle picks one at random, so the list
	/// needs at least one entry.
	/// </summary>
	[SerializeField] private List<RuntimeAnimatorController> breakParticles;
	[SerializeField] private BarricadeBreakParticle breakParticlePrefab;
	/// <summary>
	/// Per-set layer positions, indexed directly by set id for normal missions; eventOffsets is
	/// indexed by the absolute set id.
	/// </summary>
	[SerializeField] private List<BarricadePositions> offsets;
	[SerializeField] private List<BarricadePositions> eventOffsets;

	private GameObject explosionOnDeath;
	private AnimationEventHandler explosion1, explosion2, explosion3, explosion4;
	private ZombieSpawner zombieSpawner;
	private bool battleEnded = false;

	public override CreatureTemplate.CreatureType CreatureType { get { return CreatureTemplate.CreatureType.z_base; } }

	public ZombieSpawner ZombieSpawner { get { return zombieSpawner; } }

	protected override void Awake()
	{
		base.Awake();
		// SetParent with worldPositionStays false keeps the prefab's local transform relative to
		// the barricade.
		zombieSpawner = Instantiate(zombieSpawnerPrefab);
		zombieSpawner.transform.SetParent(transform, false);

		// The children must be named exactly ExplosionOnDeath and explosion1 to explosion4, or
		// Find returns null and these lookups fail.
		explosionOnDeath = transform.Find("ExplosionOnDeath").gameObject;
		explosion1 = explosionOnDeath.transform.Find("explosion1").GetComponent<AnimationEventHandler>();
		explosion2 = explosionOnDeath.transform.Find("explosion2").GetComponent<AnimationEventHandler>();
		explosion3 = explosionOnDeath.transform.Find("explosion3").GetComponent<AnimationEventHandler>();
		explosion4 = explosionOnDeath.transform.Find("explosion4").GetComponent<AnimationEventHandler>();
	}

	public void InitBarricade(UnitTeam team)
	{
		Init(team);
		Width = BarricadeWidth;
		Depth = BarricadeDepth;
		// Event missions with a barricade take HP from the current barricade level; any other
		// mission uses the mission HP truncated to int.
		HealthPoints = new HealthPoints(GameController.Settings.Mission.IsEvent && GameController.Settings.Mission.WithBarricade ? WeeklyEventManager.BarricadeLevels.GetBarricadeHP() : (int)GameController.Settings.Mission.HP);
		HealthBar.Init(HealthPoints, true, false);
		if (GameController.Settings.Mission.IsEvent && GameController.Settings.Mission.WithBarricade)
			BarricadeLevel.Init();

		InitSprites(GameController.Settings.Mission);
		InitSounds();
		zombieNode.gameObject.SetActive(true);
		InitMasksTween();
		Type = UnitType.Base;
		GameController.Instance.UnitRegister.RegisterUnit(this);
		// Only sets battleEnded, which Attacked reads to decide whether an event-mode death still
		// pays a reward and advances the level.
		GameController.Instance.BattleEnded += Instance_BattleEnded;
	}

	private void Instance_BattleEnded()
	{
		battleEnded = true;
	}

	public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
	{
		// The hit sound plays even when the hit is then ignored because the barricade is dead or
		// the dealer is null.
		PlayBarricadeAttackedSound();
		if (IsDead || dealer == null)
			return false;

		var hitTransform = options.TryGet<Transform>(AttackOption.TransformPosition, null);
		if (hitTransform != null)
			SpawnSparkOnHit(hitTransform.position);

		base.Attacked(dealer, damage, dmgType, dmgDirX, options);
		// Damage-text anchor: the hit point if given, else the dealer's position, or for a boss 20
		// units left of the barricade. Because 20 is added back below, a boss hit shows its text
		// exactly at the barricade's XYZ.
		Vector3 spawnPos = Vector3.zero;
		if (hitTransform != null)
		{
			spawnPos = hitTransform.position;
		}
		else
		{
			BossBehaviour boss = null;
			if (dealer is BossBehaviour)
				boss = (BossBehaviour)dealer;

			spawnPos = boss == null ? dealer.XYZ : (XYZ - new Vector3(20f, 0f, 0f));
		}

		// With immortal bases on, hits still blink and show damage text but take no HP.
		if (!Settings.Instance.LocalSave.IsImmortalBasesOn)
			HealthPoints.Subtract(damage, options.TryGet<bool>(AttackOption.DamagePastShield, false));

		DoBlinkOnHit();
		SpawnDamageTextOnHit(spawnPos + new Vector3(20f, 0f, 0f), damage);

		if (IsDead)
		{
			StartCoroutine(CoMainBaseExplosions());

			// Event barricade: the explosions still play, but the barricade is revived at the next
			// level and the method reports false, so no base-destroyed event is raised.
			if (GameController.Settings.Mission.IsEvent && GameController.Settings.Mission.WithBarricade)
			{
				var reward = QuestReward.Parse(WeeklyEventManager.BarricadeLevels.GetReward());
				if (!battleEnded)
				{
					if (reward != null)
					{
						reward.Resolve(DropManager.RandomSeed.Common, null);
						GameController.Instance.EventGotItemsCounter += reward;
						foreach (var item in reward.Items)
						{
							var itemInstance = GameObject.Instantiate(GameController.Instance.BattleEffects.FxLootItem);
							// Loot lands 150 to 51 units left of the barricade in x (int
							// Random.Range excludes 50) and at a random depth on the road.
							itemInstance.transform.position = new Vector3(
								this.transform.position.x - 100f + UnityEngine.Random.Range(-50, 50),
								0f,
								UnityEngine.Random.Range(GameController.RoadMinZ, GameController.RoadMaxZ));
							itemInstance.Init(item.Key, item.Value, 1.5f);
						}
					}

					WeeklyEventManager.BarricadeLevels.NextLevel();
				}

				GameController.Instance.ZombieSpawner.InitWithDeckString(WeeklyEventManager.BarricadeLevels.GetWave());
				GameController.Instance.ZombieSpawner.Restart();

				// Max is set before Restore so the refill reaches the new level's HP, not the old
				// one.
				HealthPoints.Max = WeeklyEventManager.BarricadeLevels.GetBarricadeHP();
				HealthPoints.Restore(HealthPoints.Max);
				HealthBar.RestoreVisibility();

				return false;
			}

			GameController.Instance.UnitRegister.UnregisterUnit(this);
			RaiseBaseDestroyed();

			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs four explosions 0.4 s of fixed time apart, about 1.6 s in total, before
	/// ExplosionsFinished fires; each explosion's animation event hides itself, and the fourth also
	/// hides the whole ExplosionOnDeath node.
	/// </summary>
	private IEnumerator CoMainBaseExplosions()
	{
		const float delay = 0.4f;
		explosionOnDeath.SetActive(true);
		// Created at the scene root, so the debris does not follow the barricade;
		// CoHideAndDestroyBarricadeParticles destroys it later.
		var particleContainer = new GameObject("BarricadeDestroyingParticles");
		PlayBarricadeExplosionSound();

		explosion1.gameObject.SetActive(true);
		StartCoroutine(SpawnBarricadeParticles(explosion1.gameObject, particleContainer.transform));
		explosion1.AnimationEvent = () =>
		{
			explosion1.gameObject.SetActive(false);
		};
		var endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		// In non-event barricade missions, bg1 and then bg2 fade to zero alpha over 0.3 s as the
		// explosions advance; in event mode they stay visible for the revived barricade.
		if (GameController.Settings.Mission.WithBarricade && !GameController.Settings.Mission.IsEvent)
		{
			DOTween.ToAlpha(() => bg1.color, x => bg1.color = x, 0f, 0.3f);
		}
		explosion2.gameObject.SetActive(true);
		StartCoroutine(SpawnBarricadeParticles(explosion2.gameObject, particleContainer.transform));
		explosion2.AnimationEvent = () =>
		{
			explosion2.gameObject.SetActive(false);
		};
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		if (GameController.Settings.Mission.WithBarricade && !GameController.Settings.Mission.IsEvent)
		{
			DOTween.ToAlpha(() => bg2.color, x => bg2.color = x, 0f, 0.3f);
		}
		explosion3.gameObject.SetActive(true);
		StartCoroutine(SpawnBarricadeParticles(explosion3.gameObject, particleContainer.transform));
		explosion3.AnimationEvent = () =>
		{
			explosion3.gameObject.SetActive(false);
		};
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		explosion4.gameObject.SetActive(true);
		StartCoroutine(SpawnBarricadeParticles(explosion4.gameObject, particleContainer.transform));
		explosion4.AnimationEvent = () =>
		{
			explosion4.gameObject.SetActive(false);
			explosionOnDeath.SetActive(false);
		};
		endTime = Time.fixedTime + delay;
		while (Time.fixedTime < endTime) yield return WaitFor.FixedUpdate;

		StartCoroutine(CoHideAndDestroyBarricadeParticles(particleContainer));

		ExplosionsFinished();
	}

	/// <summary>
	/// Waits 30 s of fixed time, then destroys the container and every debris object under it.
	/// </summary>
	private IEnumerator CoHideAndDestroyBarricadeParticles(GameObject particleContainer)
	{
		var startTime = Time.fixedTime;
		const float fadeAfter = 30f;
		while ((Time.fixedTime - startTime) < fadeAfter) yield return WaitFor.FixedUpdate;
		Destroy(particleContainer);
	}

	private void InitSprites(MissionInfo missionInfo)
	{
		// Missions without a barricade keep whatever sprites the prefab already has.
		if (!missionInfo.WithBarricade)
			return;
		int barricadeSetId = missionInfo.SetId;
		SpriteHolder barricadeSetSprites = null;
		// Non-event missions whose main wave has bandits use the bandits-base bundle and set 0's
		// offsets, whatever the mission's set id.
		if (missionInfo.MainWaveHasBandits && !missionInfo.IsEvent)
		{
			barricadeSetId = 0;
			barricadeSetSprites = GameController.Instance.AssetBundleLoaderBanditsBase.LoadBundle("banditsbase").Sprites;
		}
		else
		{
			barricadeSetSprites = GameController.Instance.AssetBundleLoaderSetBattleResources.LoadBundle(missionInfo.SetId.ToString()).Barricade;
		}

		bg1.sprite = barricadeSetSprites.GetSprite("bg1");
		bg1Mask.sprite = barricadeSetSprites.GetSprite("bg1_mask");
		bg2.sprite = barricadeSetSprites.GetSprite("bg2");
		bg2Mask.sprite = barricadeSetSprites.GetSprite("bg2_mask");
		fg.sprite = barricadeSetSprites.GetSprite("fg");
		fgMask.sprite = barricadeSetSprites.GetSprite("fg_mask");

		var offsDesc = missionInfo.IsEvent ? GetEventBarricadeOffsets(barricadeSetId) : GetBarricadeOffsets(barricadeSetId);
		bg1.transform.localPosition = offsDesc.Background1;
		// Each mask sits 0.01 units further along -z than its sprite, so the pair never shares the
		// same depth.
		bg1Mask.transform.localPosition = offsDesc.Background1 + Vector3.back * 0.01f;
		
		bg2.transform.localPosition = offsDesc.Background2;
		bg2Mask.transform.localPosition = offsDesc.Background2 + Vector3.back * 0.01f;

		fg.transform.localPosition = offsDesc.Foreground;
		fgMask.transform.localPosition = offsDesc.Foreground + Vector3.back * 0.01f;
	}

	public BarricadePositions GetBarricadeOffsets(int setId)
	{
		return offsets[setId];
	}

	public BarricadePositions GetEventBarricadeOffsets(int setId)
	{
		return eventOffsets[Math.Abs(setId)];
	}

	/// <summary>
	/// Spawns 1 or 2 fixed and 1 or 2 rotating fragments (int Random.Range excludes 3), one round
	/// per frame. For example, with countFixed 2 and countRotating 1, the first frame spawns one of
	/// each and the second frame only a fixed one.
	/// </summary>
	private IEnumerator SpawnBarricadeParticles(GameObject parent, Transform container)
	{
		var countRotating = UnityEngine.Random.Range(1, 3);
		var countFixed = UnityEngine.Random.Range(1, 3);
		for (var i = 0; i < Math.Max(countRotating, countFixed); i++)
		{
			if (i < countFixed)
			{
				SpawnOneParticle(parent, container);
			}
			if (i < countRotating)
			{
				var fragment = Instantiate(breakParticlePrefab);
				fragment.Init(parent.transform.position, container);
			}
			yield return null;
		}
	}

	private void SpawnOneParticle(GameObject parent, Transform container)
	{
		var particle = new GameObject("BarricadeParticle");
		particle.transform.SetParent(container, true);

		// isLeft is +1 or -1. For +1 and an offset of 50, the particle sits 50 units right of the
		// explosion, with its x scale -1 so it is mirrored.
		var isLeft = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
		var offsetX = UnityEngine.Random.Range(35, 80) * isLeft;
		var offsetZ = UnityEngine.Random.Range(-15, 16);
		var posX = parent.transform.position.x + offsetX;
		var posY = -3f;
		var posZ = parent.transform.position.z + offsetZ;
		// y starts at -3 and is shifted by ApplySpriteOffsetY.Get for the particle's depth.
		particle.transform.position = new Vector3(posX, posY + ApplySpriteOffsetY.Get(posZ), posZ);
		particle.transform.localScale = new Vector3(-isLeft, 1f, 1f);
		particle.AddComponent<SpriteRenderer>();
		var animator = particle.AddComponent<Animator>();
		var i = UnityEngine.Random.Range(0, breakParticles.Count);
		animator.runtimeAnimatorController = breakParticles[i];
		// A controller with no clips only logs a warning; the unanimated object stays in the
		// container until it is destroyed.
		if (animator.runtimeAnimatorController.animationClips.Length < 1)
		{
			Debug.LogWarning("Not found animation for broken part of barricade!", this);
			return;
		}
		else
		{
			var anim = animator.runtimeAnimatorController.animationClips[0];
			animator.Play(anim.name);
		}
	}
}

/// <summary>
/// Serialized local positions of the two background layers and the foreground for one barricade
/// set; the matching masks reuse them.
/// </summary>
[Serializable]
public class BarricadePositions
{
	[SerializeField] private Vector3 background2;
	[SerializeField] private Vector3 background1;
	[SerializeField] private Vector3 foreground;

	public Vector3 Background2 { get { return background2; } }

	public Vector3 Background1 { get { return background1; } }

	public Vector3 Foreground { get { return foreground; } }
}
