/*
 * Debug window listing a DebugMenuUnitsPanel for every available unit, together with a shared
 * upgrade bonus. Awake clears the scroll content, builds the panels and wires the buttons. Upgrade
 * All calls Upgrade once on each panel. Bonus is static, and panels read it when they upgrade
 * persons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DebugMenuUpgradeUnits : MonoBehaviour
{
    [SerializeField] private DebugMenuUnitsPanel panelPrefab;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private TextV2 bonus;
    [SerializeField] private Button buttonClose;
    [SerializeField] private Button button0;
    [SerializeField] private Button buttinAdd1;
    [SerializeField] private Button buttinAdd2;
    [SerializeField] private Button buttinAdd3;
    [SerializeField] private Button upgradeAll;

    private List<DebugMenuUnitsPanel> panels = new List<DebugMenuUnitsPanel>();

    /// <summary>
    /// Static so its value carries over between openings of the window. Only PerformAdd changes it.
    /// </summary>
    public static int Bonus { get; private set; }

    private void Awake()
    {
        for (int i = scroll.content.childCount - 1; i >= 0; --i)
        {
            Destroy(scroll.content.GetChild(i).gameObject);
        }

        foreach (CreatureTemplate template in UnitsManager.Instance.AvailableUnits)
        {
            DebugMenuUnitsPanel panel = Instantiate(panelPrefab, scroll.content, false);
            panel.Init(template);
            panels.Add(panel);
        }
        UpdateBonusText();

        buttonClose.onClick.AddListener(() => { Destroy(gameObject); });
        button0.onClick.AddListener(() => { PerformAdd(0); });
        buttinAdd1.onClick.AddListener(() => { PerformAdd(1); });
        buttinAdd2.onClick.AddListener(() => { PerformAdd(2); });
        buttinAdd3.onClick.AddListener(() => { PerformAdd(3); });
        upgradeAll.onClick.AddListener(OnUpgradeAllClick);
    }

    private void OnUpgradeAllClick()
    {
        // Each click raises every unit by one level, except that non-person units already at their
        // maximum level stay where they are.
        foreach (var p in panels)
        {
            p.Upgrade();
        }
    }

    private void PerformAdd(int amount)
    {
        // A zero resets the bonus and any other amount adds to it. For example, +2 then +3 gives
        // 5, and 0 then gives 0.
        if(amount == 0)
        {
            Bonus = 0;
        }
        else
        {
            Bonus += amount;
        }

        UpdateBonusText();
    }

    private void UpdateBonusText()
    {
        bonus.text = "Bonus: " + Bonus;
    }
}
