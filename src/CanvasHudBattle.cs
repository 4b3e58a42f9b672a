using UnityEngine;

/// <summary>
/// The battle HUD: the units panel and the top-left panels.
/// </summary>
public class CanvasHudBattle : MonoBehaviour
{
    [SerializeField] private UnitsPanel unitsPanel;
    [SerializeField] private RectTransform topLeftPanels;

    public UnitsPanel UnitsPanel
    {
        get { return unitsPanel; }
    }

    public RectTransform TopLeftPanels
    {
        get { return topLeftPanels; }
    }
}
