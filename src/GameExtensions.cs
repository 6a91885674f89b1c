/*
 * Static extension helpers: wireframe drawing of Bounds for debugging, layer assignment across a
 * hierarchy, rich-text color wrapping, cloning a template beside it or under a given parent, and
 * component or name lookups in a transform hierarchy. The Search overloads all lead into the
 * Transform versions, and the public AddChild overloads share one private clone step. No helper
 * keeps state between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameExtensions {
#region Debug Methods
    /// <summary>
    /// Draws in world space with Debug.DrawLine for duration seconds (4 by default). Each corner is
    /// center plus extents with some signs flipped, e.g. center (0,0,0) and extents (1,2,3) give
    /// (1,2,3) and (-1,2,3) for the first two. The first eight lines join corners that differ in x
    /// or z, and the last four join the pairs mirrored in y, for twelve edges.
    /// </summary>
    public static void Draw(this Bounds bounds, Color color, float duration = 4) {
        Vector3 v3FrontTopLeft = bounds.center + bounds.extents;
        Vector3 v3FrontTopRight = bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, 1));
        Vector3 v3FrontBottomLeft = bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, 1, -1));
        Vector3 v3FrontBottomRight = bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, -1));
        Vector3 v3BackTopLeft = bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, 1));
        Vector3 v3BackTopRight = bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, 1));
        Vector3 v3BackBottomLeft = bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, -1));
        Vector3 v3BackBottomRight = bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, -1));

        Debug.DrawLine(v3FrontTopLeft, v3FrontTopRight, color, duration);
        Debug.DrawLine(v3BackTopLeft, v3BackTopRight, color, duration);
        Debug.DrawLine(v3FrontTopLeft, v3FrontBottomLeft, color, duration);
        Debug.DrawLine(v3BackTopLeft, v3BackBottomLeft, color, duration);
        Debug.DrawLine(v3FrontTopRight, v3FrontBottomRight, color, duration);
        Debug.DrawLine(v3BackTopRight, v3BackBottomRight, color, duration);
        Debug.DrawLine(v3FrontBottomLeft, v3FrontBottomRight, color, duration);
        Debug.DrawLine(v3BackBottomLeft, v3BackBottomRight, color, duration);

        Debug.DrawLine(v3FrontTopLeft, v3BackTopLeft, color, duration);
        Debug.DrawLine(v3FrontTopRight, v3BackTopRight, color, duration);
        Debug.DrawLine(v3FrontBottomLeft, v3BackBottomLeft, color, duration);
        Debug.DrawLine(v3FrontBottomRight, v3BackBottomRight, color, duration);
    }

    /// <summary>
    /// Draws the same twelve edges as Draw, but the bounds are read as local to tForm and each
    /// corner goes through TransformPoint, so the box follows the transform's position, rotation
    /// and scale. Gizmos draw only from OnDrawGizmos or OnDrawGizmosSelected, and Gizmos.color
    /// stays set to color afterward.
    /// </summary>
    public static void DrawGizmo(this Bounds bounds, Color color, Transform tForm) {
        Vector3 v3FrontTopLeft = tForm.TransformPoint(bounds.center + bounds.extents);
        Vector3 v3FrontTopRight = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, 1)));
        Vector3 v3FrontBottomLeft = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, 1, -1)));
        Vector3 v3FrontBottomRight = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, -1)));
        Vector3 v3BackTopLeft = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, 1)));
        Vector3 v3BackTopRight = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, 1)));
        Vector3 v3BackBottomLeft = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, -1)));
        Vector3 v3BackBottomRight = tForm.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, -1)));

        Gizmos.color = color;
        Gizmos.DrawLine(v3FrontTopLeft, v3FrontTopRight);
        Gizmos.DrawLine(v3BackTopLeft, v3BackTopRight);
        Gizmos.DrawLine(v3FrontTopLeft, v3FrontBottomLeft);
        Gizmos.DrawLine(v3BackTopLeft, v3BackBottomLeft);
        Gizmos.DrawLine(v3FrontTopRight, v3FrontBottomRight);
        Gizmos.DrawLine(v3BackTopRight, v3BackBottomRight);
        Gizmos.DrawLine(v3FrontBottomLeft, v3FrontBottomRight);
        Gizmos.DrawLine(v3BackBottomLeft, v3BackBottomRight);

        Gizmos.DrawLine(v3FrontTopLeft, v3BackTopLeft);
        Gizmos.DrawLine(v3FrontTopRight, v3BackTopRight);
        Gizmos.DrawLine(v3FrontBottomLeft, v3BackBottomLeft);
        Gizmos.DrawLine(v3FrontBottomRight, v3BackBottomRight);
    }
#endregion

#region GameObjects

    /// <summary>
    /// Walks breadth-first with a queue instead of recursion, so deep hierarchies don't grow the
    /// call stack. The root and every descendant, active or not, get the layer.
    /// </summary>
    public static void SetLayersRecursively(this GameObject gameObject, int layer) {
        Queue<GameObject> objectsToLayer = new Queue<GameObject>();
        objectsToLayer.Enqueue(gameObject);

        while(objectsToLayer.Count > 0) {
            gameObject = objectsToLayer.Dequeue();

            for(int i = 0; i < gameObject.transform.childCount; i++) {
                objectsToLayer.Enqueue(gameObject.transform.GetChild(i).gameObject);
            }

            gameObject.layer = layer;
        }
    }
    #endregion
    #region Color Helpers
    /// <summary>
    /// Turns the color into a hex value such as "#FF0000FF" for opaque red, then hands off to the
    /// string overload, which wraps the text in a rich-text color tag.
    /// </summary>
    public static string UIColorString(this string myString, Color color) {
        return UIColorString(myString, "#" + ColorUtility.ToHtmlStringRGBA(color));
    }

    public static string UIColorString(this string myString, string color) {
        return "<color=" + color + ">" + myString + "</color>";
    }
    #endregion
    #region Instantiate Helpers
    /// <summary>
    /// Clones the template in place with the same parent and the same local position, rotation and
    /// scale, then activates the clone. This lets an inactive template stay hidden while its copies
    /// appear.
    /// </summary>
    private static GameObject AddChild(GameObject prefab) {
        GameObject go = (GameObject)Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
        go.transform.SetParent(prefab.transform.parent);
        go.transform.localPosition = prefab.transform.localPosition;
        go.transform.localRotation = prefab.transform.localRotation;
        go.transform.localScale = prefab.transform.localScale;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// With no parent, the clone stays beside the template. With a parent, SetParent keeps the
    /// world position, so the clone stays where the template sits and only its local values change.
    /// </summary>
    public static GameObject AddChild(this GameObject g, GameObject prefab, GameObject parent = null) {
        if(!parent) {
            return AddChild(prefab);
        }

        GameObject go = AddChild(prefab);
        go.transform.SetParent(parent.transform);

        return go;
    }

    public static GameObject AddChild(this MonoBehaviour m, GameObject prefab, GameObject parent = null) {
        if(!parent) { return AddChild(prefab); }

        GameObject go = AddChild(prefab);
        go.transform.SetParent(parent.transform);

        return go;
    }
    #endregion
    #region Transform Helpers
    /// <summary>
    /// A null GameObject returns null before its transform is touched.
    /// </summary>
    public static T SearchParents<T>(this GameObject target) where T:Component {
        if(target == null) { return null; }
        return target.transform.SearchParents<T>();
    }

    /// <summary>
    /// Checks target itself, then each ancestor up to the root, and returns the nearest T found, or
    /// null if none of them has one.
    /// </summary>
    public static T SearchParents<T>(this Transform target) where T:Component {
        Transform tForm = target;
        T component = null;

        while(tForm != null) {
            component = (T)tForm.GetComponent(typeof(T));

            if(component != null) {
                break;
            }
            tForm = tForm.parent;
        }
        return component;
    }

    public static T Search<T>(this UnityEngine.UI.Graphic target, string name) where T:Component {
        return target.transform.Search<T>(name);
    }

    public static T Search<T>(this GameObject target, string name) where T:Component {
        return target.transform.Search<T>(name);
    }

    /// <summary>
    /// Returns T from the first object called name: target itself, or else the first child subtree
    /// with a match. The lookup stops at that match, so if it lacks T the result is null even when
    /// a later match has one.
    /// </summary>
    public static T Search<T>(this Transform target, string name) where T:Component {
        if(target.name == name) {
            return (T)target.GetComponent(typeof(T));
        }

        for(int i = 0; i < target.childCount; i++) {
            Transform tf = target.GetChild(i).Search(name);
            if(tf != null) {
                return (T)tf.GetComponent(typeof(T));
            }
        }
        return null;
    }

    /// <summary>
    /// Searches breadth-first, so the shallowest match wins and siblings are checked in child
    /// order. A null or empty name returns target itself, and no match returns null.
    /// </summary>
    public static Transform Search(this Transform target, string name) {
        if(string.IsNullOrEmpty(name)) { return target; }
        if(target.name == name) { return target; }

        Queue<Transform> children = new Queue<Transform>();
        children.Enqueue(target);

        Transform returnTF = null;
        while(children.Count > 0) {
            Transform tf = children.Dequeue();
            if(tf.name == name) {
                returnTF = tf;
                break;
            }
            for(int i = 0; i < tf.childCount; i++) {
                children.Enqueue(tf.GetChild(i));
            }
        }
        children.Clear();
        return returnTF;
    }
    #endregion
}
