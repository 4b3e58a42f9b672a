using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives a reward as a row of chests, one per part; each opens on a tap, or by itself when
/// SkipManualOpen, showing its part. AllChestsOpened is raised once the last is open.
/// </summary>
public class ChestPlace : MonoBehaviour
{
    private const float MoveTime = 0.3f;
    private const float AutoOpenDelay = 0.3f;

    [SerializeField] private Button chestPrefab;

    public event Action AllChestsOpened = () => { };

    private readonly List<Button> chests = new List<Button>();
    private List<QuestReward> rewards = new List<QuestReward>();
    private int openedCount;

    public bool AnimateChestsMove { get; set; }
    public bool SkipManualOpen { get; set; }

    public void Prepare()
    {
        foreach (var chest in chests)
            Destroy(chest.gameObject);
        chests.Clear();
        rewards = new List<QuestReward>();
        openedCount = 0;
    }

    /// <summary>
    /// Gives the rewards at once and puts a chest for each at its position.
    /// </summary>
    public void GiveRewardAndSpawnChests(List<QuestReward> rewards, List<Vector2> positions, DropManager.RandomSeed seed)
    {
        this.rewards = rewards;
        for (int i = 0; i < rewards.Count; i++)
        {
            rewards[i].Resolve(seed, null);
            rewards[i].Give();

            var chest = Instantiate(chestPrefab, transform, false);
            chest.name = "chest" + i;
            chest.gameObject.SetActive(true);
            var target = new Vector3(positions[i].x, positions[i].y, 0f);
            if (AnimateChestsMove)
            {
                chest.transform.localPosition = target - new Vector3(0f, Screen.height, 0f);
                chest.transform.DOLocalMove(target, MoveTime);
            }
            else
            {
                chest.transform.localPosition = target;
            }

            int index = i;
            chest.onClick.AddListener(() => Open(index));
            chests.Add(chest);
        }

        if (SkipManualOpen)
            StartCoroutine(CoOpenAll());
        else if (rewards.Count == 0)
            AllChestsOpened();
    }

    private IEnumerator CoOpenAll()
    {
        for (int i = 0; i < chests.Count; i++)
        {
            yield return new WaitForSeconds(AutoOpenDelay);
            Open(i);
        }

        if (chests.Count == 0)
            AllChestsOpened();
    }

    private void Open(int index)
    {
        var chest = chests[index];
        if (!chest.interactable)
            return;

        chest.interactable = false;
        chest.GetComponentInChildren<TextV2>().text = QuestRewardSaveToString.SaveToString(rewards[index]);
        openedCount++;
        if (openedCount == chests.Count)
            AllChestsOpened();
    }

    /// <summary>
    /// Sends the given rewards flying to the HUD (they were given when the chests appeared).
    /// </summary>
    public void SendAllRewards(bool animate)
    {
        if (!animate)
            return;

        foreach (var reward in rewards)
            Game.Instance.FlyingRewardAnimator.AnimateReward(reward, null);
    }
}
