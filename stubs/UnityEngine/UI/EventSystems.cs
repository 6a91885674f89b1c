// Stand-in for the Unity engine's UI event system: UIBehaviour, EventSystem, event data and handler interfaces (headless).
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour {
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem() { Host.Resetting += systems.Clear; }
		bool selecting;

		// The first enabled event system, as in the engine.
		public static EventSystem current {
			get => systems.Count > 0 ? systems[0] : null;
			set { systems.Remove(value); if (value) systems.Insert(0, value); }
		}
		public GameObject currentSelectedGameObject { get; private set; }

		protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		protected virtual void OnDisable() => systems.Remove(this);

		// Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.
		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject selected, BaseEventData data) {
			// A nested selection during OnSelect or OnDeselect is dropped silently here. Unity
			// logs an error for it.
			if (selecting || selected == currentSelectedGameObject) return;
			selecting = true;
			try {
				Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
				currentSelectedGameObject = selected;
				Send<ISelectHandler>(selected, h => h.OnSelect(data));
			} finally { selecting = false; }
		}
		static void Send<T>(GameObject go, System.Action<T> call) {
			if (go) foreach (T h in go.GetComponents<T>()) call(h);
		}
	}

	public class BaseEventData {
		/// <summary>
		/// The event system argument is dropped here, unlike Unity, whose event data keeps it for
		/// currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public Vector2 position, delta;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
