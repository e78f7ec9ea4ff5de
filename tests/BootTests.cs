/*
 * Checks the start-up of the player host. The config file is written before the title scene loads,
 * and a second start reads the saved config back. Each process run seeds Random differently, the
 * raw clock matches Unix time, and the snapshot keys write numbered PNG files into the working
 * folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BootTests
	{
		[Fact]
		public void BootWritesConfigAndLoadsTitleAfterTheFade()
		{
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 30");
			Assert.True(File.Exists(Path.Combine(dir, "config.dat")));
			// Thirty frames in, config.dat exists but the title scene is not loaded yet; it only
			// appears after the fade, by frame 120.
			Assert.DoesNotContain("Title_m", EngineHost.LoadedScenes());

			GameRun.Run("wait 90");
			Assert.Contains("Title_m", EngineHost.LoadedScenes());
			GameObject master = GameObject.Find("_Master");
			Assert.NotNull(master);
			Assert.Equal("DontDestroyOnLoad", EngineHost.SceneOf(master));
			Assert.Contains(EngineHost.AllGameObjects(), go => go.GetComponent<TitleManager>() != null);
		}

		[Fact]
		public void SecondStartReadsTheConfigTheFirstWrote()
		{
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 5");
			SaveDataManager.config_data.mSaveDataNum = 2;
			SaveDataManager.config_data.mLanguage = (int)ELanguage.EN;
			SaveDataManager.saveConfigData();

			// The in-memory config is reset first, so the values checked below can only come from
			// the file that the first start saved.
			SaveDataManager.initConfigData();
			GameRun.Start(dir, "wait 5");
			Assert.Equal(2, SaveDataManager.config_data.mSaveDataNum);
			Assert.Equal(ELanguage.EN, SequenceData.GetInstance().getLanguage());
		}

		[Fact]
		public void EachRunOfThePlayerSeedsRandomAfresh()
		{
			// 4階のセーブから続ける: その階は続けた時の Random で作られる
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 120");
			SaveDataManager.initScoreData();
			SaveDataManager.score_data.mProgress = ~0ul;
			SaveDataManager.score_data.mFloor = 4;
			SaveDataManager.saveScoreData();
			string script = Path.Combine(dir, "script.txt");
			File.WriteAllText(script, "wait 120\ntap 320 388\nwait 200\n");
			string[] maps = new string[2];
			for (int i = 0; i < 2; i++) {
				PlayerHost.Program.Main(new[] { "--data", dir, script });
				// The text after the floor header is taken as the map; two runs of the same script
				// from the same save must differ there.
				maps[i] = PlayerHost.ScreenPrint.Describe().Split("dungeon 0 floor 4")[1];
			}
			Assert.NotEqual(maps[0], maps[1]);
		}

		// 今の時刻は UTC の 1970 年からの秒数
		[Fact]
		public void CurrentRawTimeCountsSecondsSinceTheEpoch()
		{
			Assert.InRange(Util.GetCurrentRawTime() - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
		}

		[Fact]
		public void PrintOrCtrlPWritesTheNextSnapshotInTheWorkingFolder()
		{
			string dir = GameRun.NewDataDir();
			string cwd = Directory.GetCurrentDirectory();
			// The current directory belongs to the whole process, so finally restores it even when
			// an assert fails.
			Directory.SetCurrentDirectory(dir);
			try {
				GameRun.Start(dir, "wait 5", "key Print");
				Assert.True(File.Exists(Path.Combine(dir, "snapshot001.png")));
				GameRun.Run("key P");
				// Plain P without Control writes nothing, so the next snapshot is still numbered
				// 002.
				Assert.False(File.Exists(Path.Combine(dir, "snapshot002.png")));
				GameRun.Run("hold LeftControl", "key P", "release LeftControl");
				Assert.True(File.Exists(Path.Combine(dir, "snapshot002.png")));
			} finally {
				Directory.SetCurrentDirectory(cwd);
			}
		}
	}
}
