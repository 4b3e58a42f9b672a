using UnityEngine;

/// <summary>
/// Raises one unit of the option's type at a random point of the zone on each Spawn event, for the
/// team of the unit that carries the zone.
/// </summary>
public class AoeEffect_spawnUnits : AoeEffectEvents
{
    protected override void OnEventRaised(AoeObject aoe, Aoe.Event eventType)
    {
        if (eventType != Aoe.Event.Spawn) { return; }

        CreatureTemplate.CreatureType spawnType;
        Options.TryGetOption(Aoe.EffectOption.SpawnType, out spawnType, CreatureTemplate.CreatureType.None);

        var owner = aoe.GetComponentInParent<CommonUnitBehaviour>();
        UnitTeam team = owner != null ? owner.Team : UnitTeam.Right;

        float x = Random.Range(aoe.Left, aoe.Right);
        float z = Random.Range(aoe.Front, aoe.Back);
        Vector3 pos = ZombieSpawner.ClampToRoadXZ(x, z);
        int dirX = Spawner.TeamToDir(team);

        GameController.Instance.GetTeam(team).Spawner.SpawnUnit(spawnType, pos.x, pos.z, dirX,
            Colors.DefaultUnitColor, CommonUnitBehaviour.ResurrectType.Special, 0);
        GameController.Instance.CorpseManager.SpawnDecal(spawnType, CorpseManager.Decal.SpawnSpecial, pos, dirX);
    }
}
