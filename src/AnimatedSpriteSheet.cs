/*
 * Cycles the attached Image through a sprite array. Start schedules Tick every 1/fps seconds, and
 * Tick wraps back to the first sprite after the last.
 */
using UnityEngine;
#pragma warning disable 0618
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class AnimatedSpriteSheet : MonoBehaviour {

	public Sprite[] sprites;
	public float fps = 30F;
	public bool nativeSize = false;
	int sprite = 0;
	UnityEngine.UI.Image image;
	// Use this for initialization
	void Start () {
		// With an empty array nothing is scheduled.
		if (sprites.Length == 0) return;
		image = GetComponent<UnityEngine.UI.Image>();
		InvokeRepeating("Tick", 0.01f, 1/fps);
	}

	void Tick () {
		image.overrideSprite = sprites[sprite];
		sprite++;
		if (nativeSize) image.SetNativeSize();
		if (sprite >= sprites.Length){
			sprite = 0;
		}
	}
}
