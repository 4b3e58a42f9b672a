using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a lost battle: retry restarts the battle, exit leaves it.
/// </summary>
public class DefeatMenu : WindowMenu
{
    [SerializeField] private Button buttonRetry;
    [SerializeField] private Button buttonExit;
    [SerializeField] private Text textTitle;

    protected override void Awake()
    {
        base.Awake();
        buttonRetry.onClick.AddListener(() => GameController.Instance.ExitFromBattle(true, true));
        buttonExit.onClick.AddListener(() => GameController.Instance.ExitFromBattle(false, true));
    }

    /// <summary>
    /// The "mission failed" title shows only for a lost mission.
    /// </summary>
    public void Init(bool isMissionFailureMenu)
    {
        textTitle.gameObject.SetActive(isMissionFailureMenu);
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBattleLose());
        Debug.Log("DefeatMenu: mission " + GameController.Settings.Mission.Id + (isMissionFailureMenu ? " failed" : " left"));
    }
}
