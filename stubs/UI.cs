// Stand-in for Unity's UI, which keeps state and draws nothing: UnityEvent, UIBehaviour, Canvas,
// CanvasGroup, Graphic, Image, RawImage, Text, Selectable, Button, Toggle, ToggleGroup, InputField,
// ScrollRect and the layout components (layouts are not computed). Button.Click and Toggle.Click
// are the stand-in's way to press them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added at run time are not copied by Instantiate, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added in code are held here; the stub has no persistent listeners set up
        /// in the Inspector, which Unity's UnityEvent also invokes and which Unity's
        /// RemoveAllListeners leaves in place.
        /// </summary>
        internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        internal IEnumerable<T> Calls<T>() => calls.ToArray().Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        /// <summary>
        /// List.Remove drops only the first matching entry, so a listener added twice is still
        /// called once after one RemoveListener, whereas Unity removes every matching runtime
        /// listener; the same holds for the generic events below.
        /// </summary>
        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls<UnityAction>())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls<UnityAction<T0>>())
                call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => calls.Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls<UnityAction<T0, T1>>())
                call(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    // Unity's UI base: a MonoBehaviour whose messages subclasses override.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom) => (this.left, this.right, this.top, this.bottom) = (left, right, top, bottom);

        [field: SerializeField] public int left { get; set; }
        [field: SerializeField] public int right { get; set; }
        [field: SerializeField] public int top { get; set; }
        [field: SerializeField] public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public float scaleFactor { get; set; } = 1f;
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;
        [SerializeField] private Material m_Material;

        [field: SerializeField] public virtual Color color { get; set; } = Color.white;
        [field: SerializeField] public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default")));
            set => m_Material = value;
        }

        public virtual void SetNativeSize()
        {
        }

        // Sets the rect's size and pins its anchors together.
        internal void SetSize(Vector2 size)
        {
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = size;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [field: SerializeField] public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple, Sliced, Tiled, Filled
        }

        public enum FillMethod
        {
            Horizontal, Vertical, Radial90, Radial180, Radial360
        }

        [SerializeField] private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        [field: SerializeField] public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set => m_OverrideSprite = value; }
        [field: SerializeField] public Type type { get; set; }
        [field: SerializeField] public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        [field: SerializeField] public bool preserveAspect { get; set; }

        // The sprite's pixels in canvas units (the canvas' reference pixels per unit over the sprite's).
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null && rectTransform != null)
                SetSize(s.rect.size * ((canvas != null ? canvas.referencePixelsPerUnit : 100f) / s.pixelsPerUnit));
        }
    }

    public class RawImage : MaskableGraphic
    {
        [field: SerializeField] public Texture texture { get; set; }
        [field: SerializeField] public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null)
                SetSize(new Vector2(texture.width * uvRect.width, texture.height * uvRect.height));
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                // When Engine.Trace is set, each change of text is logged with the object's path
                // from the root, which Unity's Text does not do.
                if (Engine.Trace && m_Text != (value ?? ""))
                    Engine.TraceLog("text " + PathOf(transform) + " = \"" + value + "\"");
                m_Text = value ?? "";
            }
        }

        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        [field: SerializeField] public Font font { get; set; }
        [field: SerializeField] public int fontSize { get; set; } = 14;
        [field: SerializeField] public FontStyle fontStyle { get; set; }
        [field: SerializeField] public TextAnchor alignment { get; set; }
        [field: SerializeField] public bool resizeTextForBestFit { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        // Interactable unless a CanvasGroup above says otherwise, as in Unity.
        public virtual bool IsInteractable()
        {
            for (Transform t = transform; t != null && interactable; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    if (!g.interactable)
                        return false;
                    if (g.ignoreParentGroups)
                        return true;
                }
            }
            return interactable;
        }

        // The stand-in's press: only on an active, enabled, interactable control; errors are logged.
        internal bool Press(Action action)
        {
            if (!IsActive() || !IsInteractable())
                return false;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>Stand-in only: a player's click; invokes onClick when the button is active, enabled and interactable.</summary>
        public bool Click() => Press(onClick.Invoke);
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        [field: SerializeField] public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        [field: SerializeField] public Graphic graphic { get; set; }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        /// <summary>Stand-in only: a player's tap; flips isOn when the toggle is active, enabled and interactable.</summary>
        public bool Click() => Press(() => isOn = !isOn);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                if (value != null && IsActive())
                    value.Register(this);
            }
        }

        // In a group that does not allow all off, the last toggle on stays on.
        private void Set(bool value, bool notify)
        {
            bool grouped = m_Group != null && m_Group.isActiveAndEnabled && IsActive();
            if (m_IsOn == value || (grouped && !value && !m_Group.allowSwitchOff && !m_Group.toggles.Any(t => t != this && t.isOn)))
                return;
            m_IsOn = value;
            if (grouped && value)
                m_Group.TurnOffOthers(this, notify);
            if (notify)
                onValueChanged.Invoke(value);
        }

        protected override void OnEnable() => m_Group?.Register(this);
        protected override void OnDisable() => m_Group?.toggles.Remove(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        [field: SerializeField] public bool allowSwitchOff { get; set; }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn).ToArray();

        internal void Register(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
            if (toggle.isOn)
                TurnOffOthers(toggle, true);
        }

        internal void TurnOffOthers(Toggle on, bool notify)
        {
            foreach (Toggle t in toggles.Where(t => t != on).ToArray())
            {
                if (notify)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;

        [field: SerializeField] public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>
        /// Nothing in the stub invokes onEndEdit, since there is no editing to end; in Unity it
        /// fires when the user finishes editing the field.
        /// </summary>
        [field: SerializeField] public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string value) => SetText(value, false);

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                SetText(m_Text, true);
            }
        }

        private void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text)
                return;
            m_Text = value;
            if (notify)
                onValueChanged.Invoke(value);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [field: SerializeField] public RectTransform content { get; set; }
        [field: SerializeField] public RectTransform viewport { get; set; }
        [field: SerializeField] public bool horizontal { get; set; } = true;
        [field: SerializeField] public bool vertical { get; set; } = true;
        [field: SerializeField] public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        /// <summary>
        /// Only stored: the stub has no per-frame update, so velocity never moves the content,
        /// whereas Unity's ScrollRect with inertia on applies it to the content each frame.
        /// </summary>
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalized(0, value.x);
                SetNormalized(1, value.y);
            }
        }

        // Along an axis: where the content starts, how much of it the viewport hides, where the viewport starts.
        private bool Measure(int axis, out float contentMin, out float hidden, out float viewMin)
        {
            contentMin = hidden = viewMin = 0f;
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null)
                return false;
            Rect c = content.rect, v = view.rect;
            Vector3 lo = view.InverseTransformPoint(content.TransformPoint(c.min)), hi = view.InverseTransformPoint(content.TransformPoint(c.max));
            contentMin = Math.Min(lo[axis], hi[axis]);
            hidden = Math.Abs(hi[axis] - lo[axis]) - v.size[axis];
            viewMin = v.min[axis];
            return true;
        }

        private float GetNormalized(int axis)
        {
            if (!Measure(axis, out float contentMin, out float hidden, out float viewMin))
                return 0f;
            return hidden <= 0f ? (viewMin > contentMin ? 1f : 0f) : (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(int axis, float value)
        {
            if (!Measure(axis, out float contentMin, out float hidden, out float viewMin) || hidden <= 0f)
                return;
            Vector3 p = content.localPosition;
            p[axis] += viewMin - value * hidden - contentMin;
            content.localPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [field: SerializeField] public virtual bool ignoreLayout { get; set; }
        [field: SerializeField] public virtual float minWidth { get; set; } = -1f;
        [field: SerializeField] public virtual float minHeight { get; set; } = -1f;
        [field: SerializeField] public virtual float preferredWidth { get; set; } = -1f;
        [field: SerializeField] public virtual float preferredHeight { get; set; } = -1f;
        [field: SerializeField] public virtual float flexibleWidth { get; set; } = -1f;
        [field: SerializeField] public virtual float flexibleHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
        [field: SerializeField] public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public float spacing { get; set; }
        [field: SerializeField] public bool childForceExpandWidth { get; set; } = true;
        [field: SerializeField] public bool childForceExpandHeight { get; set; } = true;
        [field: SerializeField] public bool childControlWidth { get; set; } = true;
        [field: SerializeField] public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
