// Stand-in for UnityEngine.UI and UnityEngine.Events / EventSystems: the UI components hold what the
// game sets (texts, sprites, colours, toggles); Graphic.CrossFadeAlpha fades over the engine's clock;
// toggles in a ToggleGroup behave as radio buttons. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
        /// <summary>Fades the CanvasRenderer's alpha to the target over the engine's clock.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            float from = r.GetAlpha(), t = 0;
            if (duration <= 0) { r.SetAlpha(alpha); return; }
            // ignoreTimeScale is ignored, and a fade does not cancel an earlier one, unlike Unity.
            EngineHost.AddTicker(() =>
            {
                t += Time.deltaTime;
                r.SetAlpha(from + (alpha - from) * Mathf.Clamp01(t / duration));
                return t >= duration;
            });
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        float fill = 1f;
        /// <summary>Kept to 0..1, as Unity does.</summary>
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour { public bool interactable = true; }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool on;
        [SerializeField] private ToggleGroup toggleGroup;
        public ToggleGroup group
        {
            get { return toggleGroup; }
            set { toggleGroup = value; if (value != null && on) value.NotifyOn(this); }
        }
        /// <summary>Setting it fires onValueChanged when the value changes; in a group, turning one on turns the others off.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // Turning the only on toggle off is allowed here; Unity keeps it on unless the
                // group allows switching off.
                if (value && toggleGroup != null) toggleGroup.NotifyOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        IEnumerable<Toggle> Members()
        {
            return EngineHost.LiveObjects().SelectMany(g => g.GetComponents<Toggle>()).Where(t => t.group == this);
        }
        internal void NotifyOn(Toggle toggle)
        {
            foreach (Toggle t in Members().ToList()) if (t != toggle && t.isOn) t.isOn = false;
        }
        public IEnumerable<Toggle> ActiveToggles() { return Members().Where(t => t.isOn && t.gameObject.activeInHierarchy).ToList(); }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public string text = "";
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>
        /// These do nothing here; Unity computes the children's layout.
        /// </summary>
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
