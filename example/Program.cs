// The start's entry point: builds the scene, then runs paced frames while reading commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program {
	/// <summary>
	/// Arguments: [serverUrl] (else GAME_SERVER_URL, else http://127.0.0.1:8080/). One command per
	/// line; end of input quits once the queued commands have run.
	/// </summary>
	public static int Main(string[] args) {
		string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) {
			url = "http://127.0.0.1:8080/";
		}

		GameScene.Build(url);
		Console.WriteLine("scene built, server " + GameScene.serverUrl);

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				commands.Add(line);
			}
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (!GameScene.quitRequested) {
			string command;
			if (commands.TryTake(out command)) {
				string output = GameScene.Execute(command, true);
				if (output != null) {
					Console.WriteLine("> " + output.Replace("\n", "\n> "));
				}
			} else if (commands.IsCompleted) {
				break;
			} else {
				GameScene.Frame(true);
			}
		}
		return 0;
	}
}
