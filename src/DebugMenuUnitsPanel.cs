/*
 * One row of the unit upgrade debug list, bound to a CreatureTemplate by Init. Init decides once
 * whether the unit is a human person. Levels and upgrades then go to UnitUpgradeManager for
 * persons and to BattleItemUpgradeManager for everything else. Upgrade raises the level by one,
 * and Refresh redraws the image, name and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuUnitsPanel : MonoBehaviour
{
    [SerializeField] private Image unitImage;
    [SerializeField] private TextV2 unitName;
    [SerializeField] private TextV2 unitLvl;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private Button resetButton;
    [SerializeField] private SpriteHolder unitsHolder;
    [SerializeField] private SpriteHolder itemsHolder;

    private CreatureTemplate template;
    /// <summary>
    /// Set only in Init. It selects the manager used for levels and the sprite holder used for the
    /// image.
    /// </summary>
    private bool isPerson;

    private CreatureTemplate.CreatureType UnitID
    {
        get
        {
            return template.UnitId;
        }
    }

    public void Init(CreatureTemplate template)
    {
        this.template = template;

        isPerson = UnitsManager.IsHumanPerson(UnitID);

        Refresh();

        upgradeButton.onClick.AddListener(Upgrade);
    }

    private int GetLvl()
    {
        if (isPerson)
        {
            return UnitUpgradeManager.Instance.GetRecord(UnitID).CurrentRank;
        }
        else
        {
            return BattleItemUpgradeManager.Instance.GetCurrentLevel(UnitID);
        }
    }

    public void Upgrade()
    {
        if (isPerson)
        {
            // Requests the current rank plus one and passes the window's shared Bonus.
            UnitUpgradeManager.Instance.DebugUpgrade(UnitID, GetLvl() + 1, DebugMenuUpgradeUnits.Bonus);
        }
        else 
        {
            // Non-person units stop at their maximum level, and this branch has no such check for
            // persons.
            if(!BattleItemUpgradeManager.Instance.IsMaxLevelReached(UnitID))
            {
                BattleItemUpgradeManager.Instance.IncrementLvl(UnitID);
            }
        }

        Refresh();
    }

    private void Refresh()
    {
        // Both sprite holders are looked up by the unit ID's enum name.
        unitImage.sprite = isPerson ? unitsHolder.GetSprite(UnitID.ToString()) : itemsHolder.GetSprite(UnitID.ToString());
        unitName.text = UnitID.ToString();
        unitLvl.text = GetLvl().ToString();
    }
}
