/*
 * Full-screen RawImage fade for battles. It starts opaque and fades out once at startup; later,
 * ShowFade fades it back in while the music fades out, then calls back. ShowFinalFade allows that
 * only once. The tweens run on unscaled time, so they play even when the time scale is zero.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleFadeController : MonoBehaviour
    {
        private const Ease FadeEase = Ease.OutQuad;

        [SerializeField]
        float fadeDuration;

        RawImage fade;

        Color originalColor;

        bool isFinalFade;

        public Color FadeColor
        {
            get { return fade.color; }
            set { fade.color = value; }
        }

        public Color OriginalColor
        {
            get { return originalColor; }
        }

        void Awake()
        {
            fade = GetComponent<RawImage>();
            // Opaque from the first frame so the scene stays hidden until the opening fade, and
            // the colour is saved at full alpha.
            fade.SetAlpha(1f);
            originalColor = fade.color.Clone();
        }

        void Start()
        {
            StartCoroutine(CoInitialFadeIn());
        }

        public void SetFadeDuration(float duration)
        {
            fadeDuration = duration;
        }

        IEnumerator CoInitialFadeIn()
        {
            // Waits one frame before tweening; the opening fade always takes 0.5 s, whatever
            // fadeDuration is, and then hides the image.
            yield return null;
            fade.DOFade(0, 0.5f).SetUpdate(true).OnComplete(InstantHideFade);
        }

        public void ShowFinalFade(System.Action onComplete)
        {
            if (isFinalFade) //only first call is valid
                return;
            else
                isFinalFade = true;

            ShowFade(onComplete);
        }

        public void ShowFade(System.Action onComplete)
        {
            fade.gameObject.SetActive(true);
            fade.SetAlpha(0);

            // The music fades over the same fadeDuration, from its current volume down to zero.
            AudioPlayer.Instance.FadeMusic(new AudioPlayer.FadeSettings(fadeDuration, AudioPlayer.Instance.MusicVolume, 0));

            StartCoroutine(CoShowFade(() =>
            {
                onComplete();
            }));
        }

        IEnumerator CoShowFade(TweenCallback onComplete)
        {
            yield return null;
            fade.DOFade(1, fadeDuration).SetUpdate(true).OnComplete(onComplete).SetEase(FadeEase);
        }

        public void InstantHideFade()
        {
            fade.gameObject.SetActive(false);
            fade.SetAlpha(0);
        }
    }
