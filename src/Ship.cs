using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's ship. The owner flies it on two thrusters and scores while it lives: time alive,
/// full turns (flips) and near misses.
/// </summary>
public class Ship : GravityObject {

	public const int FlipBonus = 20;
	public const int NearMissBonus = 5;

	public float thrust = 6f;
	public float thrusterOffset = 0.5f;
	public float turnTorque = 8f;
	public float angularDamping = 0.6f;
	public float pointsPerSecond = 10f;
	public float flipComboTime = 3f;
	public float gravityReduction = 0.5f;
	public float coinBoost = 1f;

	[HideInInspector]
	public int shipId;

	private ShipData data;
	private ShipPart[] parts = new ShipPart[0];
	private List<int> chosenItems = new List<int>();
	private bool roundStarted;
	private bool shielded;
	private bool exploded;
	private float points;
	private float lastAngle;
	private float turned;
	private int bestScore;

	public bool isMine {
		get { return photonView.isMine; }
	}

	void Start() {
		object[] spawnData = photonView.instantiationData;
		if (spawnData != null && spawnData.Length > 0) {
			shipId = (int)spawnData[0];
		}
		if (!Game.shipDataDict.TryGetValue(shipId, out data)) {
			data = new ShipData { id = shipId, speed = 3, stability = 3, spin = 3 };
		}

		GameObject skin = Resources.Load<GameObject>(string.Format("Ships/Visuals/{0}_Skin", shipId));
		if (skin) {
			GameObject visual = (GameObject)Instantiate(skin, mTransform.position, mTransform.rotation);
			visual.transform.SetParent(mTransform);
		}
		parts = GetComponentsInChildren<ShipPart>(true);
		lastAngle = mRigidbody.rotation;

		if (isMine) {
			bestScore = Game.playerData.GetTopScore(shipId);
			// The pilot says a line over the ship on the HUD's help screen.
			if (PhotonNetwork.offlineMode) {
				MenuManager.Instance.ShowSpeechBubble(mTransform, shipId);
			}
		}
	}

	void FixedUpdate() {
		if (Game.State != Game.GameState.Running || !isMine || exploded) {
			// Waiting ships hold still until the round starts.
			if (!roundStarted) {
				mRigidbody.velocity = Vector2.zero;
				mRigidbody.angularVelocity = 0f;
			}
			return;
		}
		if (!roundStarted) {
			roundStarted = true;
			UseItems();
		}

		float left, right;
		ReadThrusters(out left, out right);

		// Each thruster pushes along the ship's up from its own side, so one alone turns the ship
		// away from it and both together climb.
		Vector2 up = mTransform.up;
		Vector2 side = mTransform.right;
		float force = thrust * (0.5f + 0.25f * data.speed) * mRigidbody.mass;
		if (left > 0f) {
			mRigidbody.AddForceAtPosition(up * force * left, mRigidbody.position - side * thrusterOffset);
		}
		if (right > 0f) {
			mRigidbody.AddForceAtPosition(up * force * right, mRigidbody.position + side * thrusterOffset);
		}
		mRigidbody.AddTorque((right - left) * turnTorque * data.spin);
		mRigidbody.angularVelocity *= Mathf.Clamp01(1f - angularDamping * data.stability * Time.fixedDeltaTime);

		for (int i = 0; i < parts.Length; i++) {
			parts[i].SetBoosterEnabled(left > 0f, ShipPart.ShipPartLocation.Left);
			parts[i].SetBoosterEnabled(right > 0f, ShipPart.ShipPartLocation.Right);
		}
	}

