/*
 * Plays the new-game opening and the death sequence with taps, reading the screen description
 * after each step, then checks the saved or restarted state. Waits are long because the fades, cut
 * scenes and talk lines animate.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ScenarioTests
	{
		static string screen() { return PlayerHost.ScreenPrint.Describe(); }

		[Fact]
		public void NewGameOpeningTalksLineByLineEndsWithAHintAndIsKept()
		{
			string dir = GameRun.NewDataDir();
			GameRun.Start(dir, "wait 120", "tap 320 388", "wait 300");
			Scenario scenario = GameRun.World().getUIManager().getScenarioManager();
			Assert.True(scenario.isInScenario());
			Assert.Contains("Text Name (170,258): アカリ", screen());
			Assert.DoesNotContain("Text FloorName", screen());

			// 一行ずつ文字が出て、タッチで全部出る。次の行へは次のタッチで
			GameRun.Run("tap 320 600", "wait 3");
			UITalkDialogue talk = GameRun.World().getUIManager().getTalkDialogue();
			Assert.True(talk.isTalking());
			// The second tap shows the rest of the line, so talking stops while the scenario goes
			// on.
			GameRun.Run("tap 320 600", "wait 2");
			Assert.False(talk.isTalking());
			Assert.True(scenario.isInScenario());

			// 最後はヒントの OK ダイアログ (絵つき)
			for (int i = 0; i < 20 && !screen().Contains("Image DialogOK"); i++) {
				GameRun.Run("tap 320 600", "wait 60");
			}
			Assert.Contains("Image GraphicHint (320,718): hint_00", screen());
			// 開いている間に頼まれた別のダイアログは開かず、ヒントの閉じた知らせも残る
			GameRun.World().getUIManager().getDialogManager().openDialog(EDialogType.DialogInput, 2001, "x");
			GameRun.Run("tap 320 600", "wait 60");
			Assert.False(scenario.isInScenario());
			Assert.DoesNotContain("DialogOK", screen());
			Assert.Contains("Text FloorName", screen());
			Assert.Equal("ファイアボール", GameRun.World().getAkari().getMagicSlot(0).mName);

			// 終わった場面は進行フラグとしてセーブに残る
			SaveDataManager.loadScoreData();
			// The scenario's enum value is used as the bit index in the progress mask.
			Assert.True((SaveDataManager.score_data.mProgress & (1ul << (int)EScenarioID.FirstTutorial)) != 0);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void DeathShowsTheCutSceneTheScoreAndRestartsTheDungeon()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mFloor = 4;
				// A mine costs 10 MP in ItemTests, so stepping on it with 5 MP ends the run.
				SaveDataManager.score_data.mAkariMP = 5;
				SaveDataManager.score_data.mMoney = 100;
				SaveDataManager.score_data.mItems.Add(new ItemScore(EItemID.Milk, null));
			});
			World world = GameRun.World();
			Akari akari = world.getAkari();
			Point2D pos = akari.getPosition();
			Point2D next = world.findEmptyNeighbor(pos);
			world.getFloorObjManager().createFloorObj(EObjType.Mine, next);
			GameRun.Run(GameRun.TapFromAkari(next.x - pos.x, next.y - pos.y, 130), "wait 500");

			// 白く消えてからカットシーンと話
			Assert.Contains("Image SceneImage (320,568): CS_00", screen());
			Assert.Contains("Text Name (170,258): トラジディ", screen());
			GameRun.Run("tap 320 600", "wait 400");

			// 今回の成績: ダンジョン名と階
			string shown = screen();
			Assert.Contains("はじまりの迷宮", shown);
			Assert.Contains("4階", shown);

			// 共有ボタン (成績の下) は画面の写しと文を共有に渡す
			GameRun.Run("wait 100", "tap 320 188", "wait 60");
			Assert.Contains("Share: ", GameRun.Output);
			Assert.Contains("share_image.png", GameRun.Output);

			// 成績を触ると 1 階からやり直し: 持ち物はなくなり、お金は減り、MP は満タン
			GameRun.Run("tap 320 568", "wait 300");
			DungeonManager dm = world.getDungeonManager();
			Assert.Equal(1, dm.getFloor());
			// A HaramochiPotato, if held, is taken off the count, so it is the only item allowed
			// after the restart.
			Assert.Equal(0, akari.getItemNum() - (akari.hasItem(EItemID.HaramochiPotato) ? 1 : 0));
			// The seeded 100 drops to 80.
			Assert.Equal(80, akari.getMoney());
			Assert.Equal(akari.getStatus().MaxMP, akari.getStatus().MP);
			Assert.DoesNotContain("SceneImage", screen());
			// The fader must not be left fully opaque.
			Assert.DoesNotMatch(@"Fader: \(plain\) alpha 1", screen());
			Assert.Contains("Text FloorName (320,1088): はじまりの迷宮 1階", screen());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}
	}
}
