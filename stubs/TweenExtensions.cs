// Stand-in for DOTween's extension methods: tween settings and callbacks, Sequence building, tween
// control (Kill, Complete, WaitForCompletion, ...) and the shortcut tweens on Unity objects
// (ShortcutExtensions and the Sprite, Audio and UI modules), which target their object.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static T Set<T>(T t, Action<T> set) where T : Tween
        {
            set(t);
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween => Set(t, x => x.autoKill = autoKillOnCompletion);
        public static T SetId<T>(this T t, object objectId) where T : Tween => Set(t, x => x.id = objectId);
        public static T SetTarget<T>(this T t, object target) where T : Tween => Set(t, x => x.target = target);
        /// <summary>
        /// This stub changes loops at any time. DOTween ignores SetLoops once the tween has started
        /// or has been added to a Sequence.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween => Set(t, x => x.loops = loops < 0 ? -1 : Math.Max(loops, 1));
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween => Set(SetLoops(t, loops), x => x.loopType = loopType);
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, x => x.ease = ease);
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween => Set(t, x => (x.ease, x.overshoot) = (ease, overshoot));
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => Set(t, x => x.isIndependentUpdate = isIndependentUpdate);
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween =>
            Set(t, x => (x.updateType, x.isIndependentUpdate) = (updateType, isIndependentUpdate));
        public static T SetDelay<T>(this T t, float delay) where T : Tween => Set(t, x => (x.delay, x.delayDone) = (delay, x.startupDone || delay <= 0f));
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween => Set(t, x => x.isRelative = isRelative && !x.startupDone);
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onStart = action);
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onPlay = action);
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onUpdate = action);
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onStepComplete = action);
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onComplete = action);
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onKill = action);
        public static Sequence Append(this Sequence s, Tween t) => Set(s, x => x.Append(t));
        public static Sequence Prepend(this Sequence s, Tween t) => Set(s, x => x.Add(0f, t, true));
        public static Sequence Join(this Sequence s, Tween t) => Set(s, x => x.Join(t));
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => Set(s, x => x.Add(atPosition, t));
        public static Sequence AppendInterval(this Sequence s, float interval) => Set(s, x => x.duration += interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => Set(s, x => x.Shift(interval));
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => Set(s, x => x.AddCallback(x.duration, callback));
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => Set(s, x => x.AddCallback(atPosition, callback));
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static void Complete(this Tween t) => t?.DoComplete(false);
        public static void Complete(this Tween t, bool withCallbacks) => t?.DoComplete(withCallbacks);

        public static T Pause<T>(this T t) where T : Tween
        {
            t?.DoPause();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t?.DoPlay();
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true) => t.DoRestart(includeDelay);
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t.active && t.playing;
        public static bool IsComplete(this Tween t) => t.isComplete;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => includeLoops ? t.fullPosition : t.fullPosition - t.completedLoops * t.duration;

        // For a coroutine: waits until the tween completes or is killed.
        public static YieldInstruction WaitForCompletion(this Tween t) => new ConditionYield(() => t.active && !t.isComplete);
    }

    public static class ShortcutExtensions
    {
        internal static TweenerCore<T, T, VectorOptions> Axis<T>(TweenerCore<T, T, VectorOptions> t, object target, AxisConstraint axis, bool snapping = false)
        {
            t.plugOptions = new VectorOptions { axisConstraint = axis, snapping = snapping };
            return t.SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target, AxisConstraint.None, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.position, v => target.position = v, new Vector3(endValue, 0f), duration), target, AxisConstraint.X, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.position, v => target.position = v, new Vector3(0f, endValue), duration), target, AxisConstraint.Y, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration), target, AxisConstraint.None, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f), duration), target, AxisConstraint.X, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(DOTween.To(() => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue), duration), target, AxisConstraint.Y, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Axis(DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration), target, AxisConstraint.None);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration) =>
            Axis(DOTween.To(() => target.localScale, v => target.localScale = v, new Vector3(endValue, 0f), duration), target, AxisConstraint.X);

        /// <summary>
        /// The snapping argument is ignored in this stub. In DOTween it rounds each shaken position
        /// to whole values.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true) =>
            DOTween.Shake(() => target.localPosition, v => target.localPosition = v, duration, Vector3.one * strength, vibrato, randomness, fadeOut).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.To(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration).SetTarget(target);
    }

    // Image, Text and RawImage use the Graphic shortcuts.
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.To(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration).SetTarget(target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Axis(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration), target, AxisConstraint.None, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Axis(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(endValue, 0f), duration), target, AxisConstraint.X, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Axis(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(0f, endValue), duration), target, AxisConstraint.Y, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Axis(DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration), target, AxisConstraint.None, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Axis(DOTween.To(() => new Vector2(target.preferredWidth, target.preferredHeight),
                v => (target.preferredWidth, target.preferredHeight) = (v.x, v.y), endValue, duration), target, AxisConstraint.None, snapping);

        /// <summary>
        /// The snapping argument is ignored in this stub. In DOTween it rounds the tweened value to
        /// whole numbers.
        /// </summary>
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration).SetTarget(target);
    }
}
