/*
 * On the master client, picks a random point along the collider's width at intervals, alerts every
 * client with a HUD marker and a sound, then spawns a random asteroid there 1.5 seconds later. The
 * interval starts at 5 seconds and shrinks with each tick while the game runs. Disabling stops
 * both timers, drops pending positions and destroys every Obstacle.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D))]
public class ObstacleSpawner : Photon.PunBehaviour {

	public GameObject[] spawns;
	public AudioClip alertSound;

	Collider2D mCollider;

	float spawnRate = 5.0f;

	/// <summary>
	/// Alerted positions in order, each taken by its delayed spawn.
	/// </summary>
	Queue<Vector3> asteroidSpawnPos = new Queue<Vector3>();

	void Awake(){
	}

	void OnEnable(){
		spawnRate = 5.0f;

		mCollider = GetComponent<Collider2D> ();
	
		Invoke("SpawnTick", spawnRate);
	}

	void OnDisable(){
		CancelInvoke("SpawnTick");
		CancelInvoke("SpawnAsteroidObject");
		asteroidSpawnPos.Clear();

		Obstacle[] obs = FindObjectsOfType<Obstacle>();
		for(int i=0;i<obs.Length;++i){
			Destroy(obs[i].gameObject);
		}
	}

	void SpawnTick(){
		if (Game.State != Game.GameState.Running) {
			Invoke("SpawnTick", spawnRate);
			return;
		}

		if (PhotonNetwork.isMasterClient) {
			Vector3 spawnPos = new Vector3 (Random.Range(-mCollider.bounds.extents.x, mCollider.bounds.extents.x), 0.0f, 0.0f) + transform.position;
			asteroidSpawnPos.Enqueue(spawnPos);
			photonView.RPC("SpawnAsteroid", PhotonTargets.All, spawnPos);
			Invoke("SpawnAsteroidObject", 1.5f);
		}
		
		// Runs on every client for each running tick, so the interval goes 5.0, 4.75, 4.51 seconds
		// and so on.
		spawnRate *= 0.95f;
		
		Invoke("SpawnTick", spawnRate);
	}

	void SpawnAsteroidObject(){
		int spawnNum = Random.Range(0, 3);
		// The queue is first in, first out, so each delayed call takes the position its own tick
		// enqueued. Random.Range with ints excludes the upper bound, so one of asteroid_0 to
		// asteroid_2 is chosen.
		GameObject spawn = PhotonNetwork.InstantiateSceneObject(string.Format("Obstacles/asteroid_{0}", spawnNum), asteroidSpawnPos.Dequeue(), Quaternion.identity, 0, null);

		// Start velocity is set on the spawned scene object so it is synced with the asteroid.
		Rigidbody2D rigid = spawn.GetComponent<Rigidbody2D>();
		rigid.angularVelocity = Random.Range (50.0f, 360.0f) * (Random.value > 0.5f ? -1 : 1);
		rigid.rotation = Random.value * 360.0f;
	}

	[PunRPC]
	public void SpawnAsteroid(Vector3 position) {
		Menu_HUD.ShowAlert(position);

		MenuManager.Instance.PlaySound (alertSound, 0.25f);
	}
}
