/*
 * Runs the village floor (dungeon 1, floor 3) from a prepared save slot and checks each villager's
 * trade, Tragedy's presence and the exit dialog through scripted taps. startInVillage fills the
 * score data before the slot loads and returns the player character. talkTo then places her in
 * front of a villager and taps toward them to open the talk. Later steps tap answers, list rows
 * and the fixed next and close points, then check inventory, money, magic slots, saved fields and
 * what ScreenPrint describes.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class VillageTests
	{
		/// <summary>
		/// Fixed screen points for advancing and closing a talk window.
		/// </summary>
		const string cNext = "tap 320 600", cClose = "tap 320 268";
		/// <summary>
		/// List rows run downward from y 868 in 70-pixel steps: row(0) taps 868 and row(2) taps
		/// 728.
		/// </summary>
		static string row(int i) { return "tap 320 " + (868 - 70 * i); }
		static string answer(int i) { return GameRun.TapAnswer(i); }

		// 村 (ダンジョン1の3階): 人の前の場所に立ち、その人の方を向くと話が始まる
		static Akari startInVillage()
		{
			// The callback edits score data before the slot loads: ~0ul sets every progress flag,
			// Milk is the only item (inventory index 0), and slot 2 holds the third magic that
			// Nickname later turns into a magicite.
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mDungeonID = 1;
				SaveDataManager.score_data.mFloor = 3;
				SaveDataManager.score_data.mMaxFloor = 9;
				SaveDataManager.score_data.mMoney = 1000;
				SaveDataManager.score_data.mItems.Add(new ItemScore(EItemID.Milk, null));
				SaveDataManager.setReputation(ETalkCharacter.Greed, 1);
				SaveDataManager.setReputation(ETalkCharacter.Reactor, 40);
				SaveDataManager.setReputation(ETalkCharacter.Nickname, 10);
				SaveDataManager.setReputation(ETalkCharacter.Wanderer, 10);
				MagicGenerator generator = new MagicGenerator();
				generator.init(ELanguage.JP);
				SaveDataManager.score_data.mMagics.Add(generator.generateFromName("灼熱の火球"));
				SaveDataManager.score_data.mMagics.Add(generator.generateFromName("清流の津波"));
				SaveDataManager.score_data.mMagics.Add(generator.generateFromName("疾風の竜巻"));
			});
			return GameRun.World().getAkari();
		}

		static void talkTo(Akari akari, int x, int y, int dx, int dy)
		{
			// After setting her position and waiting 30, taps at distance 200 from her in
			// direction (dx, dy), then taps next once the talk has opened.
			akari.setPos(new Point2D(x, y));
			GameRun.Run("wait 30");
			GameRun.Run(GameRun.TapFromAkari(dx, dy, 200), "wait 60", cNext, "wait 30");
		}

		[Fact]
		public void GreedSellsAndBuysNicknameMakesAMagiciteReactorCombines()
		{
			Akari akari = startInVillage();
			Assert.Equal(EFloorType.VillageFloor, GameRun.World().getDungeonManager().getCurrentFloorInfo().FloorType);
			Assert.Contains("VillageBGM", CriAtom.PlayingCues());

			// グリード: 買うと所持金が減り、持ち物が増える。売ると半値
			talkTo(akari, 6, 8, -1, 1);
			Assert.Contains("Image MajoName (320,868): name_03", PlayerHost.ScreenPrint.Describe());
			// Answer 0 opens the buy list, whose title reads 買う.
			GameRun.Run(answer(0), "wait 30");
			Assert.Contains("Text MenuTitle (320,948): 買う", PlayerHost.ScreenPrint.Describe());
			GameRun.Run(row(0), "wait 30", cNext, "wait 30", cClose, "wait 30");
			// Two items means the Milk plus the one bought from row 0.
			Assert.Equal(2, akari.getItemNum());
			Assert.True(akari.getMoney() < 1000);
			int money = akari.getMoney();
			// The Milk's inventory index is the row to tap in the sell list.
			int milk = akari.findItem(EItemID.Milk);
			talkTo(akari, 6, 8, -1, 1);
			GameRun.Run(answer(1), "wait 30", row(milk), "wait 30", cNext, "wait 30", cClose, "wait 30");
			Assert.False(akari.hasItem(EItemID.Milk));
			Assert.Equal(money + 10, akari.getMoney());

			// ニックネーム: 100 ゴールドで三つ目の魔法 (風) を魔法石にする
			talkTo(akari, 6, 6, -1, 0);
			Assert.Contains("Image GoldNum(Clone)", PlayerHost.ScreenPrint.Describe());
			// Answer 1 lists magics; row 2 picks the third slot, which empties, leaving two
			// magics.
			GameRun.Run(answer(1), "wait 30", row(2), "wait 30", cNext, "wait 30");
			Assert.Equal(2, akari.getMagicNum());
			Assert.Null(akari.getMagicSlot(2));
			Assert.True(akari.hasItem(EItemID.GreenMagicite));
			Assert.Equal(money + 10 - 100, akari.getMoney());

			// リアクター: 二つの魔法を選んで組み合わせ、できた魔法の魔法石をもらう
			talkTo(akari, 13, 6, 0, 1);
			// Row 0 and then row 1 pick the two remaining magics; ParameterNum is shown before
			// answer 0 confirms the combination.
			GameRun.Run(answer(0), "wait 30", cNext, "wait 30", row(0), "wait 30", cNext, "wait 30", row(1), "wait 30", cNext, "wait 30");
			Assert.Contains("Text ParameterNum", PlayerHost.ScreenPrint.Describe());
			GameRun.Run(answer(0), "wait 120");
			// Both magics are used up, and the result may be either a red or a blue magicite.
			Assert.Equal(0, akari.getMagicNum());
			Assert.True(akari.hasItem(EItemID.RedMagicite) || akari.hasItem(EItemID.BlueMagicite));
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		// リアクター: 話を閉じてすぐ魔法を選んでも、次の話の窓は閉じない
		[Fact]
		public void ReactorTalksOnWhenAMagicIsPickedAtOnce()
		{
			Akari akari = startInVillage();
			talkTo(akari, 13, 6, 0, 1);
			// No wait between cNext and row(0): the magic is picked in the same step the talk
			// closes, yet the next talk window with FaceR must still be open.
			GameRun.Run(answer(0), "wait 30", cNext, row(0), "wait 30");
			Assert.Contains("Image FaceR", PlayerHost.ScreenPrint.Describe());
			Assert.True(GameRun.World().getUIManager().getTalkDialogue().isOpened());
		}

		// 出口のダイアログを開く間に強制で閉じると、開かずに村で動ける
		[Fact]
		public void TheExitDialogForcedShutWhileOpeningStaysShut()
		{
			Akari akari = startInVillage();
			akari.setPos(new Point2D(8, 2));
			GameRun.Run("wait 30", GameRun.TapFromAkari(0, -1, 150));
			UIDialogManager dialogs = GameRun.World().getUIManager().getDialogManager();
			// Waits one step at a time, at most 60 steps, until the dialog reports open, so the
			// forced close lands right at that point.
			for (int i = 0; i < 60 && !dialogs.isOpened(); i++) {
				GameRun.Run("wait 1");
			}
			dialogs.closeDialogForce();
			GameRun.Run("wait 60");
			Assert.False(dialogs.isOpened());
			Assert.DoesNotContain("DialogFloor", PlayerHost.ScreenPrint.Describe());
			// After the forced close, the player must not stay frozen.
			Assert.False(akari.isFreezed());
		}

		[Fact]
		public void TragedyTalksUnderHerNamePlate()
		{
			Akari akari = startInVillage();
			talkTo(akari, 8, 8, 0, 1);
			Assert.Contains("Image MajoName (320,868): name_01", PlayerHost.ScreenPrint.Describe());
			Assert.True(GameRun.World().getUIManager().getScenarioManager().isInScenario());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		// 神の選択の前に村に来て、そのあと選択してから村に戻るとトラジディが立っている
		[Fact]
		public void TragedyStandsOnTheNextVisitAfterGodChoice()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				// Every progress flag except GodChoice is set, so Tragedy is absent on the first
				// visit.
				SaveDataManager.score_data.mProgress = ~0ul & ~EStoryFlag.GodChoice;
				SaveDataManager.score_data.mDungeonID = 1;
				SaveDataManager.score_data.mFloor = 3;
			});
			Assert.Null(GameObject.Find("VillageBase(Clone)/Tragedy"));
			DungeonManager dm = GameRun.World().getDungeonManager();
			dm.enterNextFloor(4);
			GameRun.Run("wait 200");
			// GodChoice is marked while on floor 4, and Tragedy is checked only after floor 3 is
			// entered again.
			GameRun.World().doneProgress(EStoryFlag.GodChoice);
			dm.enterNextFloor(3);
			GameRun.Run("wait 200");
			Assert.True(GameRun.World().isVillage());
			Assert.NotNull(GameObject.Find("VillageBase(Clone)/Tragedy"));
		}

		[Fact]
		public void WandererKeepsAnItemAndTheExitAsksForAFloor()
		{
			Akari akari = startInVillage();
			talkTo(akari, 6, 4, -1, 0);
			// Milk is at row 0 because it is the only item; the deposit field stores its ID as an
			// int.
			GameRun.Run(answer(0), "wait 30", cNext, "wait 30", row(0), "wait 30", cNext, "wait 30");
			Assert.False(akari.hasItem(EItemID.Milk));
			Assert.Equal((int)EItemID.Milk, SaveDataManager.score_data.mDepositItem);

			// 出口: 階を選ぶダイアログ (8階から左で4つ戻して4階)、OK でその階へ
			akari.setPos(new Point2D(8, 2));
			GameRun.Run("wait 30");
			GameRun.Run(GameRun.TapFromAkari(0, -1, 150), "wait 60");
			Assert.Contains("Image DialogFloor(Clone)", PlayerHost.ScreenPrint.Describe());
			// The first tap is the left control, the second is OK, and the long wait lets the
			// floor change finish.
			GameRun.Run("tap 150 600", "wait 10", "tap 340 560", "wait 300");
			DungeonManager dm = GameRun.World().getDungeonManager();
			Assert.Equal(4, dm.getFloor());
			Assert.True(dm.isNormalFloor());
			Assert.False(GameRun.World().isVillage());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}
	}
}
