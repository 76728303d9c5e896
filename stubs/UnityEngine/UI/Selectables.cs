// Stand-in for Unity's uGUI controls (Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect, InputField): real values and events, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Holds a per-component object (events, lists) in a readonly field, so that Instantiate gives the clone its own, as Unity does for runtime listeners.
    internal sealed class Own<T> where T : class, new()
    {
        private T m_Value;
        public T Value { get => m_Value ?? (m_Value = new T()); set => m_Value = value; }
    }

    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;
        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
        public bool Equals(Navigation other) => mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown
                                                && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        private static readonly List<Selectable> s_List = new List<Selectable>();
        public static List<Selectable> allSelectables => s_List;

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        private bool isPointerInside, isPointerDown, hasSelection;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection || isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            s_List.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) hasSelection = true;
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            isPointerInside = isPointerDown = hasSelection = false;
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        protected bool IsHighlighted(BaseEventData eventData) => IsActive() && (isPointerInside || hasSelection) && !isPointerDown;
        protected bool IsPressed() => IsActive() && isPointerDown && isPointerInside;

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 pos = transform.position;
            float best = float.NegativeInfinity;
            Selectable bestPick = null;
            foreach (var sel in s_List)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; bestPick = sel; }
            }
            return bestPick;
        }

        private Selectable Find(Navigation.Mode axis, Selectable explicitPick, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitPick;
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }
        public virtual Selectable FindSelectableOnLeft() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnUp, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnDown, Vector3.down);

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        private readonly Own<ButtonClickedEvent> m_OnClick = new Own<ButtonClickedEvent>();
        public ButtonClickedEvent onClick { get => m_OnClick.Value; set => m_OnClick.Value = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        private readonly Own<ToggleEvent> m_OnValueChanged = new Own<ToggleEvent>();
        public ToggleEvent onValueChanged { get => m_OnValueChanged.Value; set => m_OnValueChanged.Value = value; }
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect, m_HandleRect;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private float m_MinValue, m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        private readonly Own<SliderEvent> m_OnValueChanged = new Own<SliderEvent>();

        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get => wholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }
        public SliderEvent onValueChanged { get => m_OnValueChanged.Value; set => m_OnValueChanged.Value = value; }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(newValue);
        }

        private int axis => (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? 0 : 1;
        private bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        private void UpdateVisuals()
        {
            float n = normalizedValue;
            if (m_FillRect != null)
            {
                var img = m_FillRect.GetComponent<Image>();
                if (img != null && img.type == Image.Type.Filled) img.fillAmount = n;
                else
                {
                    Vector2 min = Vector2.zero, max = Vector2.one;
                    if (reverse) min[axis] = 1f - n; else max[axis] = n;
                    m_FillRect.anchorMin = min; m_FillRect.anchorMax = max;
                }
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[axis] = max[axis] = reverse ? 1f - n : n;
                m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
            }
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float step = wholeNumbers ? 1f : (maxValue - minValue) * 0.1f;
            bool horizontal = axis == 0;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when horizontal && FindSelectableOnLeft() == null: Set(reverse ? value + step : value - step); break;
                case MoveDirection.Right when horizontal && FindSelectableOnRight() == null: Set(reverse ? value - step : value + step); break;
                case MoveDirection.Up when !horizontal && FindSelectableOnUp() == null: Set(reverse ? value - step : value + step); break;
                case MoveDirection.Down when !horizontal && FindSelectableOnDown() == null: Set(reverse ? value + step : value - step); break;
                default: base.OnMove(eventData); break;
            }
        }
    }

    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private float m_Value, m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        private readonly Own<ScrollEvent> m_OnValueChanged = new Own<ScrollEvent>();

        public RectTransform handleRect { get => m_HandleRect; set => m_HandleRect = value; }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; Set(m_Value); } }
        public ScrollEvent onValueChanged { get => m_OnValueChanged.Value; set => m_OnValueChanged.Value = value; }
        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value);
        }

        private void Set(float input, bool sendCallback = true)
        {
            float old = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (old == value) return;
            if (sendCallback) onValueChanged.Invoke(value);
        }
        internal void SetValueSilently(float v) => Set(v, false);

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, IInitializePotentialDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content, m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        private readonly Own<ScrollRectEvent> m_OnValueChanged = new Own<ScrollRectEvent>();
        private Vector2 m_Normalized = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged.Value; set => m_OnValueChanged.Value = value; }
        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set { if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition); m_HorizontalScrollbar = value; if (value != null) value.onValueChanged.AddListener(SetHorizontalNormalizedPosition); }
        }
        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition); m_VerticalScrollbar = value; if (value != null) value.onValueChanged.AddListener(SetVerticalNormalizedPosition); }
        }

        private RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;
        private float Hidden(int axis)
        {
            if (m_Content == null || viewRect == null) return 0f;
            return axis == 0 ? m_Content.rect.width - viewRect.rect.width : m_Content.rect.height - viewRect.rect.height;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalizedPosition(value, 1); }

        private float GetNormalized(int axis)
        {
            float hidden = Hidden(axis);
            if (hidden <= 0f) return m_Normalized[axis];
            float p = m_Content.anchoredPosition[axis];
            return axis == 0 ? -p / hidden : 1f - p / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            float old = GetNormalized(axis);
            m_Normalized[axis] = value;
            float hidden = Hidden(axis);
            if (hidden > 0f)
            {
                Vector2 p = m_Content.anchoredPosition;
                p[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
                m_Content.anchoredPosition = p;
            }
            Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) bar.SetValueSilently(value);
            if (old != value) onValueChanged.Invoke(normalizedPosition);
        }
        private void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        private void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        protected override void OnEnable()
        {
            horizontalScrollbar = m_HorizontalScrollbar;
            verticalScrollbar = m_VerticalScrollbar;
        }
        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (velocity == Vector2.zero || m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            for (int axis = 0; axis < 2; axis++)
            {
                if ((axis == 0 && !horizontal) || (axis == 1 && !vertical) || velocity[axis] == 0f) continue;
                Vector2 p = m_Content.anchoredPosition;
                p[axis] += velocity[axis] * dt;
                float hidden = Mathf.Max(0f, Hidden(axis));
                if (movementType != MovementType.Unrestricted)
                    p[axis] = axis == 0 ? Mathf.Clamp(p[axis], -hidden, 0f) : Mathf.Clamp(p[axis], 0f, hidden);
                m_Content.anchoredPosition = p;
                if (hidden > 0f)
                {
                    Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
                    if (bar != null) bar.SetValueSilently(GetNormalized(axis));
                }
            }
            if (inertia)
            {
                Vector2 v = velocity;
                v *= Mathf.Pow(decelerationRate, dt);
                if (v.magnitude < 1f) v = Vector2.zero;
                velocity = v;
            }
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void StopMovement() => velocity = Vector2.zero;
        public virtual void OnScroll(PointerEventData data) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        private readonly Own<SubmitEvent> m_OnEndEdit = new Own<SubmitEvent>();
        private readonly Own<OnChangeEvent> m_OnValueChanged = new Own<OnChangeEvent>();
        private bool m_AllowInput;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public int caretPosition { get; set; }
        public bool isFocused => m_AllowInput;
        public SubmitEvent onEndEdit { get => m_OnEndEdit.Value; set => m_OnEndEdit.Value = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged.Value; set => m_OnValueChanged.Value = value; }

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? string.Empty;
                if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\t", "");
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) { UpdateLabel(); return; }
                m_Text = v;
                caretPosition = v.Length;
                onValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        protected void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }

        public void ActivateInputField() { if (!readOnly) m_AllowInput = true; }
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            onEndEdit.Invoke(m_Text);
        }
        public void ForceLabelUpdate() => UpdateLabel();

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !isFocused) ActivateInputField(); }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
