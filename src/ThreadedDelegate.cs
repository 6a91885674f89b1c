using System;
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.RocketBoy.Utilities;

/// <summary>
/// Runs actions on the main thread: after a delay, on the next frame, or every frame until they
/// return false. Actions queued from other threads wait in a thread-safe queue.
/// </summary>
public class ThreadedDelegate : MonoBehaviour {

	private class DelayedAction {
		public float time;
		public Action action;
		public UnityEngine.Object owner;
		public bool hasOwner;
		public bool realtime;
	}

	private static ThreadedDelegate mInstance;
	private static int mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
	private static ThreadSafeQueue<Action> queuedActions = new ThreadSafeQueue<Action>();
	private List<DelayedAction> delayedActions = new List<DelayedAction>();
	private List<Func<bool>> updateLoops = new List<Func<bool>>();

	private static ThreadedDelegate Instance {
		get {
			if (mInstance == null) {
				mInstance = new GameObject("ThreadedDelegate").AddComponent<ThreadedDelegate>();
			}
			return mInstance;
		}
	}

	public static void ExecuteDelayed(float seconds, Action action) {
		ExecuteDelayed(seconds, action, null, false);
	}

	/// <summary>
	/// An action with an owner is dropped once the owner is destroyed; realtime waits in unscaled
	/// time.
	/// </summary>
	public static void ExecuteDelayed(float seconds, Action action, UnityEngine.Object owner, bool realtime) {
		ExecuteNextFrame(() => {
			Instance.delayedActions.Add(new DelayedAction {
				time = (realtime ? Time.realtimeSinceStartup : Time.time) + seconds,
				action = action,
				owner = owner,
				hasOwner = owner != null,
				realtime = realtime
			});
		});
	}

	public static void ExecuteNextFrame(Action action) {
		queuedActions.EnqueueSafe(action);
		// The runner is made on the main thread; other threads' actions wait for it.
		if (mInstance == null && System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId) {
			mInstance = Instance;
		}
	}

	/// <summary>
	/// Calls loop every frame, starting with the next one, until it returns false.
	/// </summary>
	public static void ExecuteUpdateLoop(Func<bool> loop) {
		ExecuteNextFrame(() => Instance.updateLoops.Add(loop));
	}

	private void Update() {
		while (queuedActions.CountSafe > 0) {
			Run(queuedActions.DequeueSafe());
		}

		for (int i = 0; i < delayedActions.Count; i++) {
			DelayedAction delayed = delayedActions[i];
			if (delayed.hasOwner && delayed.owner == null) {
				delayedActions.RemoveAt(i--);
			} else if ((delayed.realtime ? Time.realtimeSinceStartup : Time.time) >= delayed.time) {
				delayedActions.RemoveAt(i--);
				Run(delayed.action);
			}
		}

		for (int i = 0; i < updateLoops.Count; i++) {
			Func<bool> loop = updateLoops[i];
			bool keep = false;
			try {
				keep = loop();
			} catch (Exception e) {
				Debug.LogException(e);
			}
			if (!keep) {
				updateLoops.RemoveAt(i--);
			}
		}
	}

	private void OnDestroy() {
		if (mInstance == this) {
			queuedActions.Clear();
		}
	}

	private static void Run(Action action) {
		try {
			action();
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}
}
