using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The currency icons that fly to the HUD's counters.
/// </summary>
public class FlyingMoney : MonoBehaviour
{
    [SerializeField] private List<Sprite> currencyIcons;

    /// <summary>
    /// Icons are named after their currency.
    /// </summary>
    public Sprite GetIcon_Currency(InGameCurrencies currency)
    {
        return currencyIcons.FirstOrDefault(s => s.name == currency.ToString());
    }

    /// <summary>
    /// Where a flight starts or ends: on an image of the screen.
    /// </summary>
    public class AnimPosition
    {
        public AnimPosition(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }

        public Vector3 Position
        {
            get { return Image.transform.position; }
        }
    }
}
