/*
 * Boot splash screen. It picks a random texture from randomImages plus any unlocked images whose
 * product the player has bought, then shows the main menu after displayDuration seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class Menu_Boot : Menu {

	public RawImage image;
	public Texture2D[] randomImages;
	public AlternateImage[] unlockedImages;
	public float displayDuration = 2f;

	public override void Show() {
		base.Show();

		List<Texture2D> loadImages = new List<Texture2D>(randomImages);

		for (int max = unlockedImages.Length, i = 0; i < max; i++) {
			if (Game.HasPurchasedItem(unlockedImages[i].ownedProduct)) {
				loadImages.Add(unlockedImages[i].texture);
			}
		}

		// If both lists are empty, the image keeps whatever texture it already had.
		if (loadImages.Count > 0) {
			image.texture = loadImages[UnityEngine.Random.Range(0, loadImages.Count)];
		}

		ThreadedDelegate.ExecuteDelayed(displayDuration, () => {
			MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
		});
	}

	[Serializable]
	public struct AlternateImage {
		public Texture2D texture;
		public string ownedProduct;
	}
}
