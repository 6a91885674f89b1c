/*
 * Base class for UI screens. Show makes a CanvasGroup opaque, raycast-blocking and interactable,
 * moves the whole hierarchy onto the active UI layer, restarts child DOTween visual managers,
 * raises OnMenuEnabled and broadcasts a ShowMenu game message carrying the menu. Hide reverses the
 * group and layer settings, raises OnMenuDisabled and broadcasts HideMenu. Both call Awake
 * themselves if no group is cached yet, so a menu can be shown before its own Awake has run.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class Menu : MonoBehaviour {

	/// <summary>
	/// Start as empty delegates so Show and Hide can invoke them without a null check.
	/// </summary>
	public Action<Menu> OnMenuEnabled = delegate(Menu obj) {};
	public Action<Menu> OnMenuDisabled = delegate(Menu obj) {};

	private DOTweenVisualManager[] visualManagers;
	private CanvasGroup group;

	private static EventSystem mEventSystem = null;
	public static EventSystem eventSystem {
		get {
			// Unity's null check is also true for a destroyed EventSystem, which triggers a fresh
			// search.
			if (mEventSystem == null) {
				mEventSystem = FindObjectOfType<EventSystem>();
			}

			return mEventSystem;
		}
	}

	public static int inActiveLayer { get; private set; }
	public static int activeLayer { get; private set; }

	protected bool isMenuEnabled {
		get; private set;
	}

	protected virtual void Awake() {
		// Each menu's Awake reassigns these shared layer indices; NameToLayer returns -1 if a
		// layer name is missing.
		inActiveLayer = LayerMask.NameToLayer("UI_Disabled");
		activeLayer = LayerMask.NameToLayer("UI");

		group = GetComponent<CanvasGroup>();

		if (!group) {
			group = gameObject.AddComponent<CanvasGroup>();
		}

		visualManagers = GetComponentsInChildren<DOTweenVisualManager>();
	}
	
	public virtual void Show() {
		if (!group) {
			Awake();
		}

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		group.alpha = 1;
		group.blocksRaycasts = true;
		group.interactable = true;
		isMenuEnabled = true;
		OnMenuEnabled(this);

		gameObject.SetLayersRecursively(activeLayer);

		// Turning each visual manager off and on again makes it rerun its enable handling on every
		// Show.
		for (int max = visualManagers.Length, i = 0; i < max; i++) {
			 if (visualManagers[i]) {
				visualManagers[i].enabled = false;
				visualManagers[i].enabled = true;
			}
		}

		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShowMenu) { message = this });
	}

	public virtual void Hide() {
		if (!group) {
			Awake();
		}

		group.alpha = 0;
		group.blocksRaycasts = false;
		group.interactable = false;
		isMenuEnabled = false;
		OnMenuDisabled(this);
		gameObject.SetLayersRecursively(inActiveLayer);

		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.HideMenu) { message = this });
	}
}
