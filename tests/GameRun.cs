/*
 * Drives the game inside tests the way the launcher does: Start points Console output at a fresh
 * buffer, calls Game.Start on a data directory, then feeds command strings one by one to Game.Run.
 * The other helpers walk through the title and opening scenario, or turn screen positions into tap
 * commands. Test classes share this static buffer and the one running game, so the assembly
 * attribute makes them run one at a time.
 */
using System;
using System.IO;
using PlayerHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// 起動プログラムと同じ手順でゲームを動かす
	public static class GameRun
	{
		/// <summary>
		/// Replaced on every Start, so Output only holds text written since the latest start.
		/// </summary>
		static StringWriter sOutput = new StringWriter();

		// 起動してからゲームが書いたもの (例外の報告もここに出る)
		public static string Output { get { return sOutput.ToString(); } }

		public static string NewDataDir()
		{
			// The GUID in "N" format is 32 hex digits with no dashes, so each call gives a new
			// empty directory and no test sees another test's save files.
			string dir = Path.Combine(Path.GetTempPath(), "akari-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static void Start(string dir, params string[] commands)
		{
			sOutput = new StringWriter();
			// Redirected before Game.Start so that startup messages are captured too.
			Console.SetOut(sOutput);
			Game.Start(dir);
			Run(commands);
		}

		public static void Run(params string[] commands)
		{
			foreach (string c in commands) {
				Game.Run(c);
			}
		}

		// タイトルで START を押してダンジョンに入る (新しいゲームは始まりの場面をタップで送る)
		public static void EnterDungeon(string dir)
		{
			Start(dir, "wait 120", "tap 320 388", "wait 200");
			SkipScenario();
		}

		public static void SkipScenario()
		{
			// At most 40 taps, so a scenario that never ends cannot hang the test; the scenario
			// check runs again after each tap and wait.
			for (int i = 0; i < 40 && World().getUIManager().getScenarioManager().isInScenario(); i++) {
				Run("tap 320 600", "wait 40");
			}
		}

		// セーブスロットを書いてからタイトルを出し直す (タイトルのテストと同じ手順)
		public static void StartFromSlot(string dir, Action edit)
		{
			// edit runs between initScoreData and saveScoreData, so the lambda fills a reset slot
			// that is written to disk before START is tapped.
			Start(dir, "wait 120");
			SaveDataManager.initScoreData();
			edit();
			SaveDataManager.saveScoreData();
			Run("tap 320 388", "wait 200");
			SkipScenario();
		}

		// 画面に見えているアカリから (dx,dy) の向きに distance 画素の所をタップ
		public static string TapFromAkari(int dx, int dy, int distance = 250)
		{
			// WorldToScreenPoint gives pixel coordinates; for example, Akari at (320, 600) with dx
			// 1, dy 0 and distance 250 gives "tap 570 600".
			Vector3 akari = Camera.main.WorldToScreenPoint(World().getAkari().getPositionDirect());
			return "tap " + (int)(akari.x + distance * dx) + " " + (int)(akari.y + distance * dy);
		}

		// 出ている選択肢の i 番目をタップ
		public static string TapAnswer(int i)
		{
			// i builds names such as Answer00 or Answer02; the object's position is used as the
			// tap point, cut to whole pixels.
			Vector3 p = GameObject.Find("Answer0" + i).transform.position;
			return "tap " + (int)p.x + " " + (int)p.y;
		}

		public static World World()
		{
			// Looked up by name on each call, so callers always get the World that belongs to the
			// latest Start.
			return GameObject.Find("World").GetComponent<World>();
		}
	}
}
