/*
 * Builds a horizontal main-menu carousel of ship visuals under this transform, lets the player
 * drag it, snaps to the ship nearest world x 0 and saves that choice in Game.playerData.
 * SpawnShips creates and orders the visuals, and SetInfo labels each one as owned or priced. The
 * drag handlers and Update share xDrag and the static selectedShip, where -1 means free scrolling
 * with no snap. Menu messages toggle visibility, and each ship's button leads to its stats or to
 * UnlockShip.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShipSelector : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler 
{
    public float shipRadius = 2f;
    public float yOffset = 1.2f;
    public float smoothSpeed = 10f;
    public float minMaxScroll = 0f;
    public float scrollSpeed = 1f;
    /// <summary>
    /// Static, so every instance shares it; -1 means no ship is chosen and turns off snapping in
    /// Update.
    /// </summary>
    public static int selectedShip = 0;
    /// <summary>
    /// These ship ids appear even when not owned, so the player can see and buy them.
    /// </summary>
    public List<int> alwaysShowShips = new List<int> { 0, 1, 2 };
    public Camera noBloomCamera;
    public GameObject unlockPrefab;
    public GameObject unlockButton;
    public GameObject shipStatsCanvas;

    private float xDrag;
    private Transform mTransform;
    /// <summary>
    /// Holds each ship's original material color, cached the first time SetInfo touches it, so the
    /// faded locked tint can be undone after an unlock.
    /// </summary>
    private Dictionary<int, Color> defaultShipColors = new Dictionary<int, Color>();
    /// <summary>
    /// Keyed by ship id; entries are added and never removed, so each id spawns at most once.
    /// </summary>
    private Dictionary<int, GameObject> spawnedShips = new Dictionary<int, GameObject>();

    public void Awake()
    {
        mTransform = transform;
        Game.Subscribe(Game.MessageType.ShowMenu, OnShowMenu);
        // SetInfo calls SpawnShips, so ships exist before Start, and selectedShip is loaded from
        // the save only after that.
        SetInfo();
        selectedShip = Game.playerData.selectedShip;
        shipStatsCanvas.SetActive(false);
        
    }

    public void Start()
    {
        SpawnShips();
        // A null event is fine because OnEndDrag never reads it; this applies the selection scale
        // to the saved ship.
        OnEndDrag(null);
    }

    public void SpawnShips()
    {
        List<ShipData> sorted = new List<ShipData>(Game.shipData);
        // Ships with no currency price sort by id * 100000, placing them after cheaper priced
        // ships. Example: a ship priced 5000 ranks before an unpriced ship with id 3 (key 300000),
        // while an unpriced id 0 keeps key 0 and stays first.
        sorted.Sort((x, y) => 
        {
            int xv = x.currencyUnlock;
            int yv = y.currencyUnlock;
            if(xv == 0)
            {
                xv = x.id * 100000;
            }
            if(yv == 0)
            {
                yv = y.id * 100000;
            }
            return xv.CompareTo(yv);
        });
        // Ships bought in the store but missing from unlockedShips are added to the list taken
        // from playerData.
        List<int> myShips = Game.playerData.unlockedShips;
        for(int i = 0; i < Game.shipData.Length; i++)
        {
            if(Game.HasPurchasedItem(Game.shipData[i].productId) && !myShips.Contains(Game.shipData[i].id))
            {
                myShips.Add(Game.shipData[i].id);
            }
        }
        // Keeps only owned ships and the alwaysShowShips ids.
        sorted.RemoveAll(q => !myShips.Contains(q.id) && !alwaysShowShips.Contains(q.id));
        for (int i = 0; i < sorted.Count; i++)
        {
            ShipData ship = sorted[i];
            if (spawnedShips.ContainsKey(ship.id))
            {
                // Skipping already spawned ids means repeated calls add only newly unlocked ships.
                continue;
            }
            GameObject loaded = Resources.Load<GameObject>(string.Format("Ships/Visuals/{0}_Skin", ship.id));
            if(loaded == null)
            {
                // A ship with no visual under Resources is left out of the carousel and so can
                // never be selected.
                continue;
            }
            // This position is temporary; the loop below sets the final one.
            Vector3 position = transform.position + new Vector3(spawnedShips.Count * shipRadius, yOffset);
            GameObject ins = Instantiate(loaded, position, loaded.transform.rotation) as GameObject;
            ins.transform.SetParent(transform);
            var comps = ins.GetComponentsInChildren<ShipPart>();
            for (int j = 0; j < comps.Length; j++)
            {
                // Local simulation keeps the particles attached while the carousel slides.
                comps[j].SetParticlesSimulation(ParticleSystemSimulationSpace.Local);
            }
            var audios = ins.GetComponentsInChildren<AudioSource>();
            for (int j = 0; j < audios.Length; j++)
            {
                audios[j].mute = true;
            }
            GameObject unlock = Instantiate(unlockPrefab, ins.transform.position, Quaternion.identity) as GameObject;
            unlock.transform.SetParent(ins.transform);
            // ship is declared inside the loop, so each listener captures its own ship. Ownership
            // is checked at click time, so a ship unlocked after spawning opens its stats instead
            // of the purchase popup.
            unlock.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(Game.playerData.unlockedShips.Contains(ship.id))
                {
                    ShowShipStats(ship);
                }
                else
                {
                    System.Action onConfirm = delegate ()
                    {
                        UnlockShip(ship.id);
                    };
                    MenuManager.Instance.ShowPopup(Localization.PURCHASE_CONFIRM_HEADER, ship, Localization.CANCEL, Localization.PURCHASE_CONFIRM_SHIP, onConfirm);
                }
            });
            
            spawnedShips.Add(ship.id, ins);
        }
        int placedCount = 0;
        // Places every spawned ship by sorted order, so a newly added ship fits into price order
        // and the ships after it move right. Example: with shipRadius 2, the third placed ship
        // sits at x + 4, raised by yOffset plus its menuYOffset.
        for (int i = 0; i < sorted.Count; i++)
        {
            if (spawnedShips.ContainsKey(sorted[i].id))
            {
                spawnedShips[sorted[i].id].transform.position = transform.position + new Vector3(placedCount * shipRadius, yOffset + sorted[i].menuYOffset);
                // This scale is later replaced by the tween in OnEndDrag.
                spawnedShips[sorted[i].id].transform.localScale = Vector3.one + Vector3.one * sorted[i].menuScaleOffset;
                placedCount++;
            }
        }
    }

    public void SetInfo()
    {
        SpawnShips();
        PlayerGameData pgd = Game.playerData;
        List<int> ships = pgd.unlockedShips;
        for(int i = 0; i < Game.shipData.Length; i++)
        {
            if(Game.HasPurchasedItem(Game.shipData[i].productId) && !ships.Contains(Game.shipData[i].id))
            {
                ships.Add(Game.shipData[i].id);
            }
        }
        var playCounts = pgd.shipPlayCount;
        foreach (var s in spawnedShips)
        {
            // Passing true still finds the Text and Image after an earlier call has deactivated
            // them.
            Text txt = s.Value.GetComponentInChildren<Text>(true);
            Image img = s.Value.GetComponentInChildren<Image>(true);
            if (ships.Contains(s.Key))
            {
                // An owned ship with no play-count entry, or a count of 0 or less, shows the
                // new-ship label; once it has been played, the label is hidden.
                if(!playCounts.ContainsKey(s.Key) || playCounts[s.Key] <= 0)
                {
                    txt.text = Localization.NEW_SHIP_SUBTEXT;
                    txt.transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    txt.gameObject.SetActive(false);
                }
                
                img.enabled = false;

                MeshRenderer mr = s.Value.GetComponentInChildren<MeshRenderer>();
                if(mr && mr.material.HasProperty("_Color"))
                {
                    if(!defaultShipColors.ContainsKey(s.Key))
                    {
                        defaultShipColors.Add(s.Key, mr.material.color);
                    }
                    // Restores the cached original color, removing the locked tint after an
                    // unlock.
                    mr.material.color = defaultShipColors[s.Key];
                }

                img.color  = Color.white;
                txt.color = Color.white;
            }
            else
            {
                txt.transform.GetChild(0).gameObject.SetActive(true);
                txt.gameObject.SetActive(true);
                img.enabled = true;
                string productId = string.Empty;
                int shipCurrencyPurchase = 0;
                for(int i = 0; i < Game.shipData.Length; i++)
                {
                    if(Game.shipData[i].id == s.Key)
                    {
                        productId = Game.shipData[i].productId;
                        shipCurrencyPurchase = Game.shipData[i].currencyUnlock;
                        break;
                    }
                }
                string shipCurrencyColor = "white";
                string fiatCurrencyColor = "grey";
                // If the currency price is more than the player has, that price is greyed and the
                // store price is highlighted. Example: price 5000 with 3000 currency shows the
                // currency price grey and the store price white.
                if(shipCurrencyPurchase > pgd.currency)
                {
                    shipCurrencyColor = "grey";
                    fiatCurrencyColor = "white";
                }
                // The n0 format adds group separators for the current culture, such as 5000 shown
                // as 5,000.
                txt.text = string.Format("{0}\n{1}", string.Format("{0:n0}", shipCurrencyPurchase).UIColorString(shipCurrencyColor), Game.GetItemCost(productId).UIColorString(fiatCurrencyColor));
                MeshRenderer mr = s.Value.GetComponentInChildren<MeshRenderer>();
                if (mr && mr.material.HasProperty("_Color"))
                {
                    if (!defaultShipColors.ContainsKey(s.Key))
                    {
                        defaultShipColors.Add(s.Key, mr.material.color);
                    }
                    // Locked ships are drawn white at 25% alpha; their original color is cached
                    // first so it can be restored.
                    mr.material.color = new Color(1f, 1f, 1f, 0.25f);
                }
                img.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
            }
        }
    }

    public void Update()
    {
        // The carousel stays still during gameplay.
        if(Game.State == Game.GameState.Running)
        {
            return;
        }

        // Drag speed decays toward zero each frame, which lets the scroll coast after release.
        xDrag = Mathf.Lerp(xDrag, 0f, Time.deltaTime * smoothSpeed);
        mTransform.localPosition += new Vector3(xDrag * Time.deltaTime * scrollSpeed, 0f);
        
        if(selectedShip > -1 && spawnedShips.ContainsKey(selectedShip))
        {
            var ship = spawnedShips[selectedShip].transform;
            // The target moves the parent by minus the selected ship's local position, so that
            // ship sits at the parent's origin x, with y set to 0. Example: a ship at local x 6
            // pulls the parent toward x -6.
            Vector3 pos = -ship.localPosition;
            pos.y = 0f;
            mTransform.localPosition = Vector3.Lerp(mTransform.localPosition, pos, Time.deltaTime * smoothSpeed);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(Game.State != Game.GameState.MainMenu)
        {
            return;
        }
        if(MenuManager.Instance.CurrentMenu != MenuManager.Menus.Main)
        {
            return;
        }
        // Keeps only this frame's horizontal delta for Update to apply; clearing the selection
        // stops the snap from pulling against the drag.
        xDrag = eventData.delta.x;
        selectedShip = -1;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Game.State != Game.GameState.MainMenu)
        {
            return;
        }
        if (MenuManager.Instance.CurrentMenu != MenuManager.Menus.Main)
        {
            return;
        }
        selectedShip = -1;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(selectedShip == -1)
        {
            // Starts from a large distance and picks the ship whose world x is nearest 0. With no
            // ships spawned, selectedShip stays -1 and is saved as -1.
            float closest = 999999f;
            foreach (var entry in spawnedShips)
            {
                float dist = Mathf.Abs(entry.Value.transform.position.x);
                if (dist < closest)
                {
                    closest = dist;
                    selectedShip = entry.Key;
                }
            }
            var pgd = Game.playerData;
            pgd.selectedShip = selectedShip;
            // Assigned back through Game.playerData so the new selection is stored.
            Game.playerData = pgd;
        }
        foreach (var entry in spawnedShips)
        {
            entry.Value.transform.DOKill();
            float scale = Game.shipDataDict[entry.Key].menuScaleOffset;
            // The selected ship grows to its offset plus 1.25 and the others shrink to their
            // offset plus 0.8. Example: an offset of 0.1 gives 1.35 and 0.9.
            scale += entry.Key == selectedShip ? 1.25f : 0.8f;
            // Only x is compared; a ship already at its target scale gets no new tween, and DOKill
            // above stops any unfinished one.
            if (entry.Value.transform.localScale.x != scale)
            {
                entry.Value.transform.DOScale(scale, 0.5f).SetEase(Ease.OutBack);
            }
        }
    }

    public void OnShowMenu(Game.GameMessage msg)
    {
        // Ships are shown on the main and credits menus and hidden on every other menu.
        bool isShowingMainMenu = msg.message is Menu_Main || msg.message is Menu_Credits;
        foreach (var entry in spawnedShips)
        {
            entry.Value.SetActive(isShowingMainMenu);
        }

        if(isShowingMainMenu)
        {
            OnEndDrag(null);
        }

        int ownedShipCount = 0;
        var unlocked = Game.playerData.unlockedShips;
        for(int i = 0; i < Game.shipData.Length; i++)
        {
            if(unlocked.Contains(Game.shipData[i].id))
            {
                ownedShipCount++;
            }
        }
        // The unlock button appears only on the main menu while at least one ship is still not
        // owned.
        if(msg.message is Menu_Main && ownedShipCount < Game.shipData.Length)
        {
            unlockButton.gameObject.SetActive(true);
        }
        else
        {
            unlockButton.gameObject.SetActive(false);
        }
        
        if(isShowingMainMenu)
        {
            SetInfo();
        }
        noBloomCamera.enabled = msg.message is Menu_Main;
    }

    public void OnJoinedRoom()
    {
        // Hides every child except the first one.
        for (int i = 1; i < mTransform.childCount; i++)
        {
            mTransform.GetChild(i).gameObject.SetActive(false);
        }

        PlayerGameData pgd = Game.playerData;
        if(selectedShip == -1)
        {
            OnEndDrag(null);
        }
        // Steps the selection down until it reaches an unlocked id, or until it is no longer
        // between 1 and childCount - 1. Example: selected 3 with unlocked {0,1} goes 3 to 2 to 1
        // and stops.
        while (!pgd.unlockedShips.Contains(selectedShip) && (selectedShip > 0 && selectedShip < mTransform.childCount))
        {
            selectedShip--;
        }
        pgd.selectedShip = selectedShip;

        unlockButton.gameObject.SetActive(false);

        Game.playerData = pgd;
    }

    public void UnlockShip(int id)
    {
        // Ships already owned are ignored, so a repeated click cannot charge twice.
        if(Game.playerData.unlockedShips.Contains(id))
        {
            return;
        }
        int ownedCurrency = Game.playerData.currency;
        int shipCurrencyPurchase = 0;
        string productId = string.Empty;
        for (int i = 0; i < Game.shipData.Length; i++)
        {
            if (Game.shipData[i].id == id)
            {
                productId = Game.shipData[i].productId;
                shipCurrencyPurchase = Game.shipData[i].currencyUnlock;
                break;
            }
        }
        // A ship with no currency price, or one the player cannot afford, goes to the store
        // purchase instead. Example: price 5000 with 7000 currency leaves 2000 and adds the ship.
        if (shipCurrencyPurchase > 0 && ownedCurrency >= shipCurrencyPurchase)
        {
            PlayerGameData pgd = Game.playerData;
            pgd.currency -= shipCurrencyPurchase;
            pgd.unlockedShips.Add(id);
            Game.playerData = pgd;
            Menu_NewShipMenu.unlockedShips = new List<int> { id };
            Game.GiveItem(productId);
            MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
            MenuManager.Instance.UpdateCurrency();
            UniversalAnalytics.LogEvent("Gameplay", "Ship Unlocked", "Ship " + id, id);
        }
        else
        {
            // The ship is added only when the callback reports completion; otherwise the player
            // data stays as it was.
            Game.InitializePurchase(productId, delegate (bool complete, string item)
            {
                if(complete)
                {
                    var p = Game.playerData;
                    p.unlockedShips.Add(id);
                    Game.playerData = p;
                    Menu_NewShipMenu.unlockedShips = new List<int> { id };
                    MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
                    UniversalAnalytics.LogEvent("Gameplay", "Ship Purchased", "Ship " + id, id);
                }
            });
        }
    }
    
    void ShowShipStats(ShipData ship)
    {
        if(!spawnedShips.ContainsKey(ship.id))
        {
            return;
        }
        shipStatsCanvas.SetActive(true);
        ShipItemInfo info = shipStatsCanvas.GetComponentInChildren<ShipItemInfo>();
        // Turning info off, filling it and turning it back on makes its components enable again
        // with the new ship's data already in place.
        info.gameObject.SetActive(false);
        // Places the canvas at the ship's world position so the stats appear over that ship.
        shipStatsCanvas.transform.position = spawnedShips[ship.id].transform.position;
        info.SetInfo(ship);
        info.gameObject.SetActive(true);
    }
}
