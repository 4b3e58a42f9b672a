using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The PvP screen, which its views (ViewColleague) report to.
/// </summary>
public class PVPMenu : CommonMenu, IViewMediator
{
    [SerializeField] private Button buttonClose;

    protected override void Awake()
    {
        base.Awake();
        buttonClose.onClick.AddListener(RaiseMenuClosed);
    }
}
