/*
 * On start, keeps the object only if the current platform is listed; otherwise it destroys or
 * deactivates the object, depending on destroyOnDisable.
 */
using UnityEngine;

public class PlatformSpecificObject : MonoBehaviour {
    public bool destroyOnDisable;
    public bool requiresTouchPressure;
    public RuntimePlatform[] enabledPlatforms;

	void Start () {
        bool destroy = true;
        for (int i = 0; i < enabledPlatforms.Length; i++)
        {
           if(enabledPlatforms[i] == Application.platform) { destroy = false; }
        }

        // This replaces the platform result, so touch-pressure support alone decides.
        if(requiresTouchPressure) {
            destroy = !Input.touchPressureSupported;
        }
        if (destroy)
        {
            if (destroyOnDisable)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
	}
}
