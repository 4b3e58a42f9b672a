/*
 * Menu whose movable part slides up from one screen height below on Show and back down on Hide,
 * with a 60% black fade behind it. The close button, when assigned, raises MenuClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WideMenu : CommonMenu
{
    [SerializeField]
    private RectTransform movablePart;
    [SerializeField]
    private RawImage fadeImage;
    [SerializeField]
    private Button buttonClose;

    public override RawImage FadeImage
    {
        get
        {
            return fadeImage;
        }
    }

    protected Button ButtonClose { get { return buttonClose; } }

    protected override void Awake()
    {
        base.Awake();

        // The close button is optional; subclasses reach it through ButtonClose.
        if (buttonClose != null)
            buttonClose.onClick.AddListener(RaiseMenuClosed);
    }

    public override void ShowFade()
    {
        FadeImage.color = new Color(0f, 0f, 0f, 0.6f);
        FadeImage.gameObject.SetActive(true);
    }

    public override void HideFade()
    {
        FadeImage.gameObject.SetActive(false);
    }

    public override void Show()
    {
        base.Show();

        SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.MenuShow());

        var target = movablePart.localPosition;
        var startPosition = target;
        // Example: on a 1080-pixel-high screen, a part resting at y 0 starts at y -1080 and moves
        // up over ShowTime.
        startPosition.y -= Screen.height;
        movablePart.localPosition = startPosition;
        movablePart.DOLocalMove(target, ShowTime);
        ShowFade();
    }

    public override void Hide()
    {
        base.Hide();

        SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.MenuShow());

        // A show slide still running is completed first, so its resting target is kept.
        DOTween.Kill(movablePart, true);
        var target = movablePart.localPosition;

        var endPosition = target;
        endPosition.y -= Screen.height;

        movablePart
            .DOLocalMove(endPosition, ShowTime)
            .OnComplete(() =>
            {
                // Restores the resting position after the slide out, so the next Show takes its
                // target from it.
                movablePart.localPosition = target;
                gameObject.SetActive(false);
                RaiseHideFinished();
            });
        HideFade();
    }
}
