using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A titled section of the shop whose panels go into GroupPanels.
/// </summary>
public class ShopMenuSection : MonoBehaviour
{
    [SerializeField] private TextV2 title;
    [SerializeField] private LayoutGroup groupPanels;

    public LayoutGroup GroupPanels
    {
        get { return groupPanels; }
    }

    public void Init(SectionType type)
    {
        title.text = LocalizationManager.Instance.Get(type == SectionType.Boxes ? "gui.menu.shop.section.boxes" : "gui.menu.shop.section.gold");
    }

    public enum SectionType
    {
        Boxes,
        Gold
    }
}
