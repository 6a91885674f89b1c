// Stand-in for the multiplayer add-on's PhotonView and its base behaviours (Photon.MonoBehaviour, Photon.PunBehaviour).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour {
	public int viewID;
	// null for a scene object, which belongs to the master client.
	public PhotonPlayer owner;
	public object[] instantiationData;

	public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner.isLocal; } }

	internal void Set(int id, PhotonPlayer player, object[] data) {
		viewID = id;
		owner = player;
		instantiationData = data;
	}

	// Only the local client is in-process, so "others" reach nobody and the rest run here at once.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (!this || target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)) {
			return;
		}
		Run(methodName, parameters, PhotonNetwork.player);
	}

	// Runs the [PunRPC] method here, as the sender's call reaches this client.
	internal void Run(string methodName, object[] parameters, PhotonPlayer sender) {
		parameters = parameters ?? new object[0];
		var info = new PhotonMessageInfo(sender, Time.realtimeSinceStartup, this);
		bool found = false;
		foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (var m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (m.Name != methodName || !Attribute.IsDefined(m, typeof(PunRPC))) {
					continue;
				}
				var ps = m.GetParameters();
				var args = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? parameters.Append(info).ToArray() : parameters;
				if (ps.Length != args.Length || ps.Where((p, i) => args[i] == null ? p.ParameterType.IsValueType : !p.ParameterType.IsInstanceOfType(args[i])).Any()) {
					continue;
				}
				found = true;
				try {
					m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				} catch (Exception e) {
					Debug.LogException(e);
				}
				break;
			}
		}
		if (!found) {
			Debug.LogError("PhotonView.RPC: no [PunRPC] method " + methodName + " for these arguments on " + name);
		}
	}
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	public class PunBehaviour : MonoBehaviour { }
}
