/*
 * Checks the Logger, the on-screen console and the PerformanceScaler headlessly. Private console
 * state is read through reflection. Log output is captured from the static
 * Application.logMessageReceived event, and the handler is removed in finally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DiagnosticsTests : GameTest {
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	public class Effect : MonoBehaviour { }

	static Logger MakeLogger(bool releaseMode) {
		var go = new GameObject("Logger");
		go.SetActive(false);
		Logger logger = go.AddComponent<Logger>();
		logger.android = true;
		logger.releaseMode = releaseMode;
		go.SetActive(true);
		return logger;
	}

	[Fact]
	public void LoggerEchoesToDebugOnlyInReleaseModeAndTheConsoleKeepsTheNewest20() {
		var seen = new List<(string, LogType)>();
		Application.LogCallback record = (c, s, t) => seen.Add((c, t));
		Application.logMessageReceived += record;
		try {
			Logger quiet = MakeLogger(false);
			Logger.Log("hidden");
			// A logger not in release mode must switch itself off and clear android, and then
			// Logger.Log reaches no log handler.
			Assert.False(quiet.enabled || quiet.android);
			Assert.Empty(seen);

			Logger logger = MakeLogger(true);
			OnGUIConsole console = new GameObject("Console").AddComponent<OnGUIConsole>();
			Host.Step();
			seen.Clear();
			Logger.Log("info");
			Logger.LogError("err");
			Logger.LogWarning("warn");
			Assert.True(logger.enabled && logger.android);
			Assert.Equal(new[] { ("info", LogType.Log), ("err", LogType.Error), ("warn", LogType.Warning) }, seen);

			for (int i = 0; i < 18; i++) {
				Debug.Log("m" + i);
			}
			// The console's private logs list is read by reflection. Of 3 + 18 messages only 20
			// remain, newest first, so "info", the oldest, has been dropped and "err" is the
			// oldest kept.
			List<string> kept = ((IList)typeof(OnGUIConsole).GetField("logs", Private).GetValue(console)).Cast<object>()
				.Select(e => (string)e.GetType().GetField("condition").GetValue(e)).ToList();
			Assert.Equal(20, kept.Count);
			Assert.Equal(new[] { "m17", "m16" }, kept.GetRange(0, 2));
			Assert.Equal(new[] { "warn", "err" }, kept.GetRange(18, 2));
			typeof(OnGUIConsole).GetMethod("OnGUI", Private).Invoke(console, null);
			Assert.Equal(Color.red, GUI.color);
		} finally {
			Application.logMessageReceived -= record;
		}
	}

	[Fact]
	public void PerformanceScalerDisablesTheFirstMatchingComponentPerCheckThenStops() {
		var effects = new GameObject("Effects");
		Effect cheap = effects.AddComponent<Effect>(), medium = effects.AddComponent<Effect>(), costly = effects.AddComponent<Effect>();
		var go = new GameObject("Scaler");
		go.SetActive(false);
		PerformanceScaler scaler = go.AddComponent<PerformanceScaler>();
		scaler.framesToAverage = 10;
		scaler.cyclesToCheck = 7;
		PerformanceScaler.PerformanceDowngrade At(MonoBehaviour m, int fps) => new PerformanceScaler.PerformanceDowngrade { monoBehaviour = m, fpsThreshold = fps };
		scaler.performanceDowngrades = new[] { At(cheap, 5), At(costly, 20), At(medium, 20) };
		go.SetActive(true);

		float old = Host.frameTime;
		// At 0.1 s a frame the average is 10 fps. That is below the threshold of 20 set for costly
		// and medium and above cheap's 5, so costly, the first match in list order, goes at one
		// check and medium at the next. The shared frame time is restored in finally.
		Host.frameTime = 0.1f;
		try {
			Host.Run(6f);
			Assert.Equal(10f, scaler.average, 0);
			Assert.True(!costly.enabled && medium.enabled);
			Host.Run(6f);
			Assert.False(medium.enabled);
			Host.Run(8f);
			// Once its check cycles are used up the scaler disables itself, and cheap is never
			// switched off.
			Assert.True(cheap.enabled && !scaler.enabled);
		} finally {
			Host.frameTime = old;
		}
	}
}
