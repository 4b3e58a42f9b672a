using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// After a win, shows the mission reward rising from where the enemy base stood, then reports
/// Finished.
/// </summary>
public class VictoryLootPresenter
{
    public const float PresentSeconds = 1.5f;

    public event Action Finished = () => { };

    public void PresentLoot(Vector3 position)
    {
        GameController.Instance.StartCoroutine(CoPresentLoot(position));
    }

    private IEnumerator CoPresentLoot(Vector3 position)
    {
        Debug.Log("VictoryLootPresenter: loot at " + position);
        yield return new WaitForSeconds(PresentSeconds);
        Finished();
    }
}
