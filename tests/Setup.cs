using System;
using System.Collections.Generic;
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

	/// <summary>
	/// Exceptions the engine caught in scripts and logged during the current test.
	/// </summary>
	protected static List<string> exceptions = new List<string>();

	/// <summary>
	/// Every line the game logged during the current test.
	/// </summary>
	protected static List<string> log = new List<string>();

	[ModuleInitializer]
	internal static void PointAtThisMachine() {
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		IPv6Detection.ipv6Host = "::1";
		IPv6Detection.ipv4Host = "127.0.0.1";
		Application.logMessageReceived += (condition, stackTrace, type) => {
			lock (log) {
				log.Add(condition);
				if (type == LogType.Exception) {
					exceptions.Add(condition + "\n" + stackTrace);
				}
			}
		};
	}

	protected GameTest() {
		Host.Reset();
		PlayerPrefs.DeleteAll();
		exceptions.Clear();
		log.Clear();
	}

	public void Dispose() {
		string[] thrown = exceptions.ToArray();
		Host.Reset();
		Assert.Empty(thrown);
	}

	/// <summary>
	/// Builds the example's scene against the services stand-in and runs past the splash screen.
	/// </summary>
	protected static void StartGame() {
		GameScene.Build(Server.BaseUrl);
		Host.Run(3f);
	}

	/// <summary>
	/// What a button wired to the handler does.
	/// </summary>
	protected static void Press(string handler, params string[] args) {
		string result = GameScene.Press(handler, args);
		Assert.False(result.StartsWith("no ") || result.StartsWith("exception") || result.StartsWith("expected"), handler + ": " + result);
	}

	protected static MenuManager.Menus CurrentMenu {
		get { return MenuManager.Instance.CurrentMenu; }
	}

	protected static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static bool Logged(string text) {
		lock (log) {
			return log.Exists(line => line.Contains(text));
		}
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
