/*
 * Keeps the attached Image, Text or TextMesh tinted with MenuManager's shared flash color by
 * polling it on a repeating timer. The timer starts on enable and stops on disable. When a parent
 * Menu exists, the timer also stops and restarts with that menu's disabled and enabled events.
 */
using UnityEngine;
#pragma warning disable 0618
public class ColorFlash : MonoBehaviour {

	UnityEngine.UI.Image img;
	UnityEngine.UI.Text txt;
	TextMesh txtMesh;
	#region unity_methods
	void OnEnable(){
		Menu menu = GetComponentInParent<Menu>();
		if(menu){
			menu.OnMenuEnabled += OnMenuEnabled;
			menu.OnMenuDisabled += OnMenuDisabled;
		}
		img = GetComponent<UnityEngine.UI.Image>();
		txt = GetComponent<UnityEngine.UI.Text>();
		txtMesh = GetComponent<TextMesh>();
		OnMenuEnabled(null);
	}

	void OnDisable(){
		Menu menu = GetComponentInParent<Menu>();
		if(menu){
			menu.OnMenuEnabled -= OnMenuEnabled;
			menu.OnMenuDisabled -= OnMenuDisabled;
		}
		OnMenuDisabled(null);
	}
	#endregion

	void OnMenuEnabled(Menu m){
		// Cancels any running timer first so restarts never stack repeats.
		OnMenuDisabled(m);
		// Runs the first update after 0.1 s, then every colorChangeSpeed seconds.
		InvokeRepeating("UpdateColor", 0.1F, MenuManager.Instance.colorChangeSpeed);
	}

	void OnMenuDisabled(Menu m){
		CancelInvoke();
	}

	void UpdateColor(){
		if(img) img.color = MenuManager.currentFlashColor;
		if(txt) txt.color = MenuManager.currentFlashColor;
		if(txtMesh) txtMesh.color = MenuManager.currentFlashColor;
	}
}
