using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// Spawns a team's zombies from its base: the mission's start wave at once (waiting), the main
/// wave one by one for the mission time, then the final wave, and the main wave again.
/// </summary>
public class ZombieSpawner : Spawner
{
    private const float StartWaveMinDistance = 20;
    private const float StartWaveMaxDistance = 120;
    private const float DefaultMinDelay = 3;
    private const float DefaultMaxDelay = 5;

    private Transform basePoint;
    private List<DeckItem> mainDeck;

    public static Vector3 ClampToRoadXZ(float x, float z)
    {
        GameController controller = GameController.Instance;
        if (controller.LeftTeam != null && controller.LeftTeam.Base != null)
            x = Mathf.Max(x, controller.LeftTeam.Base.Right);
        if (controller.RightTeam != null && controller.RightTeam.Base != null)
            x = Mathf.Min(x, controller.RightTeam.Base.Left);
        z = Mathf.Clamp(z, GameController.RoadMinZ, GameController.RoadMaxZ);
        return new Vector3(x, 0, z);
    }

    /// <summary>
    /// basePoint is where units come out (the barricade), or null for a spawner that only
    /// spawns units at given points.
    /// </summary>
    public void InitZombieSpawner(UnitTeam team, Transform basePoint, bool withBase = false)
    {
        Team = team;
        this.basePoint = withBase ? basePoint : null;
    }

    public void InitWithDeckString(string deck)
    {
        mainDeck = ParseDeckFromString(deck);
    }

    public void BeginSpawn()
    {
        MissionInfo mission = GameController.Settings.Mission;
        if (mainDeck == null)
        {
            mainDeck = mission.IsEvent
                ? ParseDeckForEventMission(mission.ZombieMainWave).FirstOrDefault() ?? new List<DeckItem>()
                : ParseDeckFromString(mission.ZombieMainWave);
        }

        Resume();
        StartCoroutine(CoSpawn(mission));
    }

    /// <summary>
    /// Starts the main wave again with the current deck.
    /// </summary>
    public void Restart()
    {
        Stop();
        Resume();
        StartCoroutine(CoMainWave(float.MaxValue));
    }

    /// <summary>
    /// Noise drew these zombies: the whole deck comes at once.
    /// </summary>
    public void SpawnNoiseDeck(string deck)
    {
        if (IsStopped)
            return;

        foreach (CreatureType type in Expand(ParseDeckFromString(deck)))
            SpawnUnit(type, SpawnX(), RandomZ());
    }

    private IEnumerator CoSpawn(MissionInfo mission)
    {
        foreach (CreatureType type in Expand(ParseDeckFromString(mission.ZombieStartWave)))
        {
            float x = SpawnX() - Random.Range(StartWaveMinDistance, StartWaveMaxDistance);
            SpawnUnit(type, x, RandomZ(), -1, Colors.DefaultUnitColor, CommonUnitBehaviour.ResurrectType.None, 0,
                      true, false, UnitRandomizer.Bonus.None);
        }

        yield return CoMainWave(mission.MissionTimeSeconds);

        GameController.Instance.InitFinalWave();
        Events.Instance.RaiseFinalWaveBegin();
        foreach (CreatureType type in Expand(ParseDeckFromString(mission.ZombieFinalWave)))
        {
            SpawnUnit(type, SpawnX(), RandomZ(), TeamToDir(Team), Colors.DefaultUnitColor,
                      CommonUnitBehaviour.ResurrectType.None, 0, false, true, UnitRandomizer.Bonus.None);
        }

        yield return CoMainWave(float.MaxValue);
    }

    private IEnumerator CoMainWave(float seconds)
    {
        float endTime = Time.time + seconds;
        float minDelay, maxDelay;
        ParseDensity(GameController.Settings.Mission.ZombieSpawnDensity, out minDelay, out maxDelay);
        while (Time.time < endTime)
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            int total = mainDeck.Sum(i => i.Count);
            if (total <= 0)
                continue;

            // Picks by weight: each item counts as many times as its Count.
            int roll = Random.Range(0, total);
            DeckItem item = mainDeck.First(i => (roll -= i.Count) < 0);
            SpawnUnit(item.CreatureType, SpawnX(), RandomZ());
        }
    }

    private float SpawnX()
    {
        return basePoint != null ? basePoint.position.x : transform.position.x;
    }

    private static float RandomZ()
    {
        return Random.Range(GameController.RoadMinZ, GameController.RoadMaxZ);
    }

    private static IEnumerable<CreatureType> Expand(List<DeckItem> deck)
    {
        return deck.SelectMany(i => Enumerable.Repeat(i.CreatureType, i.Count));
    }

    /// <summary>
    /// "2-4" gives a delay of 2 to 4 s between spawns; empty text gives the default.
    /// </summary>
    private static void ParseDensity(string density, out float minDelay, out float maxDelay)
    {
        minDelay = DefaultMinDelay;
        maxDelay = DefaultMaxDelay;
        if (string.IsNullOrEmpty(density))
            return;

        string[] parts = density.Split('-');
        minDelay = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
        maxDelay = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : minDelay;
    }
}
