/*
 * Shows one item's icon, its localized upper-case name and the owned count, tinted with a given
 * color. SetInfo stores the item and color, then calls RefreshInfo, which also switches the Toggle
 * off. Toggling sends a buffered AddItem or RemoveItem RPC to all clients through the local ship's
 * PhotonView.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HUDItemInfo : MonoBehaviour {

	public Image icon;
	public Text nameText;
	public Text countText;

	[HideInInspector]
	public ItemData itemInfo;
	[HideInInspector]
	public Color textColor;
	public void RefreshInfo(){
		icon.overrideSprite = Resources.Load<Sprite>(String.Format("UI/icon_item{0}", itemInfo.id));
		PlayerGameData data = Game.playerData;
		// Items missing from the inventory show a count of 0.
		int itemCount = data.inventory.ContainsKey(itemInfo.id) ? data.inventory[itemInfo.id] : 0;
		nameText.text = Localization.GetStringFormat("ITEM_NAME_{0}", itemInfo.id).UIColorString(textColor).ToUpperInvariant();
		countText.text = Localization.GetStringFormat(Localization.ITEMCOUNT_LEFT, itemCount).UIColorString(textColor);
		GetComponent<Toggle>().isOn = false;
	}

	public void SetInfo (ItemData itemInfo, Color textColor) {
		this.itemInfo = itemInfo;
		this.textColor = textColor;
		RefreshInfo();
	}
	public void OnItemPressed(bool toggled){
		// With no local ship, nothing is sent.
		if(Game.myShip){
			if(toggled){
				PhotonNetwork.RPC(Game.myShip.photonView, "AddItem", PhotonTargets.AllBuffered, false, itemInfo.id);
			} else {
				PhotonNetwork.RPC(Game.myShip.photonView, "RemoveItem", PhotonTargets.AllBuffered, false, itemInfo.id);
			}
		}
	}
}
