using System;
using System.IO;
using PlayerHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// 起動プログラムと同じ手順でゲームを動かす
	public static class GameRun
	{
		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "akari-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static void Start(string dir, params string[] commands)
		{
			Game.Start(dir);
			Run(commands);
		}

		public static void Run(params string[] commands)
		{
			foreach (string c in commands) {
				Game.Run(c);
			}
		}
	}
}