	void Update() {
		if (Game.State != Game.GameState.Running || !isMine || exploded || !roundStarted) {
			return;
		}
		int scoreBefore = Game.score;

		// The danger zone adds one to the multiplier.
		bool inDanger = Game.Instance.blackHole && Game.Instance.blackHole.inDanger;
		points += Time.deltaTime * pointsPerSecond * (Game.scoreMult + (inDanger ? 1f : 0f));
		if (points >= 1f) {
			Game.score += (int)points;
			points -= (int)points;
		}

		turned += Mathf.DeltaAngle(lastAngle, mRigidbody.rotation);
		lastAngle = mRigidbody.rotation;
		if (Mathf.Abs(turned) >= 360f) {
			turned -= Mathf.Sign(turned) * 360f;
			// Flips within flipComboTime of each other make one combo.
			if (Game.lastFlips.Count > 0 && Time.time - Game.lastFlips[Game.lastFlips.Count - 1] > flipComboTime) {
				Game.lastFlips.Clear();
			}
			Game.lastFlips.Add(Time.time);
			Game.flips++;
			Game.score += FlipBonus;
			Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShipFlip) { message = this });
		}

		if (Game.score != scoreBefore) {
			Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ScoreUpdate) { message = Game.score });
		}

		// The first time the score passes the ship's saved best, the game says so.
		if (bestScore > 0 && Game.score > bestScore) {
			bestScore = 0;
			MenuManager.Instance.ShowScoreBubble(Localization.NEW_HIGH_SCORE);
		}
	}

	/// <summary>
	/// Keys, joystick axes and touches on either half of the screen; pressure scales a touch when
	/// pressure touch is on.
	/// </summary>
	private void ReadThrusters(out float left, out float right) {
		left = Input.GetKey(KeyCode.LeftArrow) || Input.GetAxis("JoystickLeft") > 0f ? 1f : 0f;
		right = Input.GetKey(KeyCode.RightArrow) || Input.GetAxis("JoystickRight") > 0f ? 1f : 0f;

		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			float amount = 1f;
			if (Game.Instance.pressureTouchEnabled && Input.touchPressureSupported && touch.maximumPossiblePressure > 0f) {
				amount = touch.pressure / touch.maximumPossiblePressure;
			}
			if (touch.position.x < Screen.width * 0.5f) {
				left = Mathf.Max(left, amount);
			} else {
				right = Mathf.Max(right, amount);
			}
		}

		if (Game.Instance.controlsInverted) {
			float swap = left;
			left = right;
			right = swap;
		}
	}

	public void NearMiss(GravityObject obj) {
		if (Game.State != Game.GameState.Running || !isMine || exploded) {
			return;
		}
		Game.nearMiss++;
		Game.score += NearMissBonus;
		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShipNearMiss) { message = obj });
		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ScoreUpdate) { message = Game.score });
	}

	/// <summary>
	/// An active shield takes the hit instead of the ship.
	/// </summary>
	[PunRPC]
	public override void Explode(int id) {
		if (exploded) {
			return;
		}
		if (shielded) {
			shielded = false;
			return;
		}
		exploded = true;
		base.Explode(id);
		Game.ShipExploded(this);
	}

	[PunRPC]
	public void AddItem(int itemId) {
		if (!chosenItems.Contains(itemId)) {
			chosenItems.Add(itemId);
		}
	}

	[PunRPC]
	public void RemoveItem(int itemId) {
		chosenItems.Remove(itemId);
	}

	/// <summary>
	/// Takes one of each chosen item from the inventory when the round starts; each works for its
	/// itemDuration.
	/// </summary>
	private void UseItems() {
		PlayerGameData playerData = Game.playerData;
		foreach (int itemId in chosenItems) {
			ItemData item = Array.Find(Game.itemData, x => x.id == itemId);
			int count;
			if (item == null || !playerData.inventory.TryGetValue(itemId, out count) || count <= 0) {
				continue;
			}
			playerData.inventory[itemId] = count - 1;
			// A used-up item leaves the inventory, so the HUD no longer lists it.
			if (count == 1) {
				playerData.inventory.Remove(itemId);
			}
			SetItemActive(item, true);
			StartCoroutine(EndItem(item));
		}
		chosenItems.Clear();
		Game.playerData = playerData;
	}

	private IEnumerator EndItem(ItemData item) {
		yield return new WaitForSeconds(item.itemDuration);
		SetItemActive(item, false);
	}

	private void SetItemActive(ItemData item, bool active) {
		switch (item.type) {
			case ItemData.ItemType.Shield:
				shielded = active;
				break;
			case ItemData.ItemType.GravityReduction:
				gravityResistance += active ? gravityReduction : -gravityReduction;
				break;
			case ItemData.ItemType.CoinBoost:
				Game.scoreMult += active ? coinBoost : -coinBoost;
				break;
		}
	}
}
