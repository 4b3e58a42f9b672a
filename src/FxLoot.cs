/*
 * Holds a dropped reward for collectDelay seconds, then hands it to the store its type picks,
 * plays the loot sound and destroys itself; nothing is given unless Init has run.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Loot lying on the road; it is collected after a short while.
/// </summary>
public class FxLoot : MonoBehaviour
{
    [SerializeField] private float collectDelay = 3f;

    private BattleLoot.InBattleItemType type;
    private int amount;

    public void Init(BattleLoot.InBattleItemType type, int amount)
    {
        this.type = type;
        this.amount = amount;
        name = "loot_" + type;
        StartCoroutine(CoCollect());
    }

    /// <summary>
    /// The coroutine belongs to this object, so destroying the object before the delay ends gives
    /// nothing.
    /// </summary>
    private IEnumerator CoCollect()
    {
        yield return new WaitForSeconds(collectDelay);

        // Water and rage always go to the left team; a type with no case here gives nothing but
        // still plays the sound.
        switch (type)
        {
            case BattleLoot.InBattleItemType.Water:
                GameController.Instance.LeftTeam.WaterManager.AddWater(amount);
                break;
            case BattleLoot.InBattleItemType.Rage:
                GameController.Instance.LeftTeam.WaterManager.AddRage(amount);
                break;
            case BattleLoot.InBattleItemType.Coins:
                MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, amount);
                break;
            case BattleLoot.InBattleItemType.Fuel:
                // Fuel is granted as a reward whose stamina equals the amount.
                var fuel = new QuestReward();
                fuel.Stamina = amount;
                fuel.Give();
                break;
            case BattleLoot.InBattleItemType.XmasBox:
                GameController.Instance.EventGotItemsCounter += QuestReward.Parse("Item xmas_box " + amount);
                break;
        }

        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.DoLoot());
        Destroy(gameObject);
    }
}
