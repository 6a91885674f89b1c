/*
 * Shows one reusable dialog, filled by MenuManager.ShowPopup. Both SetInfo overloads activate the
 * dialog, write the header and button labels in upper case, and hide any button whose label is
 * empty. They also store the confirm action and restart the child DOTweenVisualManager. One
 * overload shows a ship panel and the other a text message. OnPressConfirm runs the stored action
 * and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupDialog : MonoBehaviour
{
	public Text headerText;
	public Text messageText;
	public Text cancelButtonText;
	public Text okButtonText;
	public ShipItemInfo shipInfo;

	/// <summary>
	/// Replaced on every SetInfo call, including with null, so a confirm action never carries over
	/// to a later popup.
	/// </summary>
	System.Action currentAction;

	public void SetInfo(string header, ShipData ship, string cancel = null, string confirm = null, System.Action onConfirm = null)
	{
		shipInfo.gameObject.SetActive(true);
		messageText.gameObject.SetActive(false);

		shipInfo.SetInfo(ship);

		gameObject.SetActive(true);
		// header must not be null; ShowPopup substitutes a default for null or empty.
		headerText.text = header.ToUpperInvariant();

		if (string.IsNullOrEmpty(cancel))
		{
			cancelButtonText.gameObject.SetActive(false);
		}
		else
		{
			cancelButtonText.gameObject.SetActive(true);
			cancelButtonText.text = cancel.ToUpperInvariant();
		}

		if (string.IsNullOrEmpty(confirm))
		{
			okButtonText.gameObject.SetActive(false);
		}
		else
		{
			okButtonText.gameObject.SetActive(true);
			okButtonText.text = confirm.ToUpperInvariant();
		}

		currentAction = onConfirm;

		// Turning the manager off and on makes it react to being enabled again, even when the
		// dialog was already open.
		gameObject.GetComponentInChildren<DOTweenVisualManager>().enabled = false;
		gameObject.GetComponentInChildren<DOTweenVisualManager>().enabled = true;
	}

	public void SetInfo(string header, string message, string cancel = null, string confirm = null, System.Action onConfirm = null)
	{
		shipInfo.gameObject.SetActive(false);
		messageText.gameObject.SetActive(true);

		gameObject.SetActive(true);
		headerText.text = header.ToUpperInvariant();
		// message must not be null.
		messageText.text = message.ToUpperInvariant();

		if (string.IsNullOrEmpty(cancel))
		{
			cancelButtonText.gameObject.SetActive(false);
		}
		else
		{
			cancelButtonText.gameObject.SetActive(true);
			cancelButtonText.text = cancel.ToUpperInvariant();
		}

		if (string.IsNullOrEmpty(confirm))
		{
			okButtonText.gameObject.SetActive(false);
		}
		else
		{
			okButtonText.gameObject.SetActive(true);
			okButtonText.text = confirm.ToUpperInvariant();
		}

		currentAction = onConfirm;

		gameObject.GetComponentInChildren<DOTweenVisualManager>().enabled = false;
		gameObject.GetComponentInChildren<DOTweenVisualManager>().enabled = true;
	}

	public void OnPressClose()
	{
		gameObject.SetActive(false);
	}

	public void OnPressConfirm()
	{
		if (currentAction != null)
		{
			// The dialog closes after the action runs, so an action that reopened this dialog at
			// once would be hidden again. The purchase flows reopen it only on the next frame.
			currentAction();
		}

		OnPressClose();
	}
}
