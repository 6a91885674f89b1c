/*
 * Pools clones of source objects so they are reused instead of being created and destroyed.
 * Instantiate returns a pooled clone of the same source if one exists; otherwise it creates a new
 * clone and records its source. Recycle deactivates a recorded clone and pushes it onto its
 * source's stack, and destroys any object not made here. The maps and containers are shared by all
 * callers until Clear resets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recycler {
    /// <summary>
    /// Maps each source's instance ID to its stack of recycled clones. cachedIds maps each clone's
    /// instance ID back to that source ID.
    /// </summary>
    private static Dictionary<int, Stack<GameObject>> cachedObjects = new Dictionary<int, Stack<GameObject>>();
    private static Dictionary<int, int> cachedIds = new Dictionary<int, int>();
    private static Transform recycledParent;
    private static Transform liveObjectsParent;

#region Instantiation-Related Methods

    public static GameObject Instantiate(GameObject source) {
        return Instantiate(source, source.transform.position, source.transform.rotation);
    }

    public static GameObject Instantiate(GameObject source, Vector3 position) {
        return Instantiate(source, position, source.transform.rotation);
    }

    public static GameObject Instantiate(GameObject source, Vector3 position, Quaternion rotation) {
        if(source == null) { return null; }

        if(!liveObjectsParent) {
            liveObjectsParent = new GameObject("RecyclerLiveObjects").transform;
        }
        int sourceId = source.GetInstanceID();

        if(!cachedObjects.ContainsKey(sourceId)) {
            cachedObjects.Add(sourceId, new Stack<GameObject>());
        }
        // Pops until a live object turns up. Clones destroyed elsewhere compare equal to null and
        // are dropped.
        while(cachedObjects[sourceId].Count > 0) {
            GameObject recycledObject = cachedObjects[sourceId].Pop();

            if(recycledObject != null) {
                recycledObject.transform.position = position;
                recycledObject.transform.rotation = rotation;

                // Only clones still under the recycled container are moved, so a clone recycled
                // with reparent false keeps its own parent.
                if(recycledObject.transform.parent == recycledParent) {
                    recycledObject.transform.SetParent(liveObjectsParent);
                }

                recycledObject.SetActive(true);
                recycledObject.SendMessage("OnReset", SendMessageOptions.DontRequireReceiver);

                return recycledObject;
            }
        }
        // A fresh clone has no parent, so it goes under the live container. It gets OnReset just
        // like a reused one.
        GameObject obj = Object.Instantiate(source, position, rotation) as GameObject;
        if(obj.transform.parent == null) {
            obj.transform.SetParent(liveObjectsParent);
        }
        obj.SendMessage("OnReset", SendMessageOptions.DontRequireReceiver);

        cachedIds.Add(obj.GetInstanceID(), sourceId);
        return obj;
    }
#endregion

#region Recycling/Destroying Objects
    public static void Recycle(Transform tForm, bool reparent = true) {
        if(!tForm) { return; }
        Recycle(tForm.gameObject, reparent);
    }

    public static void Destroy(GameObject obj, bool reparent = true) {
        Recycle(obj, reparent);
    }

    public static void Recycle(GameObject obj, bool reparent = true) {
        if(!obj) { return; }
        int objId = obj.GetInstanceID();

        // Unknown objects, and those whose mapping was cleared, are destroyed. A clone already on
        // its stack is left alone so it can't be handed out twice.
        if(cachedIds.ContainsKey(objId) && cachedObjects.ContainsKey(cachedIds[objId])) {
            if(cachedObjects[cachedIds[objId]].Contains(obj)) {
                return;
            }
            if(!recycledParent) {
                recycledParent = new GameObject("RecycledObjects").transform;
            }
            obj.SendMessage("OnRecycled", SendMessageOptions.DontRequireReceiver);
            obj.SetActive(false);
            if(reparent) {
                obj.transform.SetParent(recycledParent);
            }
            cachedObjects[cachedIds[objId]].Push(obj);
        } else {
            Object.Destroy(obj);
        }
    }
    #endregion
    /// <summary>
    /// Destroys both containers and everything under them at the end of the frame, and forgets all
    /// mappings, so later clones start new pools.
    /// </summary>
    public static void Clear() {
        if(recycledParent) {
            Object.Destroy(recycledParent.gameObject);
        }
        if(liveObjectsParent) {
            Object.Destroy(liveObjectsParent.gameObject);
        }
        cachedObjects.Clear();
        cachedIds.Clear();
    }
}
