// Stand-in for the multiplayer add-on's small types: players, rooms, options, targets, stream, message info, Hashtable.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer {
	public string name { get; set; }
	public int ID { get; private set; }
	public bool isLocal { get; private set; }
	public Hashtable customProperties { get; private set; }

	internal PhotonPlayer(bool isLocal, int id, string name) {
		this.isLocal = isLocal;
		ID = id;
		this.name = name;
		customProperties = new Hashtable();
	}

	// Merges the properties (a null value removes one); in a room OnPhotonPlayerPropertiesChanged follows.
	public void SetCustomProperties(Hashtable propertiesToSet) {
		foreach (var kv in propertiesToSet) {
			if (kv.Value == null) {
				customProperties.Remove(kv.Key);
			} else {
				customProperties[kv.Key] = kv.Value;
			}
		}
		PhotonNetwork.PropertiesChanged(this, propertiesToSet);
	}

	public override string ToString() {
		return "#" + ID + " '" + name + "'";
	}
}

public class Room {
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int lastID = 1;
	public string name { get; private set; }
	public int playerCount { get { return players.Count; } }
	public int maxPlayers { get; set; }
	/// <summary>
	/// Setting open or visible only changes this object here; PUN also sends the change to the
	/// server.
	/// </summary>
	public bool open { get; set; }
	public bool visible { get; set; }

	internal Room(string name, RoomOptions options) {
		options = options ?? new RoomOptions();
		this.name = name;
		maxPlayers = options.MaxPlayers;
		open = options.IsOpen;
		visible = options.IsVisible;
	}
}

public class RoomOptions {
	// 0: no limit.
	public byte MaxPlayers;
	public bool IsOpen = true;
	public bool IsVisible = true;
}

public class TypedLobby { }

public class RaiseEventOptions {
	public ReceiverGroup Receivers;
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServer, DisconnectByServerTimeout, DisconnectByClientTimeout, MaxCcuReached, InvalidAuthentication }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo {
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view) {
		this.sender = sender;
		this.timestamp = timestamp;
		photonView = view;
	}
}

// Values in the order written; a reading stream is made from a writing one's ToArray().
public class PhotonStream {
	readonly Queue<object> data;
	public bool isWriting { get; private set; }

	public PhotonStream(bool write, object[] incomingData = null) {
		isWriting = write;
		data = new Queue<object>(incomingData ?? new object[0]);
	}

	/// <summary>
	/// Neither SendNext nor ReceiveNext checks isWriting; PUN's stream logs an error when it is
	/// read while writing or written while reading.
	/// </summary>
	public void SendNext(object obj) {
		data.Enqueue(obj);
	}

	public object ReceiveNext() {
		return data.Dequeue();
	}

	public object[] ToArray() {
		return data.ToArray();
	}
}

namespace ExitGames.Client.Photon {
	// A missing key reads as null.
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public enum ReceiverGroup { Others, All, MasterClient }
}
