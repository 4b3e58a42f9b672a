/*
 * Acts as a single global hub of gameplay notifications: code raises an event through the matching
 * method, and subscribers attach to the public events on Instance. Each event starts with an empty
 * handler, so raising it with no subscribers does not throw.
 */
using System;

public class Events
{
    static Events instance = new Events();

    public event Action<CommonUnitBehaviour> UnitReceivedFatalDamage = (a) => { };
    public event Action<CommonUnitBehaviour> UnitKilled = (a) => { };
    public event Action ZombieKilledByBarrel = () => { };
    public event Action<int> GeneratedWater = (a) => { };
    public event Action<CreatureTemplate.CreatureType> UnitHired = (a) => { };
    public event Action<CreatureTemplate.CreatureType> ActionHired = (a) => { };
    public event Action<int> BattleStart = (a) => { };
    public event Action<int> BattleNoise = (a) => { };
    public event Action TutorialUIActiveChanging = () => { };
    public event Action TutorialUIActiveChanged = () => { };
    public event Action<CommonBehaviour> AppearedOnBattlefield = (a) => { };
    public event Action FinalWaveBegin = () => { };

    /// <summary>
    /// Private, so the eagerly created instance is the only one.
    /// </summary>
    Events()
    {
    }

    public static Events Instance
    {
        get
        {
            return instance;
        }
    }

    public void RaiseZombieKilledByBarrel()
    {
        ZombieKilledByBarrel();
    }

    public void RaiseUnitReceivedFatalDamage(CommonUnitBehaviour unit)
    {
        UnitReceivedFatalDamage(unit);
    }

    public void RaiseUnitKilled(CommonUnitBehaviour unit)
    {
        UnitKilled(unit);
    }

    public void RaiseGeneratedWater(int count)
    {
        GeneratedWater(count);
    }

    public void RaiseUnitHired(CreatureTemplate.CreatureType unitType)
    {
        UnitHired(unitType);
    }

    public void RaiseActionHired(CreatureTemplate.CreatureType actionType)
    {
        ActionHired(actionType);
    }

    /// <summary>
    /// The argument is passed to subscribers as a mission id.
    /// </summary>
    public void RaiseBattleStart(int missionid)
    {
        BattleStart(missionid);
    }

    public void RaiseBattleNoise(int noiseAmount)
    {
        BattleNoise(noiseAmount);
    }

    public void RaiseTutorialUIActiveChanging()
    {
        TutorialUIActiveChanging();
    }

    public void RaiseTutorialUIActiveChanged()
    {
        TutorialUIActiveChanged();
    }

    /// <summary>
    /// Raises AppearedOnBattlefield, even though the method name does not match the event it
    /// raises.
    /// </summary>
    public void EnteredInClickableZone(CommonBehaviour behaviour)
    {
        AppearedOnBattlefield(behaviour);
    }

    public void RaiseFinalWaveBegin()
    {
        FinalWaveBegin();
    }
}
