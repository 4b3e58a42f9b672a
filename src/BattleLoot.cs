/*
 * Spawns collectible loot during campaign battles when enemy units die. Awake parses the mission's
 * in-battle reward string into an item pool and sets up a coin-drop rule for h_austin kills, and
 * OnEnable hooks the kill and attack events. A killed right-team unit goes through SpawnBattleLoot
 * and GetRandomInBattleItem, which tries an Xmas box, then scheduled water, then a weighted pick
 * from the pool. A killing blow dealt by h_austin can add coins through LootByUnit. Each pooled
 * item keeps its own remaining drop count, so the pool runs dry as drops are handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleLoot : MonoBehaviour
{
	public enum InBattleItemType
	{
		Fuel,
		Coins,
		Water,
		Rage,
		XmasBox,
	}

	/// <summary>
	/// RemainingDropCount is decremented on each pick and gates whether the item can still be
	/// chosen. ChanceWeight is only meaningful relative to the other candidates' weights.
	/// </summary>
	public class InBattleItem
	{
		public InBattleItemType Type { get; set; }

		public int RemainingDropCount { get; set; }

		public int AmountPerDrop { get; set; }

		public int ChanceWeight { get; set; }
	}

	public class InBattleItemsPool
	{
		private List<InBattleItem> pool = new List<InBattleItem>();

		/// <summary>
		/// Entries are separated by ';' and each needs four space-separated tokens: name, drop
		/// count, amount per drop and weight, so "coins 5 10 3" gives five Coins drops of 10 at
		/// weight 3. Names match case-insensitively, and "stamina" maps to Fuel. A malformed or
		/// unknown entry is logged and skipped. Clearing first makes each call replace the pool.
		/// </summary>
		public void Init(string inBattleRewardString)
		{
			pool.Clear();
			string[] entries = inBattleRewardString.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string text in entries)
			{
				string[] tokens = text.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length != 4)
				{
					Debug.LogWarning("in battle reward parsing failed: " + text);
					continue;
				}
				InBattleItem inBattleItem = new InBattleItem();
				if (tokens[0].Equals("stamina", StringComparison.OrdinalIgnoreCase))
				{
					inBattleItem.Type = InBattleItemType.Fuel;
				}
				else if (tokens[0].Equals("coins", StringComparison.OrdinalIgnoreCase))
				{
					inBattleItem.Type = InBattleItemType.Coins;
				}
				else if (tokens[0].Equals("water", StringComparison.OrdinalIgnoreCase))
				{
					inBattleItem.Type = InBattleItemType.Water;
				}
				else if (tokens[0].Equals("xmasBox", StringComparison.OrdinalIgnoreCase))
				{
					inBattleItem.Type = InBattleItemType.XmasBox;
				}
				else
				{
					Debug.LogWarning("in battle reward, unknown item: " + tokens[0]);
					continue;
				}
				int dropCount;
				if (!int.TryParse(tokens[1], out dropCount))
				{
					Debug.LogWarning("in battle reward parsing failed: " + text);
					continue;
				}
				int amountPerDrop;
				if (!int.TryParse(tokens[2], out amountPerDrop))
				{
					Debug.LogWarning("in battle reward parsing failed: " + text);
					continue;
				}
				int weight;
				if (!int.TryParse(tokens[3], out weight))
				{
					Debug.LogWarning("in battle reward parsing failed: " + text);
					continue;
				}
				inBattleItem.RemainingDropCount = dropCount;
				inBattleItem.AmountPerDrop = amountPerDrop;
				inBattleItem.ChanceWeight = weight;
				pool.Add(inBattleItem);
			}
		}

		public void Clear()
		{
			pool.Clear();
		}

		/// <summary>
		/// Returns the first Xmas box entry with drops left and uses one of its drops, or null when
		/// none remain.
		/// </summary>
		public InBattleItem GetXmasBox()
		{
			InBattleItem inBattleItem = pool.FirstOrDefault((InBattleItem i) => i.RemainingDropCount > 0 && i.Type == InBattleItemType.XmasBox);
			if (inBattleItem != null)
			{
				inBattleItem.RemainingDropCount--;
			}
			return inBattleItem;
		}

		/// <summary>
		/// Weighted pick among non-Xmas items that have drops left. With weights 3 and 1 the total
		/// is 4, so rolls 0–2 pick the first item and roll 3 picks the second. The chosen item
		/// loses one drop.
		/// </summary>
		public InBattleItem GetItem()
		{
			IEnumerable<InBattleItem> candidates = pool.Where((InBattleItem i) => i.RemainingDropCount > 0 && i.Type != InBattleItemType.XmasBox);
			int totalWeight = 0;
			foreach (InBattleItem item in candidates)
			{
				totalWeight += item.ChanceWeight;
			}
			// The integer overload excludes the upper bound, so roll lies in [0, totalWeight).
			// With no candidates the second loop never matches and null is returned.
			int roll = UnityEngine.Random.Range(0, totalWeight);
			int runningWeight = 0;
			foreach (InBattleItem item in candidates)
			{
				runningWeight += item.ChanceWeight;
				if (roll < runningWeight)
				{
					item.RemainingDropCount--;
					return item;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Config holds three tokens, "max amount chance", and SpawnedLootCount caps how many drops one
	/// battle can produce.
	/// </summary>
	private class LootByUnit
	{
		private CreatureTemplate.CreatureType CreatureType { get; set; }

		private int SpawnedLootCount { get; set; }

		public int AmountPerDrop { get; private set; }

		private int MaxLootCount { get; set; }

		private int LootDropChance { get; set; }

		public void Init(CreatureTemplate.CreatureType creatureType, string config)
		{
			CreatureType = creatureType;
			string[] tokens = config.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length != 3)
			{
				FailInit("Invalid tokens count: " + tokens.Length + " expected 3");
				return;
			}
			int maxLootCount;
			if (!int.TryParse(tokens[0], out maxLootCount))
			{
				FailInit("Failed to parse maxLootCount");
				return;
			}
			int amountPerDrop;
			if (!int.TryParse(tokens[1], out amountPerDrop))
			{
				FailInit("Failed to parse amountPerDrop");
				return;
			}
			int lootDropChance;
			if (!int.TryParse(tokens[2], out lootDropChance))
			{
				FailInit("Failed to parse lootDropChance");
				return;
			}
			SpawnedLootCount = 0;
			AmountPerDrop = amountPerDrop;
			MaxLootCount = maxLootCount;
			LootDropChance = lootDropChance;
		}

		/// <summary>
		/// Zeroing MaxLootCount makes TryMakeLoot return false on every call, because 0 &gt;= 0.
		/// </summary>
		private void FailInit(string reason)
		{
			SpawnedLootCount = 0;
			AmountPerDrop = 0;
			MaxLootCount = 0;
			LootDropChance = 0;
			Debug.LogWarning(string.Format("Failed to parse {0} from config. CreatureType: {1}, reason: {2}", "LootByUnit", CreatureType, reason));
		}

		/// <summary>
		/// A drop needs a matching dealer type and an unspent cap. It then succeeds on a percent
		/// roll: with LootDropChance 30, rolls 0–29 of 0–99 hit.
		/// </summary>
		public bool TryMakeLoot(ICommonBehaviour dealer)
		{
			if (dealer == null || dealer.CreatureType != CreatureType)
			{
				return false;
			}
			if (SpawnedLootCount >= MaxLootCount)
			{
				return false;
			}
			if (UnityEngine.Random.Range(0, 100) < LootDropChance)
			{
				SpawnedLootCount++;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Counts water drops granted so far. It is compared against the number of elapsed water
	/// intervals.
	/// </summary>
	private int waterDropCount;

	private InBattleItemsPool inBattleItemsPool = new InBattleItemsPool();

	/// <summary>
	/// One instance is reused for every water drop. The caller reads its fields at once, before the
	/// next call overwrites them.
	/// </summary>
	private InBattleItem tempWaterItem = new InBattleItem();

	private LootByUnit lootByAustin = new LootByUnit();

	public MissionsStorage.ActualMissionReward ActualMissionItemsReward { get; private set; }

	private void Awake()
	{
		inBattleItemsPool.Init(GameController.Settings.Mission.InBattleReward);
		lootByAustin.Init(CreatureTemplate.CreatureType.h_austin, BattleParams.Instance.AustinBattleLoot);
	}

	private void OnEnable()
	{
		Events.Instance.UnitKilled += OnUnitKilled;
		GameController.Instance.UnitRegister.UnitWasAttacked += OnUnitWasAttacked;
	}

	private void OnDisable()
	{
		Events.Instance.UnitKilled -= OnUnitKilled;
		// Only unsubscribes from the unit register when a GameController instance still exists.
		if (GameController.Instance != null)
		{
			GameController.Instance.UnitRegister.UnitWasAttacked -= OnUnitWasAttacked;
		}
	}

	private void OnUnitKilled(CommonUnitBehaviour unit)
	{
		if (GameController.Settings.Mode == GameController.Mode.Campaign && unit.Team == UnitTeam.Right)
		{
			SpawnBattleLoot(unit);
		}
	}

	private void OnUnitWasAttacked(ICommonBehaviour dealer, ICommonBehaviour attacked, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
	{
		// IsDead is checked after the hit, so only the killing blow can produce coins.
		if (GameController.Settings.Mode == GameController.Mode.Campaign && attacked.IsDead && lootByAustin.TryMakeLoot(dealer))
		{
			SpawnFxLoot(attacked, InBattleItemType.Coins, lootByAustin.AmountPerDrop);
		}
	}

	public void CalcActualMissionReward(MissionInfo mission)
	{
		ActualMissionItemsReward = MissionsStorage.Instance.CalcActualMissionReward(mission);
	}

	private void SpawnBattleLoot(CommonUnitBehaviour unit)
	{
		// Loot only spawns while the battle is in progress; kills after that state changes drop
		// nothing.
		if (GameController.Instance.BattleState == GameController.BattleStateEnum.InProgress)
		{
			InBattleItem randomInBattleItem = GetRandomInBattleItem(unit);
			if (randomInBattleItem != null)
			{
				SpawnFxLoot(unit, randomInBattleItem.Type, randomInBattleItem.AmountPerDrop);
			}
		}
	}

	private void SpawnFxLoot(ICommonBehaviour unit, InBattleItemType itemType, int amountPerDrop)
	{
		FxLoot fxLoot = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxLoot);
		fxLoot.Init(itemType, amountPerDrop);
		// The integer Range yields offsets of -8 to 7 on x and z, scattering the drop around the
		// unit.
		fxLoot.transform.position = unit.XYZ + new Vector3(UnityEngine.Random.Range(-8, 8), 0f, UnityEngine.Random.Range(-8, 8));
	}

	/// <summary>
	/// Only 25% of kills drop anything. Xmas zombies draw only from the Xmas box entries and never
	/// fall through to water or the pool.
	/// </summary>
	private InBattleItem GetRandomInBattleItem(CommonUnitBehaviour unit)
	{
		if (UnityEngine.Random.Range(0, 100) >= 25)
		{
			return null;
		}
		if (WeeklyEventManager.Instance.IsXmasZombie(unit.CreatureType))
		{
			return inBattleItemsPool.GetXmasBox();
		}
		MissionInfo mission = GameController.Settings.Mission;
		int battleSeconds = (int)GameController.Instance.BattleDuration;
		// Water is due when elapsed whole seconds divided by the interval reaches the drop count.
		// With interval 30 and a count of 2, it is due from 60 s, and the first drop can come at 0
		// s. Units outside the clickable zone skip water.
		if (unit.InClickableZone && battleSeconds / mission.WaterDropInterval >= waterDropCount)
		{
			waterDropCount++;
			tempWaterItem.Type = InBattleItemType.Water;
			tempWaterItem.AmountPerDrop = mission.WaterPerDrop;
			return tempWaterItem;
		}
		return inBattleItemsPool.GetItem();
	}
}
