using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button over a unit that triggers its special act (the grenader's throw, the chopper's heal);
/// it clicks through the Button on its object.
/// </summary>
public class BattleUnitButton : MonoBehaviour
{
    public enum Type
    {
        Grenade,
        Chopper
    }

    public event Action Clicked = () => { };

    private Button button;

    public Type ButtonType { get; private set; }

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(() => Clicked());
    }

    public void Init(Type type)
    {
        ButtonType = type;
        name = "BattleUnitButton_" + type;
    }

    /// <summary>
    /// An untoggled button refuses clicks.
    /// </summary>
    public void Toggle(bool on)
    {
        button.interactable = on;
    }
}
