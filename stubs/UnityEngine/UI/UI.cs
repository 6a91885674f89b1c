// Stand-in for the Unity engine's UI components: graphics, text, images, buttons, toggles, input fields, layout and scaler (headless: they hold their values).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer {
			get { var r = GetComponent<CanvasRenderer>(); return r ? r : gameObject.AddComponent<CanvasRenderer>(); }
		}
		// No rendering: the fades reach their end at once on the canvas renderer.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic {
		Sprite overrideSpr;
		public Sprite sprite;
		public Sprite overrideSprite { get => overrideSpr != null ? overrideSpr : sprite; set => overrideSpr = value; }
		public virtual void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic {
		public Texture texture;
	}

	public class Text : MaskableGraphic {
		string content = "";
		public Font font;
		public int fontSize = 14;
		public virtual string text { get => content; set => content = value ?? ""; }
	}

	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler {
		Graphic target;
		public bool interactable = true;
		// Found on the same object when not set, as the engine does when the component is set up.
		public Graphic targetGraphic { get => target != null ? target : (target = GetComponent<Graphic>()); set => target = value; }
		public Image image { get => targetGraphic as Image; set => target = value; }

		// False when switched off here or by a parent CanvasGroup.
		public virtual bool IsInteractable() {
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) {
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			}
			return true;
		}
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged = new ToggleEvent();
		// Raises onValueChanged only when the value changes.
		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class InputField : Selectable {
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string content = "";
		public int characterLimit;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public bool isFocused { get; private set; }
		// Cut to characterLimit; raises onValueChanged when the text changes. onEndEdit is the caller's to invoke.
		public string text {
			get => content;
			set {
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == content) return;
				content = v;
				onValueChanged.Invoke(v);
			}
		}
		public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
		public void DeactivateInputField() => isFocused = false;
		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
	}

	public class LayoutElement : UIBehaviour {
		public float preferredWidth = -1, preferredHeight = -1;
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup { }

	public class CanvasScaler : UIBehaviour {
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float scaleFactor = 1f;
	}
}
