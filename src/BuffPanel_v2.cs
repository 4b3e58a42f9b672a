/*
 * Turns clicks on the three boost buttons into a BuffButtonClicked event, raised only when the
 * player has that boost in store. This class doesn't take the boost from the store. The pop
 * animation is a separate call, AnimateClickedBuff, which nothing here makes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's boost buttons: a click on a boost the player has in store asks for it.
/// </summary>
public class BuffPanel_v2 : MonoBehaviour
{
    [SerializeField] private Button enhancedTeamButton;
    [SerializeField] private Button improvedGeneratorButton;
    [SerializeField] private Button energyDrinkButton;

    /// <summary>
    /// The empty default handler means the event can be raised without a null check.
    /// </summary>
    public event Action<BuffManager.Type> BuffButtonClicked = _ => { };

    private void Awake()
    {
        enhancedTeamButton.onClick.AddListener(() => OnButtonClicked(BuffManager.Type.EnhancedTeam));
        improvedGeneratorButton.onClick.AddListener(() => OnButtonClicked(BuffManager.Type.ImprovedGenerator));
        energyDrinkButton.onClick.AddListener(() => OnButtonClicked(BuffManager.Type.EnergyDrink));
    }

    private void OnButtonClicked(BuffManager.Type type)
    {
        // A count of 0 or less drops the click silently.
        if (BuffManager.Instance.GetBuffCount(type) > 0)
        {
            BuffButtonClicked(type);
        }
    }

    public void AnimateClickedBuff(BuffManager.Type type)
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.BuffBattle());
        Transform button = GetButton(type).transform;
        // The button jumps to 1.2 times its size and eases back to 1 over 0.3 seconds.
        button.localScale = Vector3.one * 1.2f;
        DOTween.To(() => button.localScale, s => button.localScale = s, Vector3.one, 0.3f);
    }

    private Button GetButton(BuffManager.Type type)
    {
        switch (type)
        {
            case BuffManager.Type.EnhancedTeam: return enhancedTeamButton;
            case BuffManager.Type.ImprovedGenerator: return improvedGeneratorButton;
            case BuffManager.Type.EnergyDrink: return energyDrinkButton;
            // BuffManager.Type.None has no button, so it lands here.
            default: throw new ArgumentException(type.ToString());
        }
    }
}
