// Start program: does Unity's part (frame loop, input commands, scene building) for the game's scripts.
using System;
using System.Collections.Generic;
using System.IO;

namespace PlayerHost
{
	public static class Program
	{
		// dotnet run --project Player [-- [--data DIR] [SCRIPT]]
		public static int Main(string[] args)
		{
			string data_dir = "SaveData";
			string script = null;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--data" && i + 1 < args.Length) {
					data_dir = args[++i];
				} else {
					script = args[i];
				}
			}
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			Game.Start(data_dir);
			// Unity は起動ごとに違う種で Random を始める (テストは Game.Start の決まった種のまま)
			UnityEngine.Random.InitState(Environment.TickCount);
			IEnumerable<string> lines = script != null ? File.ReadLines(script) : ReadStdin();
			foreach (string line in lines) {
				if (!Game.Run(line)) {
					break;
				}
			}
			return 0;
		}

		static IEnumerable<string> ReadStdin()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				yield return line;
			}
		}
	}
}
