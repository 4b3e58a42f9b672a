/*
 * One editable reward row: an input field holding a reward in text form, plus buttons to grant it
 * or remove the row. Init shows the reward and wires the buttons. The plus button parses the field
 * into Reward, grants a resolved copy through a ChestPlace on the HUD, flashes the field and asks
 * the owner to save. The minus button asks the owner to remove this row and then to save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class DebugMenuRewardsPanel : MonoBehaviour
{
    [SerializeField] private InputField input;
    [SerializeField] private Button buttonPlus;
    [SerializeField] private Button buttonMinus;

    [SerializeField] private ChestPlace chestPlacePrefab;

    /// <summary>
    /// Empty default handlers let both events be invoked safely when nobody has subscribed.
    /// </summary>
    public event Action<DebugMenuRewardsPanel> RequireRemove = (DebugMenuRewardsPanel a) => { };
    public event Action RequireSave = () => { };

    public QuestReward Reward { get; set; }

    public void Init(QuestReward r)
    {
        Reward = r;

        input.text = QuestRewardSaveToString.SaveToString(r);

        buttonPlus.onClick.AddListener(OnButtonPlusClick);
        buttonMinus.onClick.AddListener(OnButtonMinusClick);
    }

    private void OnButtonMinusClick()
    {
        RequireRemove.Invoke(this);
        RequireSave.Invoke();
    }

    private void OnButtonPlusClick()
    {
        // Parse messages appear as warnings, and Reward becomes whatever Parse returns.
        Reward = QuestReward.Parse(input.text, (string msg) => { WarningMessageManager.Instance.ShowMessage(msg); });
        ChestPlace chestPlace = Instantiate(chestPlacePrefab, MapController.Instance.CanvasHUD.transform, false);

        // Resolve runs on a clone, so the stored Reward and its saved text stay as parsed.
        QuestReward resolvedReward = Reward.Clone();
        resolvedReward.Resolve(DropManager.RandomSeed.Common, null);
        // The chest count and positions both follow the number of parts the split returns.
        List<QuestReward> chestContents = QuestRewardSplit.Split(resolvedReward);

        chestPlace.AllChestsOpened += () => chestPlace.StartCoroutine(AllOpened(chestPlace));

        chestPlace.Prepare();
        // When NoManualOpen is set, the chests neither animate into place nor wait to be opened by
        // hand.
        chestPlace.AnimateChestsMove = !DebugMenuRewards.NoManualOpen;
        chestPlace.SkipManualOpen = DebugMenuRewards.NoManualOpen;
        chestPlace.GiveRewardAndSpawnChests(chestContents, RouletteRewardChestPlace.GetChestsPositions(chestContents.Count), DropManager.RandomSeed.Common);


        Image img = input.gameObject.GetComponent<Image>();
        img.color = Color.white;
        // Flashes the field white to green and back, as two 0.15 s yoyo loops.
        img.DOColor(new Color32(187, 211, 141, 255), 0.15f).SetLoops(2, LoopType.Yoyo);

        RequireSave.Invoke();
    }

    private IEnumerator AllOpened(ChestPlace chestPlace)
    {
        // Waits half a second after every chest is open, then sends the rewards and destroys the
        // chest place.
        yield return new WaitForSeconds(0.5f);

        chestPlace.SendAllRewards(true);

        Destroy(chestPlace.gameObject);
    }
}
