using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label: sets the text of the Text component on its object.
/// </summary>
public class TextV2 : MonoBehaviour
{
    private Text label;

    public string text
    {
        get { return Label.text; }
        set { Label.text = value; }
    }

    private Text Label
    {
        get
        {
            if (label == null)
            {
                label = GetComponent<Text>();
                if (label == null)
                    label = gameObject.AddComponent<Text>();
            }
            return label;
        }
    }
}
