// Stand-in for the Unity engine's UI (namespace UnityEngine.UI, plus Canvas, CanvasGroup, RectTransformUtility and TextAnchor in UnityEngine): components that hold the UI state the game sets and reads; nothing is laid out or drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility {
        // The rect's world corners are taken as screen pixels, as on a screen-space overlay canvas.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
            // cam is not used, where Unity projects the corners through a non-null camera.
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            bool anyPos = false, anyNeg = false;
            for (int i = 0; i < 4; i++) {
                Vector2 a = c[i], b = c[(i + 1) % 4];
                float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                if (cross > 0) anyPos = true;
                if (cross < 0) anyNeg = true;
            }
            return !(anyPos && anyNeg);
        }
    }
}

namespace UnityEngine.UI {

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour {
        public virtual Color color { get; set; } = Color.white;
        static Material defaultMaterial;
        Material assigned;
        // Without a material of its own a graphic uses the one shared default UI material.
        public virtual Material material {
            get {
                if (assigned != null) return assigned;
                if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return defaultMaterial;
            }
            set { assigned = value; }
        }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // The alpha a CrossFadeAlpha fades the drawn graphic to; the color itself is left as it is.
        public float crossFadeAlpha = 1f;
        /// <summary>
        /// duration and ignoreTimeScale are ignored: the alpha is set at once instead of being
        /// tweened over time as in Unity.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic {
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        float fill = 1f;
    }

    public class RawImage : MaskableGraphic {
        public Texture texture { get; set; }
    }

    [Serializable]
    public struct ColorBlock {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock {
            get {
                return new ColorBlock {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic { get; set; }

        // Interactable unless switched off here or by a CanvasGroup above it.
        public virtual bool IsInteractable() {
            if (!interactable) return false;
            // Unity's walk stops at a group with ignoreParentGroups set; this stub has no such
            // field, so every enabled group up to the root counts.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
        ButtonClickedEvent clicked = new ButtonClickedEvent();

        void Press() { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// Unity presses only for the left mouse button; this stub presses for any button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn {
            get { return on; }
            set {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
        /// <summary>
        /// As with Button, any pointer button toggles here, not only the left one as in Unity.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float current;
        public float value {
            get { return current; }
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float current;
        public float value {
            get { return current; }
            set {
                float v = Mathf.Clamp01(value);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public bool horizontal = true, vertical = true, inertia = true;
        public Vector2 velocity { get; set; }
        Vector2 normalized;

        /// <summary>
        /// Unity derives this from the content's place in the viewport and moves the content when
        /// it is set; here it is only a stored value that fires onValueChanged.
        /// </summary>
        public Vector2 normalizedPosition {
            get { return normalized; }
            set {
                if (normalized == value) return;
                normalized = value;
                onValueChanged.Invoke(value);
            }
        }
        public float horizontalNormalizedPosition {
            get { return normalized.x; }
            set { normalizedPosition = new Vector2(value, normalized.y); }
        }
        public float verticalNormalizedPosition {
            get { return normalized.y; }
            set { normalizedPosition = new Vector2(normalized.x, value); }
        }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour {
        public float minWidth { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
}
