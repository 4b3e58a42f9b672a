/*
 * Turns unit deaths into timed corpses and, when a corpse's time runs out, into a newly spawned
 * unit plus a death decal. A static table maps a creature type to what it rises as, how many
 * times, and how long its corpse lasts. SpawnCorpse reads this table when UnitRegister raises
 * UnitDied, and each corpse's CorpseLifeTimeEnded callback runs OnCorpseLifeTimeEnded. That method
 * picks a team and asks that team's Spawner to create the unit. Spawning, expiry, position queries
 * and FadeAllCorpses all share one list of live corpses, and Dispose must be called to detach from
 * UnitRegister.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CorpseManager : IDisposable
{
	public enum Decal
	{
		Death,
		Spawn,
		SpawnSpecial,
		AfterMelee
	}

	/// <summary>
	/// Holds a corpse's base lifetime in seconds and the random spread around it; the parameterless
	/// constructor gives 10 seconds plus or minus 1.
	/// </summary>
	public class ResurrectTime
	{
		public const float DefaultCorpseLifeTime = 10f;

		private const float DefaultRandomDelta = 1f;

		public float CorpseLifeTime { get; private set; }

		public float CorpseLifeTimeDelta { get; private set; }

		public ResurrectTime()
		{
			CorpseLifeTime = DefaultCorpseLifeTime;
			CorpseLifeTimeDelta = DefaultRandomDelta;
		}

		public ResurrectTime(float corpseLifeTime, float corpseLifeTimeDelta)
		{
			CorpseLifeTime = corpseLifeTime;
			CorpseLifeTimeDelta = corpseLifeTimeDelta;
		}

		/// <summary>
		/// UnityEngine.Random.Range with float bounds is inclusive at both ends, so the defaults
		/// give a value from 9 to 11, and a ResurrectTime(0f, 0f) always gives 0.
		/// </summary>
		public float GetRandomCorpseLifeTime()
		{
			return CorpseLifeTime + UnityEngine.Random.Range(0f - CorpseLifeTimeDelta, CorpseLifeTimeDelta);
		}
	}

	/// <summary>
	/// Describes what a creature type rises as after death: the type it spawns as, how many
	/// successive rises are allowed, its corpse timing and the ResurrectType handed to the spawner.
	/// </summary>
	public class ResurrectInfo
	{
		public CreatureTemplate.CreatureType ResurrectTo { get; private set; }

		public int MaxResurrectCount { get; private set; }

		public ResurrectTime CorpseResurrectTime { get; private set; }

		public CommonUnitBehaviour.ResurrectType ResurrectType { get; private set; }

		/// <summary>
		/// Each shorter overload fills the missing values with one allowed rise, a default
		/// ResurrectTime and ResurrectType.Resurrect, unless its own argument replaces one of
		/// these.
		/// </summary>
		public static ResurrectInfo Create(CreatureTemplate.CreatureType resurrectTo)
		{
			return Create(resurrectTo, 1, new ResurrectTime(), CommonUnitBehaviour.ResurrectType.Resurrect);
		}

		public static ResurrectInfo Create(CreatureTemplate.CreatureType resurrectTo, CommonUnitBehaviour.ResurrectType resurrectType)
		{
			return Create(resurrectTo, 1, new ResurrectTime(), resurrectType);
		}

		public static ResurrectInfo Create(CreatureTemplate.CreatureType resurrectTo, int maxResurrectCount)
		{
			return Create(resurrectTo, maxResurrectCount, new ResurrectTime(), CommonUnitBehaviour.ResurrectType.Resurrect);
		}

		public static ResurrectInfo Create(CreatureTemplate.CreatureType resurrectTo, ResurrectTime corpseResurrectTime)
		{
			return Create(resurrectTo, 1, corpseResurrectTime, CommonUnitBehaviour.ResurrectType.Resurrect);
		}

		public static ResurrectInfo Create(CreatureTemplate.CreatureType resurrectTo, int maxResurrectCount, ResurrectTime corpseResurrectTime, CommonUnitBehaviour.ResurrectType resurrectType)
		{
			return new ResurrectInfo
			{
				ResurrectTo = resurrectTo,
				MaxResurrectCount = maxResurrectCount,
				CorpseResurrectTime = corpseResurrectTime,
				ResurrectType = resurrectType
			};
		}
	}

	/// <summary>
	/// Only types listed here can rise again. An entry whose target equals its key, as for z_undead
	/// and z_soldier, makes IsUndead true for that type. Entries built with new ResurrectTime(0f,
	/// 0f) leave a corpse that expires at once, and the count arguments 2 and 5 allow that many
	/// rises instead of 1.
	/// </summary>
	private static readonly Dictionary<CreatureTemplate.CreatureType, ResurrectInfo> resurrectInfos = new Dictionary<CreatureTemplate.CreatureType, ResurrectInfo>
	{
		{
			CreatureTemplate.CreatureType.h_naked,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_naked)
		},
		{
			CreatureTemplate.CreatureType.h_glenn,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.h_glenn2)
		},
		{
			CreatureTemplate.CreatureType.h_glenn2,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke, 2)
		},
		{
			CreatureTemplate.CreatureType.h_puke,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_builder,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_builder)
		},
		{
			CreatureTemplate.CreatureType.h_chopper,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_chopper)
		},
		{
			CreatureTemplate.CreatureType.h_farmer,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_charlotte,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_girl, CommonUnitBehaviour.ResurrectType.Corpse)
		},
		{
			CreatureTemplate.CreatureType.h_carlos,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_cop,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_cop)
		},
		{
			CreatureTemplate.CreatureType.h_cheechmarin,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_cheechmarin)
		},
		{
			CreatureTemplate.CreatureType.h_firefighter,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_firefighter)
		},
		{
			CreatureTemplate.CreatureType.h_jailer,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.z_undead,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_undead, 5)
		},
		{
			CreatureTemplate.CreatureType.h_jailerrifle,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_medic,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_witch)
		},
		{
			CreatureTemplate.CreatureType.h_judi,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_girl)
		},
		{
			CreatureTemplate.CreatureType.h_saw,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_monk, new ResurrectTime(0f, 0f))
		},
		{
			CreatureTemplate.CreatureType.h_guard,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_undead)
		},
		{
			CreatureTemplate.CreatureType.h_berserker,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_naked)
		},
		{
			CreatureTemplate.CreatureType.b_naked,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_naked)
		},
		{
			CreatureTemplate.CreatureType.b_farmer,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.b_cap,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.b_builder,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_undead)
		},
		{
			CreatureTemplate.CreatureType.b_biker,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_sonya,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_witch, CommonUnitBehaviour.ResurrectType.Corpse)
		},
		{
			CreatureTemplate.CreatureType.h_mechanic,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_sniper,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_girl)
		},
		{
			CreatureTemplate.CreatureType.z_soldier,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_soldier)
		},
		{
			CreatureTemplate.CreatureType.h_lester,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_hero,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_soldier)
		},
		{
			CreatureTemplate.CreatureType.h_heavyGuard,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_heavyGuard)
		},
		{
			CreatureTemplate.CreatureType.z_prisoner,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_preAlien, 2, new ResurrectTime(0f, 0f), CommonUnitBehaviour.ResurrectType.Resurrect)
		},
		{
			CreatureTemplate.CreatureType.h_austin,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_puke)
		},
		{
			CreatureTemplate.CreatureType.h_lightSoldier,
			ResurrectInfo.Create(CreatureTemplate.CreatureType.z_soldier)
		}
	};

	/// <summary>
	/// Owner of the UnitDied event, kept so Dispose can unsubscribe from the same instance.
	/// </summary>
	private UnitRegister unitRegister;

	/// <summary>
	/// Corpses still waiting for their lifetime to end; SpawnCorpse adds one, and
	/// OnCorpseLifeTimeEnded or FadeAllCorpses takes it out.
	/// </summary>
	private List<FxCreatureCorpse> corpses = new List<FxCreatureCorpse>();

	private Transform corpsesHolder;

	public bool HasCorpses => corpses.Count > 0;

	/// <summary>
	/// Subscribes to UnitDied at once, so every death from this register makes a corpse until
	/// Dispose is called.
	/// </summary>
	public CorpseManager(UnitRegister unitRegister)
	{
		this.unitRegister = unitRegister;
		unitRegister.UnitDied += OnUnitDied;
	}

	/// <summary>
	/// Throws for any type without a table entry, so callers must check IsResurrectingCreature
	/// first or be sure the type is listed.
	/// </summary>
	public static ResurrectInfo GetResurrectingInfo(CreatureTemplate.CreatureType creature)
	{
		if (!IsResurrectingCreature(creature))
		{
			throw new Exception("Trying get resurrecting info for non resurrecting creature: " + creature);
		}
		return resurrectInfos[creature];
	}

	/// <summary>
	/// Returns the base lifetime without the random spread, and 10 seconds for unlisted types; for
	/// h_saw this gives 0.
	/// </summary>
	public static float GetCorpseLifeTime(CreatureTemplate.CreatureType creature)
	{
		if (!IsResurrectingCreature(creature))
		{
			return ResurrectTime.DefaultCorpseLifeTime;
		}
		return resurrectInfos[creature].CorpseResurrectTime.CorpseLifeTime;
	}

	public static bool IsResurrectingCreature(CreatureTemplate.CreatureType creature)
	{
		return resurrectInfos.ContainsKey(creature);
	}

	/// <summary>
	/// False for unlisted types; otherwise the answer depends on the target type, not on the dying
	/// creature itself.
	/// </summary>
	public static bool IsResurrectingToHuman(CreatureTemplate.CreatureType creature)
	{
		if (resurrectInfos.TryGetValue(creature, out var info))
		{
			return UnitsManager.IsHumanPersonOrUnCollectibleHuman(info.ResurrectTo);
		}
		return false;
	}

	public static bool IsUndead(CreatureTemplate.CreatureType creature)
	{
		if (resurrectInfos.TryGetValue(creature, out var info))
		{
			return info.ResurrectTo == creature;
		}
		return false;
	}

	/// <summary>
	/// In PvP, a spawn that passes IsHumanPersonOrUnCollectibleHuman stays with the dead unit's
	/// team, and any other spawn becomes Neutral.
	/// </summary>
	private static UnitTeam GetSpawnTeamPVPMission(CreatureTemplate.CreatureType spawnType, UnitTeam prevTeam)
	{
		if (UnitsManager.IsHumanPersonOrUnCollectibleHuman(spawnType))
		{
			return prevTeam;
		}
		return UnitTeam.Neutral;
	}

	/// <summary>
	/// Campaign spawns that pass IsHumanPersonOrUnCollectibleHuman join Left; other spawns join
	/// Bandit when the main wave has bandits, and Right otherwise.
	/// </summary>
	public static UnitTeam GetSpawnTeamCampaignMission(CreatureTemplate.CreatureType spawnType)
	{
		if (GameController.Settings.Mission.MainWaveHasBandits)
		{
			return GetSpawnTeamBanditsMission(spawnType);
		}
		return GetSpawnTeamCommonMission(spawnType);
	}

	private static UnitTeam GetSpawnTeamCommonMission(CreatureTemplate.CreatureType spawnType)
	{
		return UnitsManager.IsHumanPersonOrUnCollectibleHuman(spawnType) ? UnitTeam.Left : UnitTeam.Right;
	}

	private static UnitTeam GetSpawnTeamBanditsMission(CreatureTemplate.CreatureType spawnType)
	{
		return UnitsManager.IsHumanPersonOrUnCollectibleHuman(spawnType) ? UnitTeam.Left : UnitTeam.Bandit;
	}

	public void Dispose()
	{
		unitRegister.UnitDied -= OnUnitDied;
	}

	/// <summary>
	/// Only CommonHumanBehaviour and ZombieBehaviour deaths are handled, and the casts assume both
	/// derive from CommonUnitBehaviour. A disintegrated unit leaves no corpse, so it neither rises
	/// nor leaves a decal.
	/// </summary>
	private void OnUnitDied(ICommonBehaviour unit)
	{
		if (unit is CommonHumanBehaviour || unit is ZombieBehaviour)
		{
			if ((unit as CommonUnitBehaviour).Disintegrated)
			{
				return;
			}
			SpawnCorpse((CommonUnitBehaviour)unit);
		}
	}

	/// <summary>
	/// Corpses of these three types face their move direction instead of mirroring the fatal hit;
	/// GetCorpseSpriteScaleX applies this.
	/// </summary>
	public bool UnitIgnoresFatalDamageDirection(CreatureTemplate.CreatureType unit)
	{
		switch (unit)
		{
		case CreatureTemplate.CreatureType.z_cop:
		case CreatureTemplate.CreatureType.z_cephalopoda:
		case CreatureTemplate.CreatureType.h_specops:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Loads the unit data bundle for the type and picks the sprite for the requested decal kind.
	/// It returns null when the bundle or that sprite is missing, and SpawnDecal then does nothing.
	/// </summary>
	private Sprite GetDecal(CreatureTemplate.CreatureType type, Decal decalType)
	{
		UnitDataScriptableObject unitData = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(type);
		Sprite sprite = null;
		if (unitData != null)
		{
			switch (decalType)
			{
			case Decal.Death:
				sprite = unitData.SpriteAfterDeath;
				break;
			case Decal.Spawn:
				sprite = unitData.SpriteAfterSpawn;
				break;
			case Decal.SpawnSpecial:
				sprite = unitData.SpriteAfterSpawnSpecial;
				break;
			case Decal.AfterMelee:
				sprite = unitData.SpriteAfterMelee;
				break;
			}
		}
		return sprite;
	}

	/// <summary>
	/// Decides from the unit's CreatureType whether its death may spawn something. The listed types
	/// are decided explicitly; any other type qualifies only when UnitsManager.IsZombie is false
	/// for it. A true result leads SpawnCorpse to call GetResurrectingInfo on the visual type,
	/// which throws unless that visual type has a table entry.
	/// </summary>
	private bool IsResurrectingUnit(CreatureTemplate.CreatureType unitId)
	{
		switch (unitId)
		{
		case CreatureTemplate.CreatureType.z_undead:
			return true;
		case CreatureTemplate.CreatureType.h_ballisticShielder:
		case CreatureTemplate.CreatureType.h_soldierCap:
		case CreatureTemplate.CreatureType.h_specops:
		case CreatureTemplate.CreatureType.h_swat:
			return false;
		case CreatureTemplate.CreatureType.z_soldier:
			return true;
		case CreatureTemplate.CreatureType.z_prisoner:
			return true;
		default:
			return !UnitsManager.IsZombie(unitId);
		}
	}

	/// <summary>
	/// Returns the x scale sign for the corpse sprite. Example: a hit with fatal direction 1 gives
	/// -1, mirroring the corpse against the hit. A type from UnitIgnoresFatalDamageDirection that
	/// was moving with direction -1 keeps -1.
	/// </summary>
	private int GetCorpseSpriteScaleX(CreatureTemplate.CreatureType type, int moveDirectionX, int fatalDirectionX)
	{
		if (UnitIgnoresFatalDamageDirection(type))
		{
			return moveDirectionX;
		}
		return -fatalDirectionX;
	}

	/// <summary>
	/// Builds a corpse for a unit that just died and sets up what happens when its lifetime ends.
	/// </summary>
	private void SpawnCorpse(CommonUnitBehaviour unit)
	{
		CreatureTemplate.CreatureType spawnType = CreatureTemplate.CreatureType.None;
		// The count this death would reach. Example: a unit with ResurrectCounter 0 gets 1, which
		// is within the default limit of 1, so it can rise. With ResurrectCounter 1 it gets 2,
		// which is above that limit, so spawnType falls back to None and the corpse later only
		// hides.
		int resurrectCounter = unit.ResurrectCounter + 1;
		// Units that cannot rise still keep a corpse for the default 10 seconds, with
		// ResurrectType.Normal.
		float corpseLifeTime = ResurrectTime.DefaultCorpseLifeTime;
		CommonUnitBehaviour.ResurrectType resurrectType = CommonUnitBehaviour.ResurrectType.Normal;
		UnitTeam oldTeam = unit.Team;
		if (IsResurrectingUnit(unit.CreatureType))
		{
			ResurrectInfo info = GetResurrectingInfo(unit.VisualType);
			spawnType = info.ResurrectTo;
			corpseLifeTime = info.CorpseResurrectTime.GetRandomCorpseLifeTime();
			if (resurrectCounter > info.MaxResurrectCount)
			{
				spawnType = CreatureTemplate.CreatureType.None;
			}
			resurrectType = info.ResurrectType;
			// In PvP, a rise that would keep the unit on its own non-neutral team cuts the corpse
			// time to 0.001 seconds, so the unit comes back almost at once.
			if (GameController.Settings.Mode == GameController.Mode.PvP && spawnType != CreatureTemplate.CreatureType.None)
			{
				UnitTeam spawnTeam = GetSpawnTeamPVPMission(spawnType, oldTeam);
				if (oldTeam != UnitTeam.Neutral && spawnTeam == oldTeam)
				{
					corpseLifeTime = 0.001f;
				}
			}
		}
		FxCreatureCorpse corpse = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxCreatureCorpse);
		// The handler captures the local values as they are now, but it reads
		// corpse.SpriteBlendColor only when the event fires, so it sees the color set further
		// down.
		corpse.CorpseLifeTimeEnded += delegate(FxCreatureCorpse c)
		{
			OnCorpseLifeTimeEnded(c, oldTeam, unit.VisualType, spawnType, corpse.SpriteBlendColor, resurrectCounter, resurrectType, unit.Randomizer.CurrentBonus);
		};
		// Parenting without keeping world position means unit.XYZ is applied in the holder's local
		// space.
		corpse.transform.SetParent(GetCorpsesHolder(), false);
		corpse.transform.localPosition = unit.XYZ;
		float spriteDirectionX = GetCorpseSpriteScaleX(unit.VisualType, unit.Targeter.MoveDirectionX, unit.FatalDamageDirectionX);
		// OnCorpseLifeTimeEnded reads the sign of this x scale back to orient the spawned unit and
		// the decal.
		corpse.Scale = new Vector3(spriteDirectionX, 1f, 1f);
		corpses.Add(corpse);
		// The blend color is copied only when the unit still has a battle unit and an animator
		// with a SpriteRenderer; otherwise the corpse keeps its own color.
		if ((bool)unit.BattleUnit && (bool)unit.BattleUnit.Animator)
		{
			SpriteRenderer spriteRenderer = unit.BattleUnit.Animator.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				corpse.SpriteBlendColor = unit.BattleUnit.ColorController.GetRealBlendColor();
			}
		}
		// Init comes last, so the corpse starts its lifetime with scale, position and color
		// already set.
		corpse.Init(unit.VisualType, corpseLifeTime);
	}

	/// <summary>
	/// Runs once a corpse's lifetime ends. It removes the corpse from the list, throwing if the
	/// corpse is no longer there. It then either hides the corpse or spawns the risen unit where it
	/// lay and leaves a death decal.
	/// </summary>
	private void OnCorpseLifeTimeEnded(FxCreatureCorpse corpse, UnitTeam corpseTeam, CreatureTemplate.CreatureType corpseType, CreatureTemplate.CreatureType spawnType, Color color, int resurrectCounter, CommonUnitBehaviour.ResurrectType resurrectType, UnitRandomizer.Bonus bonus)
	{
		if (!corpses.Remove(corpse))
		{
			throw new Exception("Corpse not found " + corpseType);
		}
		float posX = corpse.transform.position.x;
		float posZ = corpse.transform.position.z;
		// Any positive x scale counts as facing right (1); zero or negative counts as facing left
		// (-1).
		int dirX = ((corpse.Scale.x > 0f) ? 1 : (-1));
		bool hideWithoutSpawn = false;
		// hideWithoutSpawn set to true means the corpse is only hidden and nothing spawns: either
		// there is no spawn type, or the spawn point shifted by SpawnShift falls inside the bus.
		if (spawnType == CreatureTemplate.CreatureType.None)
		{
			hideWithoutSpawn = true;
		}
		else if (GameController.Instance.LeftTeam.BattleBus != null)
		{
			// The template is looked up by the type returned from GetRealType, and a missing
			// template throws.
			CreatureTemplate.CreatureType typeWithoutOffset = UnitsManager.GetRealType(spawnType);
			CreatureTemplate creature = UnitsManager.Instance.GetCreature(typeWithoutOffset);
			if (creature == null)
			{
				throw new Exception("Not found template for: " + spawnType);
			}
			// Example: SpawnShift 0.5 with dirX -1 tests the point posX - 0.5. If that point is
			// inside the bus, the spawn is cancelled and the corpse only hides.
			float spawnShiftX = creature.SpawnShift * (float)dirX;
			hideWithoutSpawn = GameController.Instance.LeftTeam.BattleBus.IsInsideBus(posX + spawnShiftX, posZ);
		}
		if (hideWithoutSpawn)
		{
			corpse.Hide(fast: true);
			return;
		}
		// Modes other than Campaign and PvP give UnitTeam.None, which is then passed to GetTeam.
		UnitTeam spawnTeam = GameController.Settings.Mode switch
		{
			GameController.Mode.Campaign => GetSpawnTeamCampaignMission(spawnType), 
			GameController.Mode.PvP => GetSpawnTeamPVPMission(spawnType, corpseTeam), 
			_ => UnitTeam.None, 
		};
		Spawner spawner = GameController.Instance.GetTeam(spawnTeam).Spawner;
		// The risen unit faces the opposite way to the corpse sprite's sign.
		int spawnDirX = -dirX;
		spawner.SpawnUnit(spawnType, posX, posZ, spawnDirX, color, resurrectType, resurrectCounter, false, false, bonus);
		// The death decal uses the dead unit's type, not the type that spawned.
		SpawnDecal(corpseType, Decal.Death, corpse.transform.position, dirX);
		// The slow hide happens only here, when a unit actually rose; the other hides in this
		// class are fast.
		corpse.Hide(fast: false);
	}

	/// <summary>
	/// Death, Spawn and SpawnSpecial decals are placed as time-ordered decals and lowered by the
	/// unit's foot sprite offset. An AfterMelee decal is a regular decal whose sprite gets the
	/// unit's animation y offset. No decal is made when the unit data has no matching sprite.
	/// </summary>
	public void SpawnDecal(CreatureTemplate.CreatureType unitType, Decal decalType, Vector3 position, float direction)
	{
		Sprite decalSprite = GetDecal(unitType, decalType);
		if (!(decalSprite == null))
		{
			if (decalType == Decal.Death || decalType == Decal.Spawn || decalType == Decal.SpawnSpecial)
			{
				FxDecal decal = SpawnDecal(decalSprite, position, direction, null, isTimeOrderDecal: true);
				CreaturesOffsets.GetFootOffsetY(unitType, out var _, out var spriteOffsetY, out var _);
				Vector3 pos = decal.transform.position;
				pos.y -= spriteOffsetY;
				decal.transform.position = pos;
			}
			else
			{
				FxDecal decal = SpawnDecal(decalSprite, position, direction, null, isTimeOrderDecal: false);
				CreatureTemplate.ApplyAnimOffsetY(unitType, decal.SpriteRenderer.transform);
			}
		}
	}

	/// <summary>
	/// Creates and places a decal object from a sprite. Time-ordered decals are left unparented and
	/// raised by ApplySpriteOffsetY for the position's z. The others go under DecalsRoot, with the
	/// world position set after parenting. The direction becomes the x scale, so -1 mirrors the
	/// sprite, and an optional local position moves only the sprite renderer.
	/// </summary>
	public FxDecal SpawnDecal(Sprite decalSprite, Vector3 position, float direction, Vector3? spriteLocalPosition = null, bool isTimeOrderDecal = false)
	{
		FxDecal decal = null;
		if (isTimeOrderDecal)
		{
			decal = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxTimeOrderDecal);
			decal.transform.position = position;
			Vector3 pos = decal.transform.position;
			pos.y += ApplySpriteOffsetY.Get(position.z);
			decal.transform.position = pos;
			decal.Init(decalSprite, 5f, 2f);
		}
		else
		{
			decal = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxDecal);
			decal.transform.SetParent(GameController.Instance.DecalsRoot, worldPositionStays: false);
			decal.transform.position = position;
			decal.Init(decalSprite, 5f, 2f, 10f);
		}
		decal.Scale = new Vector3(direction, 1f, 1f);
		if (spriteLocalPosition.HasValue)
		{
			decal.SpriteRenderer.transform.localPosition = spriteLocalPosition.Value;
		}
		return decal;
	}

	private Transform GetCorpsesHolder()
	{
		// This is a plain reference check rather than Unity's overloaded ==. The holder is created
		// once, and is not recreated if its GameObject is destroyed later.
		if (object.ReferenceEquals(corpsesHolder, null))
		{
			corpsesHolder = new GameObject("Corpses").transform;
		}
		return corpsesHolder;
	}

	/// <summary>
	/// Yields lazily from the live list, so if corpses are added or removed while a caller is still
	/// enumerating, List&lt;T&gt; throws InvalidOperationException.
	/// </summary>
	public IEnumerable<Vector3> GetCorpsePositions()
	{
		foreach (FxCreatureCorpse corpse in corpses)
		{
			yield return corpse.transform.position;
		}
	}

	/// <summary>
	/// Hides every tracked corpse fast and empties the list, after which HasCorpses is false.
	/// </summary>
	public void FadeAllCorpses()
	{
		for (int i = corpses.Count - 1; i >= 0; i--)
		{
			corpses[i].Hide(fast: true);
		}
		corpses.Clear();
	}
}
