/*
 * Switches a ship part's two booster objects on or off, and sets the simulation space of every
 * particle system on this object and its children, including inactive ones.
 */
using UnityEngine;

/// <summary>
/// A part of a ship's skin that carries its boosters.
/// </summary>
public class ShipPart : MonoBehaviour {

	public enum ShipPartLocation {
		Left,
		Right
	}

	public GameObject leftBooster;
	public GameObject rightBooster;

	public void SetParticlesSimulation(ParticleSystemSimulationSpace space) {
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < systems.Length; i++) {
			ParticleSystem.MainModule main = systems[i].main;
			main.simulationSpace = space;
		}
	}

	public void SetBoosterEnabled(bool enabled, ShipPartLocation location) {
		GameObject booster = location == ShipPartLocation.Left ? leftBooster : rightBooster;
		// A missing or destroyed booster is skipped, and SetActive runs only when the state
		// actually changes.
		if (booster && booster.activeSelf != enabled) {
			booster.SetActive(enabled);
		}
	}
}
