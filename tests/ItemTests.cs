/*
 * Plays item, floor-object and exit features by tapping the real screen, then checks Akari, the
 * world and the save. Each test starts from a new directory and seeds the save slot through
 * GameRun.StartFromSlot. It then sends menu taps built from row, the answer constants and toward,
 * with waits after each tap so animations and turns finish before the asserts. freeNeighbor finds
 * empty cells, so items, mines and enemies can be placed next to Akari on a floor that was
 * generated at random.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ItemTests
	{
		// メニューの行と選択肢 (4つなら上から 665, 600, 535, 470 / 2つならはい 600, いいえ 535)
		static string row(int i) { return "tap 320 " + (868 - 70 * i); }
		const string cAnswer0 = "tap 320 665", cAnswer1 = "tap 320 600", cAnswer2 = "tap 320 535";

		// アカリから見た隣のマスをタップ
		static string toward(Point2D from, Point2D to) { return GameRun.TapFromAkari(to.x - from.x, to.y - from.y, 130); }

		// チュートリアルは済み、持ち物はにぼし・ミルク・鉄のクロス
		static Akari startWithItems(string dir, int mp = 10)
		{
			GameRun.StartFromSlot(dir, () => {
				// All 64 bits set, so every progress flag counts as done.
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mAkariMP = mp;
				foreach (EItemID id in new[] { EItemID.Niboshi, EItemID.Milk, EItemID.IronCross }) {
					SaveDataManager.score_data.mItems.Add(new ItemScore(id, null));
				}
			});
			// Fetched after the start, so this is the Akari loaded from the seeded slot.
			return GameRun.World().getAkari();
		}

		static Point2D freeNeighbor(World world, Point2D pos)
		{
			// Tries the directions in enum order from LeftBottom to TopRight and returns the first
			// cell with no character, no item and no floor object. Neutral is skipped. The same
			// layout always gives the same cell.
			for (EDirec10 d = EDirec10.LeftBottom; d <= EDirec10.TopRight; d++) {
				Point2D p = pos + GameUtil.GetHVFromEDirec(d);
				if (d != EDirec10.Neutral && !world.isAny(p) && !world.isOnItem(p) && world.getFloorObj(p) == null) {
					return p;
				}
			}
			// Throws instead of returning a busy cell, so a crowded spot fails the test at once.
			throw new System.Exception("no free cell around " + pos);
		}

		[Fact]
		public void MenuUsesEquipsAndDropsItems()
		{
			Akari akari = startWithItems(GameRun.NewDataDir());
			GameRun.Run("key Escape", "wait 5");
			Assert.Contains("Text MenuTitle (320,948): アイテム 1/1", PlayerHost.ScreenPrint.Describe());
			// The three seeded items are Niboshi, Milk and Iron Cross, in that order, so row(0),
			// row(1) and row(2) hold them.
			Assert.Equal(3, akari.getItemNum());

			// ミルクを飲む: MP が戻り、ターンが進む
			GameRun.Run(row(1), "wait 5", cAnswer0, "wait 60");
			Assert.Equal(40, akari.getStatus().MP);
			Assert.Equal(2, akari.getItemNum());
			Assert.Equal(2, GameRun.World().getDungeonManager().getTurn());
			Assert.False(GameRun.World().getUIManager().isMenuOpen());

			// クロスを装備してはずす
			GameRun.Run("key Escape", "wait 5", row(1), "wait 5", cAnswer0, "wait 30");
			Assert.Equal(EItemID.IronCross, akari.getEquipItem());
			Assert.Equal(10, akari.getStatus().Attack);
			GameRun.Run("key Escape", "wait 5");
			// A Row1 label that starts with "E " marks the equipped item.
			Assert.Contains("Text Row1 (320,798): E ", PlayerHost.ScreenPrint.Describe());
			GameRun.Run(row(1), "wait 5", cAnswer0, "wait 30");
			Assert.Equal(EItemID.Invalid, akari.getEquipItem());

			// にぼしを捨てると足元に置かれる
			int floor_items = GameRun.World().getItemManager().getFloorItemNum();
			// row(0) is the Niboshi, and the third choice drops it onto Akari's cell.
			GameRun.Run("key Escape", "wait 5", row(0), "wait 5", cAnswer2, "wait 60");
			Assert.Equal(1, akari.getItemNum());
			Assert.Equal(floor_items + 1, GameRun.World().getItemManager().getFloorItemNum());
			Assert.True(GameRun.World().isOnItem(akari.getPosition()));

			// 閉じる (下の段の真ん中) なら何も選ばれない
			GameRun.Run("key Escape", "wait 5", "tap 320 268", "wait 5");
			Assert.False(GameRun.World().getUIManager().isMenuOpen());
			Assert.Equal(-1, GameRun.World().getUIManager().getLastMenuSelected());
			// Checked last, so an exception logged during any earlier step fails the test.
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void SnacksHealInBottlesBadgesAreNotUsedAndADroppedCrossComesOff()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mAkariHP = 100;
				foreach (EItemID id in new[] { EItemID.HaramochiPotato, EItemID.IronCross, EItemID.MemoryBadge }) {
					SaveDataManager.score_data.mItems.Add(new ItemScore(id, null));
				}
			});
			Akari akari = GameRun.World().getAkari();

			// ポテトは値の本数だけ回復 (一本 = HP 100)
			GameRun.Run("key Escape", "wait 5", row(0), "wait 5", cAnswer0, "wait 5");
			// The regex accepts either line ending after "HP+1"; after the wait HP goes from the
			// seeded 100 to 200, one bottle.
			Assert.Matches(@": HP\+1\r?\n", PlayerHost.ScreenPrint.Describe());
			GameRun.Run("wait 60");
			Assert.Equal(200f, akari.getStatus().HP);

			// バッジには使うがない: 投げる・捨てる・やめる
			GameRun.Run("key Escape", "wait 5", row(1), "wait 5");
			Assert.Contains("Text SubText (320,633): 投げる", PlayerHost.ScreenPrint.Describe());
			// A regex over every SubText position makes sure the use choice appears nowhere, not
			// just at one spot.
			Assert.DoesNotMatch(@"Text SubText \(\d+,\d+\): 使う", PlayerHost.ScreenPrint.Describe());
			// The third choice cancels; the menu stays open, so the next row tap needs no Escape.
			GameRun.Run(GameRun.TapAnswer(2), "wait 30");

			// 装備したクロスを捨てるとはずれる (やめた後もメニューは開いたまま)
			GameRun.Run(row(0), "wait 5", cAnswer0, "wait 30");
			Assert.Equal(10, akari.getStatus().Attack);
			// Dropping the equipped cross takes it off, and Attack goes back from 10 to 3.
			GameRun.Run("key Escape", "wait 5", row(0), "wait 5", cAnswer2, "wait 60");
			Assert.Equal(EItemID.Invalid, akari.getEquipItem());
			Assert.Equal(3, akari.getStatus().Attack);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void MagicPageSwapsAndDropsAndPerfumesIdentifyAndGrow()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mMagics.Add(new Magic().setup("クロス", 9, 4, EArea.CROSS, EGraphicType.FireBall, EElemental.Fire, 0));
				SaveDataManager.score_data.mMagics.Add(new Magic().setup("ヒール", 20, 3, EArea.SELF, EGraphicType.Invalid, EElemental.Water, 0));
				foreach (EItemID id in new[] { EItemID.Milk, EItemID.WitchsPerfume, EItemID.SpellPerfume }) {
					SaveDataManager.score_data.mItems.Add(new ItemScore(id, null));
				}
			});
			Akari akari = GameRun.World().getAkari();

			// 題を触ると魔法のページ。入れかえは二つ目を選ぶまで開いたまま
			GameRun.Run("key Escape", "wait 5", "tap 320 948", "wait 5");
			Assert.Contains("Text MenuTitle (320,948): 魔法 1/1", PlayerHost.ScreenPrint.Describe());
			// row(0) picks クロス and cAnswer1 starts a swap; picking row(1) next moves ヒール into slot
			// 0.
			GameRun.Run(row(0), "wait 5", cAnswer1, "wait 30", row(1), "wait 5");
			Assert.Equal("ヒール", akari.getMagicSlot(0).mName);
			Assert.True(GameRun.World().getUIManager().isMenuOpen());
			// The third choice on row(1) drops クロス, which leaves one magic and an empty slot 1.
			GameRun.Run(row(1), "wait 5", cAnswer2, "wait 30");
			Assert.Equal(1, akari.getMagicNum());
			Assert.Null(akari.getMagicSlot(1));

			// 魔女の香水で選んだミルクを鑑定し、香水はなくなる
			GameRun.Run("key Escape", "wait 5", "tap 320 948", "wait 5", row(1), "wait 5", cAnswer0, "wait 30");
			Assert.Contains("Text MenuTitle (320,948): アイテム 1/1", PlayerHost.ScreenPrint.Describe());
			Assert.False(akari.isIndentified(EItemID.Milk));
			GameRun.Run(row(0), "wait 30");
			Assert.True(akari.isIndentified(EItemID.Milk));
			Assert.Equal(2, akari.getItemNum());
			Assert.False(akari.hasItem(EItemID.WitchsPerfume));

			// 呪文の香水で選んだ魔法が育つ
			GameRun.Run("key Escape", "wait 5", row(1), "wait 5", cAnswer0, "wait 30", row(0), "wait 30");
			Assert.Equal(2, akari.getMagic(0).mLevel);
			Assert.False(akari.hasItem(EItemID.SpellPerfume));
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void SteppingPicksUpHurtsOnTrapsAndThrowHitsAnEnemy()
		{
			Akari akari = startWithItems(GameRun.NewDataDir(), 30);
			World world = GameRun.World();

			// 隣の床のミルクを拾う
			Point2D start = akari.getPosition();
			Point2D next = freeNeighbor(world, start);
			// Put on the floor directly through the item manager, not by the floor generator.
			world.getItemManager().dropItem(world.getItemManager().createItem(EItemID.Milk), next);
			GameRun.Run(toward(start, next), "wait 40");
			Assert.Equal(next, akari.getPosition());
			// The three seeded items plus the picked-up Milk make 4.
			Assert.Equal(4, akari.getItemNum());
			Assert.False(world.isOnItem(next));
			Assert.Contains("ミルク", PlayerHost.ScreenPrint.Describe());

			// 地雷を踏むと MP が 10 減って地雷は消える
			Point2D mine = freeNeighbor(world, next);
			// The mine goes next to Akari's new cell, so the next step lands on it.
			world.getFloorObjManager().createFloorObj(EObjType.Mine, mine);
			int mp = akari.getStatus().MP;
			GameRun.Run(toward(next, mine), "wait 80");
			Assert.Equal(mp - 10, akari.getStatus().MP);
			Assert.Null(world.getFloorObj(mine));

			// 向いている方の敵にミルクを投げると当たって消える
			Point2D front = freeNeighbor(world, mine);
			Enemy enemy = world.getCharaManager().createEnemy(EEnemyID.Angora, front);
			// The facing is worked out from the mine cell, because that is where Akari stands
			// after the step.
			akari.changeDirec(GameUtil.GetEDirec10ToTarget(mine, front));
			int enemy_mp = enemy.getStatus().MP;
			// Halves the enemy's MP first, so a rise can be measured; for example, 31 drops to 16
			// (31 - 15), and the check after the throw needs more than 16.
			enemy.gainMP(-enemy_mp / 2, false);
			// The items are now Niboshi, Milk, Iron Cross and the picked-up Milk; row(1) is the
			// first Milk and the second choice throws it, which brings the count to 3.
			GameRun.Run("key Escape", "wait 5", row(1), "wait 5", cAnswer1, "wait 60");
			Assert.Equal(3, akari.getItemNum());
			Assert.True(enemy.getStatus().MP > enemy_mp - enemy_mp / 2);
			Assert.False(world.isOnItem(front));
		}

		[Fact]
		public void VolcanoFloorsHaveFireWallsThatBurnOnStepping()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mDungeonID = (int)EDungeonType.Volcano;
			});
			World world = GameRun.World();
			FloorObjManager objs = world.getFloorObjManager();
			// The loop stops at the first object of type Wall; if none is found, fire stays null
			// and fire.getPos() throws.
			Assert.True(objs.hasBurningWall());
			FloorObj fire = null;
			for (int i = 0; i < objs.getFloorObjNum() && fire == null; i++) {
				fire = objs.getFloorObjUnSafe(i).getType() == EObjType.Wall ? objs.getFloorObjUnSafe(i) : null;
			}
			Akari akari = world.getAkari();
			Point2D from = freeNeighbor(world, fire.getPos());
			// After setPos, the wait lets the move settle before the tap that steps onto the wall.
			akari.setPos(from);
			int mp = akari.getStatus().MP;
			GameRun.Run("wait 60");
			GameRun.Run(toward(from, fire.getPos()), "wait 80");
			Assert.Equal(fire.getPos(), akari.getPosition());
			// Stepping onto the burning wall costs 10 MP, the same as a mine.
			Assert.Equal(mp - 10, akari.getStatus().MP);
		}

		[Fact]
		public void ExitAsksAndYesGoesDownAndSaves()
		{
			string dir = GameRun.NewDataDir();
			Akari akari = startWithItems(dir);
			World world = GameRun.World();
			DungeonManager dm = world.getDungeonManager();
			Point2D exit = dm.getFloorData().getExit();
			Point2D from = freeNeighbor(world, exit);
			akari.setPos(from);
			GameRun.Run("wait 60");

			// まだ進まない: そのまま
			GameRun.Run(toward(from, exit), "wait 40");
			Assert.Contains("Text SubText (320,601): 次の階へ進む", PlayerHost.ScreenPrint.Describe());
			GameRun.Run(cAnswer2, "wait 60");
			Assert.Equal(1, dm.getFloor());

			// もう一度乗って、はい: 2階の新しいフロア、セーブされる
			GameRun.Run(toward(exit, from), "wait 40");
			GameRun.Run(toward(from, exit), "wait 40");
			GameRun.Run(cAnswer1, "wait 200");
			Assert.Equal(2, dm.getFloor());
			// A different exit cell shows that a new floor layout was made.
			Assert.NotEqual(exit, dm.getFloorData().getExit());
			// Reading the save again from disk shows the new floor, and the three seeded items,
			// were written.
			SaveDataManager.loadScoreData();
			Assert.Equal(2, SaveDataManager.score_data.mFloor);
			Assert.Equal(2, SaveDataManager.score_data.mMaxFloor);
			Assert.Equal(3, SaveDataManager.score_data.mItems.Count);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void TheEndPerfumeInASecretDungeonTakesAkariBackToTheVillageWithWhatSheBroughtIn()
		{
			// 村 (ダンジョン3の11階) のセーブを .sub に写し、隠しダンジョンの1階から始める
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mDungeonID = 3;
				SaveDataManager.score_data.mFloor = SaveDataManager.score_data.mMaxFloor = 11;
				SaveDataManager.score_data.mItems.Add(new ItemScore(EItemID.Milk, null));
				SaveDataManager.score_data.mItems.Add(new ItemScore(EItemID.OwariPerfume, null));
				// Saved and copied to .sub while the slot still holds dungeon 3 floor 11; the slot
				// then changes to the secret dungeon's floor 1 before StartFromSlot writes it.
				SaveDataManager.saveScoreData();
				SaveDataManager.copyCurrent2Subdata();
				SaveDataManager.score_data.mDungeonID = (int)EMySubDungeonList.DiamondCrevasse;
				SaveDataManager.score_data.mFloor = 1;
			});
			World world = GameRun.World();
			Akari akari = world.getAkari();

			// 中で拾った2つは香水より前に並ぶ
			Point2D from = akari.getPosition();
			for (int i = 0; i < 2; i++) {
				Point2D next = freeNeighbor(world, from);
				world.getItemManager().dropItem(world.getItemManager().createItem(EItemID.Niboshi), next);
				GameRun.Run(toward(from, next), "wait 40");
				from = next;
			}
			// Zero-based index: Milk is at 0 and the two picked-up Niboshi at 1 and 2, which puts
			// the perfume at 3.
			Assert.Equal(3, akari.findItem(EItemID.OwariPerfume));

			// 香水を使うと村へ戻り、持ち込んだ物だけが戻る
			GameRun.Run("key Escape", "wait 5", row(3), "wait 5", cAnswer0, "wait 200");
			Assert.True(world.isVillage());
			// Dungeon 3 comes back from the .sub copy, together with the Milk brought in; the
			// Niboshi picked up inside are not kept.
			Assert.Equal(3, world.getDungeonManager().getDungeonID());
			Assert.True(akari.hasItem(EItemID.Milk));
			Assert.False(akari.hasItem(EItemID.Niboshi));
			Assert.DoesNotContain("Exception", GameRun.Output);
		}
	}
}
