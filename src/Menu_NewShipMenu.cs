/*
 * Presents newly unlocked ships one at a time from the head of the static unlockedShips queue. The
 * head ship's skin is spawned under shipParent and filmed by shipCamera into a temporary render
 * texture shown on shipImage. ShowNextShip drops the head and either shows the next entry or, once
 * the queue is empty, opens the game-over, boot or main menu. Hide returns the texture and sets
 * the queue to null, so the queue must be refilled before the next Show.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class Menu_NewShipMenu : Menu
{
	public static List<int> unlockedShips = new List<int>();
	public Text shipNameText;
	public RawImage shipImage;
	public Transform shipParent;
	public Camera shipCamera;
	public float renderTextureScale = 0.5f;
	private bool showBootScreen = false;
	private GameObject currentShip;

	protected override void Awake()
	{
		base.Awake();
		// The camera is detached from the UI hierarchy with unit scale, so canvas scaling does not
		// act on its transform.
		shipCamera.transform.SetParent(null);
		shipCamera.transform.localScale = Vector3.one;
	}

	public override void Show()
	{
		base.Show();
		showBootScreen = false;
		CanvasScaler canvasScaler = transform.root.GetComponent<CanvasScaler>();
		shipCamera.gameObject.SetActive(true);
		// The texture size follows the canvas: a 1080×1920 reference, scale 0.5 and scaleFactor 1
		// give 540×960, with a 24-bit depth buffer.
		shipCamera.targetTexture = RenderTexture.GetTemporary((int)(canvasScaler.referenceResolution.x * renderTextureScale * canvasScaler.scaleFactor),
															  (int)(canvasScaler.referenceResolution.y * renderTextureScale * canvasScaler.scaleFactor),
															  24, RenderTextureFormat.ARGB32);
		shipImage.texture = shipCamera.targetTexture;
		SetShipImage();
	}

	public override void Hide()
	{
		base.Hide();
		shipImage.texture = null;
		RenderTexture.ReleaseTemporary(shipCamera.targetTexture);
		shipCamera.gameObject.SetActive(false);
		// ShowNextShip and SetShipImage read unlockedShips.Count, so a new list has to be assigned
		// before this menu is used again.
		unlockedShips = null;
		if (currentShip != null)
		{
			GameObject.Destroy(currentShip);
		}
	}

	public void ShowNextShip()
	{
		if (unlockedShips.Count > 0)
		{
			// The head entry is the ship currently on screen, so removing it advances the queue.
			unlockedShips.RemoveAt(0);
		}
		Logger.Log("Remaining ships: " + unlockedShips.Count + " ships!");
		if (unlockedShips.Count == 0)
		{
			if (Game.State == Game.GameState.GameOver)
			{
				MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
			}
			else
			{
				if (showBootScreen)
				{
					MenuManager.Instance.ShowMenu(MenuManager.Menus.Boot);
				}
				else
				{
					MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
				}
			}
		}
		else
		{
			// Turning each child off and on again reruns its disable and enable work for the next
			// ship.
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
				transform.GetChild(i).gameObject.SetActive(true);
			}
			SetShipImage();
		}
	}

	public void SetShipImage()
	{
		Logger.Log("Unlocked " + unlockedShips.Count + " ships!");
		if (unlockedShips.Count > 0)
		{
			int shipID = unlockedShips[0];
			ShipData data = null;
			Game.shipDataDict.TryGetValue(shipID, out data);
			// Once any shown ship has ID 14 or 16 to 21, the flag stays set until the next Show.
			// Outside game over, ShowNextShip then opens the boot menu instead of the main one.
			showBootScreen |= shipID == 14 ||
							 (shipID >= 16 && shipID <= 21);
			shipNameText.text = Localization.GetStringFormat("SHIP{0}_NAME", shipID.ToString("00"));
			if (currentShip != null)
			{
				GameObject.Destroy(currentShip);
			}
			GameObject shipAsset = Resources.Load<GameObject>("Ships/Visuals/" + shipID + "_Skin");
			if (shipAsset)
			{
				currentShip = GameObject.Instantiate(shipAsset, shipParent.position, shipParent.rotation) as GameObject;
				currentShip.transform.SetParent(shipParent);
				currentShip.SetLayersRecursively(shipParent.gameObject.layer);
				ShipPart[] shipParts = currentShip.GetComponentsInChildren<ShipPart>();
				for (int i = 0; i < shipParts.Length; i++)
				{
					// Local simulation keeps particles moving with the displayed ship, and both
					// boosters are switched on for the preview.
					shipParts[i].SetParticlesSimulation(ParticleSystemSimulationSpace.Local);
					shipParts[i].SetBoosterEnabled(true, ShipPart.ShipPartLocation.Left);
					shipParts[i].SetBoosterEnabled(true, ShipPart.ShipPartLocation.Right);
				}
				Light[] lights = currentShip.GetComponentsInChildren<Light>();
				for (int i = 0; i < lights.Length; i++)
				{
					// Lights stay off when the ship has no entry in shipDataDict.
					lights[i].enabled = data != null && data.showUnlockedLights;
				}
			}
			// The ship being shown also becomes the selected ship.
			ShipSelector.selectedShip = shipID;
		}
	}
}
