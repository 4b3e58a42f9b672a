using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop card: a pack's picture, amount and buy button; it can jump to draw the eye.
/// </summary>
public class QuestRewardCard : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private TextV2 amount;
    [SerializeField] private Button buyButton;

    private Sequence jump;

    public ShopCardRefresher Refresher { get; private set; }

    public Image Image
    {
        get { return image; }
    }

    public TextV2 Amount
    {
        get { return amount; }
    }

    public bool IsJumping
    {
        get { return jump != null; }
    }

    public void Init(ShopCardRefresher refresher)
    {
        Refresher = refresher;
        buyButton.onClick.AddListener(refresher.Buy);
    }

    /// <summary>
    /// Starts the card jumping until called with false.
    /// </summary>
    public void DoJumpAnimation(bool jumping)
    {
        if (jump != null)
        {
            jump.Kill();
            jump = null;
            transform.localScale = Vector3.one;
        }

        if (!jumping)
            return;

        jump = DOTween.Sequence()
            .Append(transform.DOScale(1.15f, 0.2f).SetEase(Ease.OutQuad))
            .Append(transform.DOScale(1f, 0.2f).SetEase(Ease.InQuad))
            .AppendInterval(0.6f)
            .SetLoops(-1);
    }

    private void OnDestroy()
    {
        if (jump != null)
            jump.Kill();
    }
}
