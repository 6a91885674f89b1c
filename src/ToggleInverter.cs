/*
 * Forwards a toggle's value change through onToggle with the value inverted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleInverter : MonoBehaviour
{
	public Toggle.ToggleEvent onToggle;

	public void OnToggle(bool value)
	{
		onToggle.Invoke(!value);
	}
}
