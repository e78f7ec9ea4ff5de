/*
 * Drives the title scene through scripted taps and waits, then checks what it shows and stores:
 * the menu text, the logo sprite, the language and save slot, delete-mode file handling, the
 * Korean download and its fallback, scene changes and menu input. Each test starts on a fresh data
 * directory. Calling SaveDataManager.initConfigData and then GameRun.Start again on the same
 * directory checks that settings survive a restart. Taps are placed with row(rows, index), so each
 * one depends on how many rows the current menu has.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class TitleTests
	{
		// 行の y 座標 (TitleManager: 基準 288 + 100 * 行数 / 2 から 100 px ずつ)
		internal static string row(int rows, int index) { return "tap 320 " + (288 + 50 * rows - 100 * index - 50); }

		static string[] menu()
		{
			// Each menu row is one line of the MenuText label; trimming lets the rows compare as
			// plain strings.
			return GameObject.Find("MenuText").GetComponent<Text>().text.Split('\n').Select(s => s.Trim()).ToArray();
		}

		static Sprite logo() { return GameObject.Find("TitleLogo").GetComponent<Image>().sprite; }

		[Fact]
		public void MenuPicksLanguageAndSaveSlot()
		{
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 120");
			Assert.Equal(new[] { "START", "LANGUAGE: 日本語", "SAVE DATA: 01" }, menu());
			Assert.Equal("TitleLogo", logo().name);

			// Row 1 of the three-row main menu opens a five-row list, so the next tap uses row(5,
			// 1) to pick English.
			GameRun.Run(row(3, 1), "wait 40");
			Assert.Equal(new[] { "日本語", "English", "Français", "NEXT", "CANCEL" }, menu());
			Assert.Contains("Text MenuText (320,388): English", PlayerHost.ScreenPrint.Describe());
			GameRun.Run(row(5, 1), "wait 40");
			Assert.Equal(ELanguage.EN, SequenceData.GetInstance().getLanguage());
			Assert.Equal("LANGUAGE: English", menu()[1]);
			Assert.Equal("TitleLogo_en", logo().name);

			// SAVE DATA also opens a five-row list; its row 1 becomes slot 02.
			GameRun.Run(row(3, 2), "wait 40", row(5, 1), "wait 40");
			Assert.Equal("SAVE DATA: 02", menu()[2]);

			// Clearing the in-memory config first means the values read after the restart must
			// come from what was saved in dir; mSaveDataNum 1 shows as slot 02.
			SaveDataManager.initConfigData();
			GameRun.Start(dir, "wait 120");
			Assert.Equal(1, SaveDataManager.config_data.mSaveDataNum);
			Assert.Equal(new[] { "START", "LANGUAGE: English", "SAVE DATA: 02" }, menu());
		}

		[Fact]
		public void DeleteModeAsksFirstAndResetsOnlyOnYes()
		{
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 120");
			// Writes score data with 500 money to slot index 2 (score02.dat, listed as DELETE DATA
			// 03), then switches back to index 0 so the slot to delete is not the current one.
			SaveDataManager.config_data.mSaveDataNum = 2;
			SaveDataManager.initScoreData();
			SaveDataManager.score_data.mMoney = 500;
			SaveDataManager.saveScoreData();
			SaveDataManager.config_data.mSaveDataNum = 0;
			string save = Path.Combine(dir, "score02.dat");
			byte[] before = File.ReadAllBytes(save);

			// SAVE DATA -> DELETE MODE -> DELETE DATA 03 -> NO
			GameRun.Run(row(3, 2), "wait 40", row(5, 3), "wait 40", row(4, 2), "wait 40");
			// The prompt has three rows; row(3, 2) answers NO, so the file must stay
			// byte-identical and the menu returns to the delete list.
			Assert.Equal("REALLY?", menu()[0]);
			GameRun.Run(row(3, 2), "wait 40");
			Assert.Equal(before, File.ReadAllBytes(save));
			Assert.Equal("DELETE DATA 01", menu()[0]);

			// もう一度 -> YES
			GameRun.Run(row(4, 2), "wait 40", row(3, 1), "wait 40");
			// After YES, the old bytes are kept next to the slot as score02.dat.bak.
			Assert.Equal(before, File.ReadAllBytes(save + ".bak"));
			// The -1 sentinel makes sure the 0 checked next comes from loadScoreData and not from
			// the value left in memory.
			SaveDataManager.score_data.mMoney = -1;
			SaveDataManager.loadScoreData();
			Assert.Equal(0, SaveDataManager.score_data.mMoney);
		}

		[Fact]
		public void KoreanComesFromTheBundleAndStaysAfterRestart()
		{
			string dir = GameRun.NewDataDir();
			// Row 3 of the language list leads to a second list whose row 0 is 한국어; picking it
			// gets a longer wait of 60.
			GameRun.Start(dir, "wait 120", row(3, 1), "wait 40", row(5, 3), "wait 40");
			Assert.Equal("한국어", menu()[0]);
			GameRun.Run(row(5, 0), "wait 60");
			SequenceData data = SequenceData.GetInstance();
			Assert.Equal(ELanguage.KO, data.getLanguage());
			Assert.Equal("font_ko", data.getAltFont().name);
			Assert.Equal("name_ko_06", data.getAltSprite(6).name);
			Assert.Equal("logo_ko", logo().name);

			// The restart on the same directory must bring back Korean, its logo and the menu
			// label without picking it again.
			SaveDataManager.initConfigData();
			GameRun.Start(dir, "wait 120");
			Assert.Equal(ELanguage.KO, SequenceData.GetInstance().getLanguage());
			Assert.Equal("logo_ko", logo().name);
			Assert.Equal("LANGUAGE: 한국어", menu()[1]);

			// ダンジョンの文字 (始まりの場面の文) は代替フォント
			GameRun.Run(row(3, 0), "wait 100");
			// Row 0 is START; the intro text inside the dungeon must also use the alternate font.
			Assert.Equal("font_ko", GameObject.Find("IntroScreen(Clone)/Text").GetComponent<Text>().font.name);
		}

		[Fact]
		public void KoreanFallsBackToEnglishWhenTheDownloadFails()
		{
			GameRun.Start(GameRun.NewDataDir(), "wait 120");
			// Downloads fail before Korean is picked, so the choice must end as English in both
			// SequenceData and the stored config, with no exception in the output.
			EngineHost.FailDownloads("no network");
			GameRun.Run(row(3, 1), "wait 40", row(5, 3), "wait 40", row(5, 0), "wait 60");
			Assert.Equal(ELanguage.EN, SequenceData.GetInstance().getLanguage());
			Assert.Equal((int)ELanguage.EN, SaveDataManager.config_data.mLanguage);
			Assert.Equal("LANGUAGE: English", menu()[1]);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void FrenchAndChineseOnlyBeep()
		{
			string dir = GameRun.NewDataDir();
			// The short wait of 5 catches the Beep cue while it is still playing after French is
			// tapped.
			GameRun.Start(dir, "wait 120", row(3, 1), "wait 40", row(5, 2), "wait 5");
			Assert.Contains("Beep", CriAtom.PlayingCues());
			// The second page is reached as for Korean and its row 1 is tapped; the language stays
			// JP, stored as 0.
			GameRun.Run("wait 40", row(3, 1), "wait 40", row(5, 3), "wait 40", row(5, 1), "wait 40");
			Assert.Equal(ELanguage.JP, SequenceData.GetInstance().getLanguage());
			Assert.Equal(0, SaveDataManager.config_data.mLanguage);
		}

		[Fact]
		public void StartEntersTheDungeonAndEscapeQuits()
		{
			// After 20 waits Title_m is still loaded; after 80 more, Dungeon_m has replaced it.
			GameRun.Start(GameRun.NewDataDir(), "wait 120", row(3, 0), "wait 20");
			Assert.Contains("Title_m", EngineHost.LoadedScenes());
			GameRun.Run("wait 80");
			Assert.Contains("Dungeon_m", EngineHost.LoadedScenes());
			Assert.DoesNotContain("Title_m", EngineHost.LoadedScenes());

			// A separate fresh run checks that Escape on the title asks the engine to quit.
			GameRun.Start(GameRun.NewDataDir(), "wait 120", "key Escape");
			Assert.True(EngineHost.QuitRequested);
		}

		// キーコンフィグの入力: 決定とキャンセルのボタンが届き、入れ替えもきく
		[Fact]
		public void MenuInputTakesDecideAndCancel()
		{
			GameRun.Start(GameRun.NewDataDir(), "wait 120");
			UIMenuInput input = new UIMenuInput();
			GameRun.Run("button Decide");
			// Queries are read only after update(), which runs once after the button press and
			// again after the inverse setting changes.
			input.update();
			Assert.True(input.isDecide() && input.holdDecide());
			Assert.False(input.isCancel());
			// With inversion on, the same held Decide button reads as cancel and no longer as
			// decide.
			input.setInverseDecide(true);
			input.update();
			Assert.True(input.isCancel() && input.holdCancel());
			Assert.False(input.isDecide());
		}
	}
}
