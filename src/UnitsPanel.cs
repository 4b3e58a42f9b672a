using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The HUD panel with a button per unit selected for the battle. A click hires the unit: it needs
/// the unit's cooldown to have run out and enough water, pays the water and starts the cooldown.
/// Humans leave the bus; items are dropped in the drop area.
/// </summary>
public class UnitsPanel : MonoBehaviour
{
    [SerializeField] private Button buttonPrefab;
    [SerializeField] private RectTransform buttonsHolder;

    private readonly Dictionary<CreatureType, Button> buttons = new Dictionary<CreatureType, Button>();
    private WaterManager waterManager;
    private DropAreaViewer dropArea;
    private CooldownManager cooldowns;

    public void Init(WaterManager waterManager, DropAreaViewer dropArea, CooldownManager cooldowns)
    {
        this.waterManager = waterManager;
        this.dropArea = dropArea;
        this.cooldowns = cooldowns;

        foreach (CreatureType type in UnitsManager.Instance.UnitsSelectedForBattle)
        {
            Button button = Instantiate(buttonPrefab, buttonsHolder, false);
            button.name = type.ToString();
            button.onClick.AddListener(() => OnUnitClicked(type));
            button.gameObject.SetActive(true);
            buttons[type] = button;
        }
    }

    private void Update()
    {
        if (waterManager == null)
            return;

        foreach (var pair in buttons)
            pair.Value.interactable = CanHire(pair.Key);
    }

    private bool CanHire(CreatureType type)
    {
        return GameController.Instance.BattleState == GameController.BattleStateEnum.InProgress &&
               cooldowns.IsReady(type) &&
               waterManager.Water.Current >= UnitsManager.Instance.GetCreature(type).Cost;
    }

    private void OnUnitClicked(CreatureType type)
    {
        if (!CanHire(type))
        {
            Debug.Log("UnitsPanel: " + type + " refused (water " + (int)waterManager.Water.Current +
                      ", cooldown " + cooldowns.GetRemaining(type).ToString("0.0") + " s)");
            return;
        }

        int cost = UnitsManager.Instance.GetCreature(type).Cost;
        bool hired;
        if (type == CreatureType.h_specops)
        {
            // The spec-ops man comes by flare drop, which spawns him itself.
            hired = waterManager.Water.TrySpend(cost);
            if (hired)
                Instantiate(GameController.Instance.HolderActionDrops.GetPrefab(type.ToString()), RandomDropPoint(), Quaternion.identity);
        }
        else if (UnitsManager.IsHumanItem(type))
        {
            hired = waterManager.Water.TrySpend(cost);
            if (hired)
                HumanSpawner.Instance.SpawnAction(type, RandomDropPoint(), false);
        }
        else
        {
            hired = HumanSpawner.Instance.HireHuman(type, cost) != null;
        }

        if (hired)
        {
            cooldowns.StartCooldown(type);
            Debug.Log("UnitsPanel: hired " + type + " for " + cost + " water");
        }
    }

    private Vector3 RandomDropPoint()
    {
        return new Vector3(Random.Range(dropArea.MinX, dropArea.MaxX), 0, Random.Range(dropArea.MinZ, dropArea.MaxZ));
    }
}
