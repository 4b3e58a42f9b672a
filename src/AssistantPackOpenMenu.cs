/*
 * Init must set the box before Show. The OK button raises the menu-closed event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens one of the player's boxes and shows what was inside.
/// </summary>
public class AssistantPackOpenMenu : CommonMenu
{
    [SerializeField] private TextV2 title;
    [SerializeField] private TextV2 contents;
    [SerializeField] private Button buttonOk;

    private Shop.Box box;

    protected override void Awake()
    {
        base.Awake();
        buttonOk.onClick.AddListener(RaiseMenuClosed);
    }

    public void Init(Shop.Box box)
    {
        this.box = box;
    }

    public override void Show()
    {
        base.Show();

        // Every Show opens the box through the shop again, then shows the box name and the reward
        // as text.
        var reward = Shop.Instance.OpenAssistantPack(box);
        title.text = box.ToString();
        contents.text = QuestRewardSaveToString.SaveToString(reward);
    }
}
