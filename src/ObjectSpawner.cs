/*
 * Keeps spawning pooled copies of a hidden template near this object. OnEnable starts
 * numberOfObjects independent loops, and each loop places a copy with random per-axis jitter, then
 * waits a random time between spawnInterval.x and spawnInterval.y.
 */
using System.Collections;

using UnityEngine;

public class ObjectSpawner : MonoBehaviour {
    public GameObject prefab;
    public Vector3 randomOffset;
    public bool hasTrail;
    public int numberOfObjects = 1;
    public Vector2 spawnInterval = new Vector2(0, 1);

    private void OnEnable() {
        hasTrail = prefab.GetComponent<TrailRenderer>();
        prefab.SetActive(false);

        for(int i = 0; i < numberOfObjects; i++) {
            StartCoroutine("SpawnInterval");
        }
    }

    private IEnumerator SpawnInterval() {
        // Each loop ends when it wakes from a wait and finds the component disabled.
        while(enabled) {
            GameObject obj = Recycler.Instantiate(prefab,
                transform.position + Vector3.Scale(Random.insideUnitSphere, randomOffset));

            float delay = 0;

            // A copy with a trail keeps the trail switched off for the trail's own lifetime, then
            // switches it back on.
            if(hasTrail) {
                delay = obj.GetComponent<TrailRenderer>().time;
                obj.GetComponent<TrailRenderer>().enabled = false;
            }

            obj.SetActive(true);
            obj.transform.SetParent(prefab.transform.parent);

            if(delay > 0) {
                yield return new WaitForSeconds(delay);
            }

            if(hasTrail) {
                obj.GetComponent<TrailRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(Random.Range(spawnInterval.x, spawnInterval.y));
        }
    }
}
