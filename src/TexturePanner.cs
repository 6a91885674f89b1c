/*
 * Scrolls the main texture by panSpeed per second. material gives this renderer its own copy, so
 * other renderers are unchanged.
 */
using UnityEngine;

public class TexturePanner : MonoBehaviour {
    public Vector2 panSpeed;

    private Vector2 offset;
    private Material mat;

    void Update() {
        if(mat == null) {
            mat = GetComponent<MeshRenderer>().material;
        }
        offset += panSpeed * Time.deltaTime;
        mat.mainTextureOffset = offset;
    }
}
