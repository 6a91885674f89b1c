using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cached yield instructions, so waiting loops do not allocate a new one every time.
/// </summary>
public static class Yielders {

	private static Dictionary<float, WaitForSeconds> seconds = new Dictionary<float, WaitForSeconds>();

	public static WaitForSeconds Seconds(float time) {
		WaitForSeconds wait;
		if (!seconds.TryGetValue(time, out wait)) {
			wait = new WaitForSeconds(time);
			seconds.Add(time, wait);
		}
		return wait;
	}
}
