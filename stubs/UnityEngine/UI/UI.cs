// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): Graphic/Image/RawImage/Text, Button/Toggle/InputField,
// ScrollRect, GridLayoutGroup and UnityEvent. Nothing is drawn; the components keep what the code sets. They take no
// pointer events: a button's click is onClick.Invoke(), as the host's `call` does it.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public abstract class UnityEventBase {
	internal object owner;
	// Instantiate copies components member by member; runtime listeners are not copied (as in Unity): a copy gets a new event
	internal static T Of<T>(ref T e, object component) where T : UnityEventBase, new() =>
		e != null && ReferenceEquals(e.owner, component) ? e : e = new T { owner = component };
}
public class UnityEvent : UnityEventBase {
	UnityAction calls;
	public void AddListener(UnityAction call) => calls += call;
	public void RemoveAllListeners() => calls = null;
	public void Invoke() => calls?.Invoke();
}
public class UnityEvent<T0> : UnityEventBase {
	UnityAction<T0> calls;
	public void AddListener(UnityAction<T0> call) => calls += call;
	public void Invoke(T0 arg0) => calls?.Invoke(arg0);
}
}

namespace UnityEngine.UI {
using UnityEngine.Events;

public abstract class Graphic : UIBehaviour {
	public virtual Color color { get; set; } = Color.white;
	public RectTransform rectTransform => (RectTransform)transform;
	public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { } // nothing is drawn
}
public abstract class MaskableGraphic : Graphic { }

public class Image : MaskableGraphic {
	float fill = 1;
	public Sprite sprite { get; set; }
	public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
}

public class RawImage : MaskableGraphic {
	public Texture texture { get; set; }
}

public class Text : MaskableGraphic {
	const int fontSize = 14;
	string value = "";
	public string text { get => value; set => this.value = value ?? ""; } // null keeps "", as Unity's Text
	// lines wrapped to the rect's width at about half the font size per character
	public float preferredHeight => text.Split('\n')
		.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / Math.Max(rectTransform.sizeDelta.x, 1)))) * fontSize * 1.15f;
}

public class Selectable : UIBehaviour {
	public bool interactable { get; set; } = true;
}

public class Button : Selectable {
	public class ButtonClickedEvent : UnityEvent { }
	ButtonClickedEvent click;
	public ButtonClickedEvent onClick => UnityEventBase.Of(ref click, this);
}

public class Toggle : Selectable {
	public class ToggleEvent : UnityEvent<bool> { }
	ToggleEvent changed;
	bool on;
	public ToggleEvent onValueChanged => UnityEventBase.Of(ref changed, this);
	public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
}

public class InputField : Selectable {
	public class OnChangeEvent : UnityEvent<string> { }
	OnChangeEvent changed;
	string value = "";
	public OnChangeEvent onValueChanged => UnityEventBase.Of(ref changed, this);
	public string text { get => value; set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); } }
	public void ActivateInputField() { }
}

public class ScrollRect : UIBehaviour {
	float pos;
	public RectTransform content { get; set; }
	public float elasticity { get; set; } = 0.1f;
	// with a content set: 0 = content's left edge at the view's left, 1 = its right edge at the view's right
	public float horizontalNormalizedPosition {
		get { float r = Range; return content == null ? pos : r <= 0 ? 0 : -content.anchoredPosition.x / r; }
		set { pos = value; if (content != null) content.anchoredPosition = new Vector2(-value * Math.Max(Range, 0), content.anchoredPosition.y); }
	}
	float Range => content == null ? 0 : content.rect.width - ((RectTransform)transform).rect.width;
}

public class GridLayoutGroup : UIBehaviour {
	public Vector2 cellSize { get; set; } = new Vector2(100, 100);
	public Vector2 spacing { get; set; }
}
}
