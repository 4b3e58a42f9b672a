using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial of the tutorial missions, in which the zombies do not come on their own.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    [SerializeField] private List<int> tutorialMissionIds = new List<int>();

    public bool IsTutorialMission
    {
        get { return tutorialMissionIds.Contains(GameController.Settings.Mission.Id); }
    }
}
