// Stand-in for the multiplayer add-on's PhotonNetwork (in-process: one local client, remote players made by the host).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork {
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;

	static bool online, connecting, lobby, offline;
	static int session, lastViewID;
	static Room current;
	static PhotonPlayer local;

	static PhotonNetwork() {
		Clear();
		Host.Resetting += Clear;
	}

	static void Clear() {
		OnEventCall = null;
		online = connecting = lobby = offline = false;
		session++;
		lastViewID = 0;
		current = null;
		local = new PhotonPlayer(true, 1, "");
	}

	// Runs on a later frame, unless the session (connection, room) it belongs to has ended by then.
	internal static void Later(Action a) {
		int s = session;
		Host.Later(() => { if (s == session) a(); });
	}

	// A callback goes as a message to every active MonoBehaviour that has a method of that name.
	static void Send(string method, object arg = null) {
		foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) {
			Call(mb, method, arg);
		}
	}

	// As the engine sends a message: the one-argument form takes the argument, else the one without.
	static void Call(UnityEngine.MonoBehaviour mb, string method, object arg) {
		var type = mb.GetType();
		Engine.Call(mb, (arg != null ? ScriptMethods.Find(type, method, 1) : null) ?? ScriptMethods.Find(type, method, 0), arg);
	}

	public static PhotonPlayer player { get { return local; } }
	public static PhotonPlayer[] playerList { get { return current == null ? new[] { local } : current.players.ToArray(); } }
	public static Room room { get { return current; } }
	public static bool connected { get { return online || offline; } }
	public static bool inRoom { get { return current != null; } }
	// The local client makes every room it is in, so it is always the master there.
	public static bool isMasterClient { get { return offline || current != null; } }

	public static bool offlineMode {
		get { return offline; }
		set {
			if (value == offline) {
				return;
			}
			session++;
			online = connecting = lobby = false;
			current = null;
			offline = value;
		}
	}

	static void Enter(Room r) {
		r.players.Add(local);
		current = r;
		lobby = false;
	}

	public static bool ConnectUsingSettings(string gameVersion) {
		if (online || connecting || offline) {
			return false;
		}
		session++;
		connecting = true;
		Later(() => {
			connecting = false;
			online = true;
			Send("OnConnectedToPhoton");
			Later(() => {
				lobby = true;
				Send("OnJoinedLobby");
			});
		});
		return true;
	}

	public static void Disconnect() {
		bool was = online || offline;
		if (current != null) {
			DestroyOwned(null);
		}
		session++;
		online = connecting = lobby = offline = false;
		current = null;
		if (was) {
			Later(() => Send("OnDisconnectedFromPhoton"));
		}
	}

	// Offline, the room is made and joined within the call.
	static bool EnterOffline() {
		Enter(new Room("offline room", null));
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
		return true;
	}

	// No other client makes rooms in-process, so there is never an open room to join.
	public static bool JoinRandomRoom() {
		if (offline && current == null) {
			return EnterOffline();
		}
		if (!online || current != null) {
			return false;
		}
		Later(() => Send("OnPhotonRandomJoinFailed", new object[] { (short)0, "No open room to join" }));
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (offline && current == null) {
			return EnterOffline();
		}
		if (!online || current != null) {
			return false;
		}
		var r = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions);
		Later(() => {
			if (current != null) {
				return;
			}
			Enter(r);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom() {
		if (current == null) {
			return false;
		}
		DestroyOwned(null);
		session++;
		current = null;
		Later(() => Send("OnLeftRoom"));
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		return Spawn(prefabName, position, rotation, data, local);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		return Spawn(prefabName, position, rotation, data, null);
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, PhotonPlayer owner) {
		var prefab = Resources.Load<GameObject>(prefabName);
		if (current == null || prefab == null) {
			Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": " + (current == null ? "not in a room" : "no such prefab"));
			return null;
		}
		// The prefab's view holds the id and owner while it is copied, so isMine already holds in the copy's Awake.
		var view = prefab.GetComponent<PhotonView>();
		if (view == null) {
			view = prefab.AddComponent<PhotonView>();
		}
		view.Set(++lastViewID, owner, data);
		var go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab, position, rotation);
		view.Set(0, null, null);
		view = go.GetComponent<PhotonView>();
		view.Set(lastViewID, owner, data);
		var info = new PhotonMessageInfo(owner ?? local, Time.realtimeSinceStartup, view);
		foreach (var mb in go.GetComponents<UnityEngine.MonoBehaviour>()) {
			Call(mb, "OnPhotonInstantiate", info);
		}
		return go;
	}

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters) {
		view.RPC(methodName, target, parameters);
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) {
		if (current == null) {
			return false;
		}
		// Only the local client is in-process: it hears its own event when it is among the receivers.
		if (options != null && (options.Receivers == ReceiverGroup.All || options.Receivers == ReceiverGroup.MasterClient)) {
			int sender = local.ID;
			Later(() => { if (OnEventCall != null) OnEventCall(eventCode, eventContent, sender); });
		}
		return true;
	}

	internal static void PropertiesChanged(PhotonPlayer p, Hashtable props) {
		if (current != null) {
			Later(() => Send("OnPhotonPlayerPropertiesChanged", new object[] { p, props }));
		}
	}

	// Host side: a remote player joins the current room; null when there is no online room or it is closed or full.
	public static PhotonPlayer HostJoin(string name) {
		if (current == null || offline || !current.open || (current.maxPlayers > 0 && current.playerCount >= current.maxPlayers)) {
			return null;
		}
		var p = new PhotonPlayer(false, ++current.lastID, name);
		current.players.Add(p);
		Later(() => Send("OnPhotonPlayerConnected", p));
		return p;
	}

	// Host side: a remote player leaves the current room and the objects it owns are destroyed; false if no such player.
	public static bool HostLeave(string name) {
		var p = Remote(name);
		if (p == null) {
			return false;
		}
		current.players.Remove(p);
		DestroyOwned(p);
		Later(() => Send("OnPhotonPlayerDisconnected", p));
		return true;
	}

	// Host side: a remote player's client instantiates a networked prefab, which appears here owned by that player; null if no such player.
	public static GameObject HostInstantiate(string name, string prefabName, Vector3 position, Quaternion rotation, object[] data) {
		var p = Remote(name);
		return p == null ? null : Spawn(prefabName, position, rotation, data, p);
	}

	// Host side: a remote player's client sends an RPC on a view it owns, which runs here; false if it does not own the view.
	public static bool HostRPC(string name, PhotonView view, string methodName, params object[] parameters) {
		var p = Remote(name);
		if (p == null || !view || view.owner != p) {
			return false;
		}
		view.Run(methodName, parameters, p);
		return true;
	}

	static PhotonPlayer Remote(string name) {
		return current == null ? null : current.players.Find(x => !x.isLocal && x.name == name);
	}

	// null: leaving the room destroys every object instantiated in it, whoever owns it (a scene object has no owner).
	static void DestroyOwned(PhotonPlayer p) {
		foreach (var v in UnityEngine.Object.FindObjectsOfType<PhotonView>()) {
			if (p == null ? v.owner != null : v.owner == p) {
				UnityEngine.Object.Destroy(v.gameObject);
			}
		}
	}
}
