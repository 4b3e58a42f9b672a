using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD bar that shows a battle resource (water or rage): its fill and its amount.
/// </summary>
public class ResourceBar : MonoBehaviour
{
    [SerializeField] private Image fill;
    [SerializeField] private Text amount;

    private WaterManager.Resource resource;

    public void Init(WaterManager.Resource resource)
    {
        if (this.resource != null)
            this.resource.Changed -= Refresh;
        this.resource = resource;
        resource.Changed += Refresh;
        Refresh();
    }

    private void OnDestroy()
    {
        if (resource != null)
            resource.Changed -= Refresh;
    }

    private void Refresh()
    {
        if (fill != null)
            fill.fillAmount = resource.Max > 0 ? resource.Current / resource.Max : 0;
        if (amount != null)
            amount.text = ((int)resource.Current).ToString();
    }
}
