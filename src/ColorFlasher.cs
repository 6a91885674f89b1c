/*
 * Steps the attached Image or Text through its own color list every switchSpeed seconds. The timer
 * starts on enable and stops on disable, and it follows a parent Menu's enabled and disabled
 * events when one exists.
 */
using UnityEngine;
#pragma warning disable 0618
public class ColorFlasher : MonoBehaviour {

	public Color[] colors;
	UnityEngine.UI.Image img;
	UnityEngine.UI.Text txt;
	public float switchSpeed = 0.1F;
	int cIndex = 0;
	void OnEnable(){
		// An empty list returns before subscribing or starting the timer.
		if(colors.Length == 0) return;
		img = GetComponent<UnityEngine.UI.Image>();
		txt = GetComponent<UnityEngine.UI.Text>();
		Menu menu = GetComponentInParent<Menu>();
		if(menu){
			menu.OnMenuEnabled += OnMenuEnabled;
			menu.OnMenuDisabled += OnMenuDisabled;
		}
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

	void OnMenuEnabled(Menu m){
		OnMenuDisabled(m);
		InvokeRepeating("UpdateColor", 0.1F, switchSpeed);
	}

	void OnMenuDisabled(Menu m){
		CancelInvoke();
	}

	void UpdateColor() {
		// The index advances before use, so the first tick shows colors[1] with two or more
		// colors, and colors[0] with one.
		cIndex++;
		if(cIndex>=colors.Length){
			cIndex = 0;
		}
		if(img) img.color = colors[cIndex];
		if(txt) txt.color = colors[cIndex];
	}
}
