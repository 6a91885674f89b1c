/*
 * Passes UI pointer clicks on this object to an inspector-assigned UnityEvent, logging the click's
 * screen position first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ClickableCollider : MonoBehaviour, IPointerClickHandler {

	public UnityEvent OnPointerClicked;
	
	public void OnPointerClick (PointerEventData eventData) {
		Debug.Log(eventData.position);
		OnPointerClicked.Invoke();
	}
}
