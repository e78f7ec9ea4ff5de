/*
 * Checks the save files on disk: carrying on from a saved floor, starting over when the file has
 * been tampered with, and merging a secret-dungeon copy back. Each test uses a new directory,
 * where score00.dat is written with .bak and .sub files beside it.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SaveTests
	{
		[Fact]
		public void NextStartContinuesOnTheSavedFloorWithTheSameAkari()
		{
			string dir = GameRun.NewDataDir();
			GameRun.EnterDungeon(dir);
			World world = GameRun.World();
			Akari akari = world.getAkari();
			akari.gainMoney(120);
			akari.levelUp();
			akari.addItem(world.getItemManager().createItem(EItemID.Milk));
			// Moves to floor 2; the wait lets the move and its save finish before the restart.
			world.getDungeonManager().enterNextFloor(-1, true);
			GameRun.Run("wait 200");

			// 終わって起動し直すと、同じ階・同じアカリから
			SaveDataManager.initScoreData();
			GameRun.EnterDungeon(dir);
			akari = GameRun.World().getAkari();
			Assert.Equal(2, GameRun.World().getDungeonManager().getFloor());
			Assert.Equal(2, akari.getStatus().Level);
			Assert.Equal(120, akari.getMoney());
			Assert.True(akari.hasItem(EItemID.Milk));
			// ファイアボール is the magic the opening scenario hands out.
			Assert.Equal("ファイアボール", akari.getMagic(0).mName);

			// 前のセーブは .bak に残る
			Assert.True(File.Exists(Path.Combine(dir, "score00.dat.bak")));
		}

		[Fact]
		public void BrokenScoreFileStartsANewGame()
		{
			string dir = GameRun.NewDataDir();
			GameRun.StartFromSlot(dir, () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mFloor = 6;
				SaveDataManager.score_data.mMoney = 500;
			});
			Assert.Equal(6, GameRun.World().getDungeonManager().getFloor());

			// 所持金のバイトを書き換えるとハッシュが合わない
			string path = Path.Combine(dir, "score00.dat");
			byte[] bytes = File.ReadAllBytes(path);
			// The offset adds up to 40; XOR with 0x7f changes that byte whatever its value.
			bytes[4 + 8 + 8 + 4 + 4 + 4 + 4 + 4 + 4] ^= 0x7f;
			File.WriteAllBytes(path, bytes);
			SaveDataManager.initScoreData();
			// Sent as raw commands rather than EnterDungeon, so the new game's opening is not
			// skipped.
			GameRun.Start(dir, "wait 120", "tap 320 388", "wait 200");
			Assert.Equal(1, GameRun.World().getDungeonManager().getFloor());
			Assert.Equal(0, GameRun.World().getAkari().getMoney());
			// The opening scenario running again shows that a new game was started.
			Assert.True(GameRun.World().getUIManager().getScenarioManager().isInScenario());
		}

		[Fact]
		public void SecretDungeonCopyComesBackWithItsBadgeAndProgress()
		{
			string dir = GameRun.NewDataDir();
			GameRun.EnterDungeon(dir);
			World world = GameRun.World();
			Akari akari = world.getAkari();
			akari.addItem(world.getItemManager().createItem(EItemID.Milk));
			// Writes the .sub copy while the Milk is held.
			world.createSubData((int)EMySubDungeonList.DiamondCrevasse);
			Assert.True(File.Exists(Path.Combine(dir, "score00.dat.sub")));

			// 隠しダンジョンの中: 持ち物を失い、バッジを得て、進行が進む
			world.getDungeonManager().setNewDungeon((int)EMySubDungeonList.DiamondCrevasse);
			akari.clearItem();
			akari.addItem(world.getItemManager().createItem(EItemID.BadgeReactor));
			world.doneProgress(EStoryFlag.Badge21);
			world.saveData(true);

			// The merge keeps the Milk from the copy and the badge and progress from inside, and
			// sets the dungeon ID back to 0; loading from disk then shows the badge was written.
			world.mergeSubData();
			Assert.Contains(SaveDataManager.score_data.mItems, i => i.id == EItemID.Milk);
			Assert.Contains(SaveDataManager.score_data.mItems, i => i.id == EItemID.BadgeReactor);
			Assert.True(world.checkProgress(EStoryFlag.Badge21));
			Assert.Equal(0, SaveDataManager.score_data.mDungeonID);
			SaveDataManager.loadScoreData();
			Assert.Contains(SaveDataManager.score_data.mItems, i => i.id == EItemID.BadgeReactor);
		}
	}
}
