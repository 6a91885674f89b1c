/*
 * Hides its own GameObject in the first frame that sees a left mouse press or a new touch.
 */
using UnityEngine;

public class DeactivateOnScreenTap : MonoBehaviour {

	void Update () {
		if(Input.GetMouseButtonDown(0)){
			gameObject.SetActive(false);
		}
		for(int i = 0; i < Input.touchCount; i++){
			if(Input.GetTouch(i).phase == TouchPhase.Began){
				gameObject.SetActive(false);
				break;
			}
		}
	}
}
