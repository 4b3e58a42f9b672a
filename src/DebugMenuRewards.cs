/*
 * Debug window for editing a list of quest rewards and granting them. Awake clears the content
 * area and reads the list from the local save as '#'-separated reward strings. If nothing is
 * saved, it builds a sample list instead. It creates one DebugMenuRewardsPanel per entry. Panels
 * ask this window to remove them or to save, and Save writes every panel's Reward back in the same
 * '#'-separated form, also whenever the window is disabled. While open, the window switches the
 * map UI to its black-camera state, and NoManualOpen tells the panels how to open chests.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class DebugMenuRewards : MonoBehaviour
{
    [SerializeField] private DebugMenuRewardsPanel panelPrefab;
    [SerializeField] private RectTransform content;
    [SerializeField] private Button buttonAdd;
    [SerializeField] private Button buttonClose;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private Toggle toggleHidding;

    /// <summary>
    /// Static so the panels can read it when granting. Awake resets it to true on every opening,
    /// and afterwards only the toggle changes it.
    /// </summary>
    public static bool NoManualOpen { get; set; }

    /// <summary>
    /// Kept in creation order, which is the order Save writes rewards in.
    /// </summary>
    private List<DebugMenuRewardsPanel> panels = new List<DebugMenuRewardsPanel>();

    private void Awake()
    {
        NoManualOpen = true;

        // Walks backwards over the children and destroys every existing child of the content area
        // before panels are built.
        for (int i = content.childCount - 1; i >= 0; --i)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        panels.Clear();

        string rewardsList = Settings.Instance.LocalSave.DebugMenuRewardsList;

        if(string.IsNullOrEmpty(rewardsList))
        {
            // Builds a sample list with one reward per entry covering XP, stamina, coins, spins,
            // packs, items, buffs, a car part, a paint and the random reward fields.
            List<QuestReward> rewards = new List<QuestReward>();
            QuestReward debugReward = new QuestReward();

            debugReward.XP = 25;
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Stamina = 2;
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Currencies[InGameCurrencies.Coins] = 2;
            rewards.Add(debugReward);
            debugReward = new QuestReward();
            debugReward.Currencies[InGameCurrencies.Spins] = 2;
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Packs.Add(Shop.Box.Shop_Box1, 1);
            debugReward.Packs.Add(Shop.Box.LegBox, 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Items.Add(ItemStorage.Instance.GetAbstractItem("item_bread", true), 1);
            rewards.Add(debugReward);
            debugReward = new QuestReward();
            debugReward.Items.Add(ItemStorage.Instance.GetAbstractItem("item_chocolate", true), 1);
            rewards.Add(debugReward);
            debugReward = new QuestReward();
            debugReward.Items.Add(ItemStorage.Instance.GetAbstractItem("item_blood", true), 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Buffs.Add(BuffManager.Type.EnhancedTeam, 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Buffs.Add(BuffManager.Type.ImprovedGenerator, 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Buffs.Add(BuffManager.Type.EnergyDrink, 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.CarParts.Add(CarPartId.Window2, 1);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.Paints.Add(PaintManager.Paint.red);
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            // The random item entry is built by RandomElement.Parse from a text line, not set
            // field by field.
            debugReward.RandomItems.Add(QuestReward.RandomElement.Parse(new string[]{
                "RandomItems 1 CommonItem RareItem" },
                QuestReward.RandomElement.Category.Item));
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.RandomBuffs = 1;
            rewards.Add(debugReward);

            debugReward = new QuestReward();
            debugReward.RandomPaints = 1;
            rewards.Add(debugReward);

            StringBuilder builder = new StringBuilder();

            foreach (QuestReward reward in rewards)
            {
                builder.Append(QuestRewardSaveToString.SaveToString(reward));
                builder.Append('#');
            }

            // The sample list is serialized just as Save does and then goes through the same
            // parsing path as a saved list. It is not written to the save until Save runs.
            rewardsList = builder.ToString();
        }

        // RemoveEmptyEntries drops the empty piece after the trailing '#', so "A#B#" yields two
        // panels.
        string[] rewardsStr = rewardsList.Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var r in rewardsStr)
        {
            CreatePanel(QuestReward.Parse(r, null));
        }

        buttonAdd.onClick.AddListener(OnButtonAddClick);
        buttonClose.onClick.AddListener(OnButtonCloseClick);

        toggleHidding.onValueChanged.AddListener(
            (bool v) =>
            {
                NoManualOpen = v;
            });

        // OnDisable sets the map UI back to Default.
        MapController.Instance.ToggleUI(MapController.MapUIStates.BlackCamera);
    }

    private void OnButtonCloseClick()
    {
        // Deactivating first runs OnDisable at once, which saves and restores the map UI before
        // the object is destroyed.
        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
    }

    private void OnButtonAddClick()
    {
        CreatePanel(new QuestReward());
    }

    private void CreatePanel(QuestReward r)
    {
        DebugMenuRewardsPanel panel = Instantiate(panelPrefab, content);
        panel.Init(r);
        panels.Add(panel);

        panel.RequireRemove += OnPanelRequireRemove;
        panel.RequireSave += OnPanelRequireSave;

        // Scrolls to the bottom over 0.5 s, since a vertical normalized position of 0 is the
        // bottom of a ScrollRect, so the newest panel comes into view.
        scroll.DOVerticalNormalizedPos(0f, 0.5f);
    }

    private void OnPanelRequireSave()
    {
        Save();
    }

    private void OnPanelRequireRemove(DebugMenuRewardsPanel panel)
    {
        // The panel's minus button raises this before RequireSave, so the following Save no longer
        // includes this panel.
        panels.Remove(panel);

        Destroy(panel.gameObject);
    }

    private void OnDisable()
    {
        Save();

        // OnDisable also runs during teardown, so the map controller is used only while its
        // instance is still set.
        if(MapController.Instance != null)
        {
            MapController.Instance.ToggleUI(MapController.MapUIStates.Default);
        }
    }

    private void Save()
    {
        StringBuilder builder = new StringBuilder();

        foreach (var panel in panels)
        {
            // Uses each panel's Reward, which changes only when that panel's plus button parses
            // its input. Text that was typed but not applied is not saved.
            QuestReward r = panel.Reward;
            builder.Append(QuestRewardSaveToString.SaveToString(r));

            builder.Append('#');
        }

        Settings.Instance.LocalSave.DebugMenuRewardsList = builder.ToString();
    }
}
