/*
 * Serialisable plain record for one ship: how it is bought or unlocked, its handling stats, how it
 * is placed in the menu, and whether it is enabled.
 */
using System;

[Serializable]
public class ShipData
{
	public int id { get; set; }

	public string productId { get; set; }

	public int currencyUnlock { get; set; }

	public int category { get; set; }

	public string adZone { get; set; }

	public int speed { get; set; }

	public int stability { get; set; }

	public int spin { get; set; }

	public bool showUnlockedLights { get; set; }

	public float menuYOffset { get; set; }

	public float menuScaleOffset { get; set; }

	public bool enabled { get; set; }
}
