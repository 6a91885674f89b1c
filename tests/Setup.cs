using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty scene and empty player prefs, with every address that the game
/// names pointed at this machine.
/// </summary>
public abstract class GameTest : IDisposable {

	private static GameServer.Server server;

	[ModuleInitializer]
	internal static void PointAtThisMachine() {
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		IPv6Detection.ipv6Host = "::1";
		IPv6Detection.ipv4Host = "127.0.0.1";
	}

	protected GameTest() {
		Host.Reset();
		PlayerPrefs.DeleteAll();
	}

	public void Dispose() {
		Host.Reset();
	}

	/// <summary>
	/// The online services stand-in, started once on a free port.
	/// </summary>
	protected static GameServer.Server Server {
		get {
			if (server == null) {
				server = new GameServer.Server(GameServer.Server.FreePort());
				server.Start();
			}
			return server;
		}
	}
}
