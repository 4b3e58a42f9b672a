/*
 * Decides when a PvP side has run out of units. Each side starts with the creature types from its
 * deck, killed units are struck off, and TeamBecomeEmpty fires for a side whose list becomes
 * empty, after which kills are no longer tracked.
 */
using System;
using System.Collections.Generic;

public class PVPBattleJudge : IDisposable
{
	private readonly Dictionary<UnitTeam, List<CreatureTemplate.CreatureType>> pvpTeams = new Dictionary<UnitTeam, List<CreatureTemplate.CreatureType>>
	{
		{
			UnitTeam.Left,
			new List<CreatureTemplate.CreatureType>()
		},
		{
			UnitTeam.Right,
			new List<CreatureTemplate.CreatureType>()
		}
	};

	public event Action<UnitTeam> TeamBecomeEmpty = delegate
	{
	};

	public PVPBattleJudge()
	{
		Events.Instance.UnitKilled += OnBattleUnitKilled;
		InitTeams();
	}

	private void InitTeams()
	{
		foreach (PVPUnit unit in GameController.Settings.PVPSettings.CurrentPlayerDeck)
		{
			pvpTeams[UnitTeam.Left].Add(unit.CreatureType);
		}
		foreach (PVPUnit unit in GameController.Settings.PVPSettings.CurrentEnemy.Deck)
		{
			pvpTeams[UnitTeam.Right].Add(unit.CreatureType);
		}
	}

	/// <summary>
	/// A kill is struck off unless the unit rises to a human and this is its first death without
	/// disintegration; List.Remove drops only one matching entry. Only Left and Right have lists,
	/// so a kill on any other non-neutral team throws in the indexer.
	/// </summary>
	private void OnBattleUnitKilled(CommonUnitBehaviour behaviour)
	{
		if (behaviour.Team == UnitTeam.Neutral)
		{
			return;
		}
		bool shouldRemove = false;
		if (!CorpseManager.IsResurrectingToHuman(behaviour.CreatureType))
		{
			shouldRemove = true;
		}
		else if (behaviour.ResurrectCounter > 0 || behaviour.Disintegrated)
		{
			shouldRemove = true;
		}
		if (shouldRemove)
		{
			pvpTeams[behaviour.Team].Remove(behaviour.CreatureType);
		}
		if (pvpTeams[behaviour.Team].Count == 0)
		{
			Events.Instance.UnitKilled -= OnBattleUnitKilled;
			TeamBecomeEmpty(behaviour.Team);
		}
	}

	public void Dispose()
	{
		Events.Instance.UnitKilled -= OnBattleUnitKilled;
	}
}
