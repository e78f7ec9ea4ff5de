/*
 * Drives the game through GameRun scripts and checks which cues CriAtom reports as playing and
 * which cue sheets it holds loaded. It covers footsteps and hits in the dungeon, the BGM change on
 * a new floor, the boss and village BGM, and the title menu taps. Each Assert.Equal compares whole
 * arrays, so both the order and the count of cues matter.
 */
using Xunit;

namespace Tests
{
	public class AudioTests
	{
		[Fact]
		public void FloorsStepsAndHitsPlayTheirSoundsAndTheOldSheetGoesAfterThreeSeconds()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			World world = GameRun.World();
			Assert.Equal(new[] { "DungeonBGM00" }, CriAtom.CueSheets());
			// テュートリアルは済んだことにする
			world.doneProgress((ulong)EFlagDepot.AttackTutorial | (ulong)EProgressCode.COMMON_AFTER_TUTORIAL | (ulong)EProgressCode.COMMON_AFTER_TUTORIAL2);

			// 歩くと足音が交互に鳴り、隣の敵に殴られると打撃音
			world.getCharaManager().createEnemy(EEnemyID.Angora, new Point2D(26, 33));
			GameRun.Run("wait 60");
			GameRun.Run(GameRun.TapFromAkari(1, 0, 130), "wait 10");
			// Ten frames after the tap only the first footstep has started; twenty more bring the
			// second footstep and both hit cues from the Angora placed beside her path.
			Assert.Equal(new[] { "DungeonBGM00", "Footstep2" }, CriAtom.PlayingCues());
			GameRun.Run("wait 20");
			Assert.Equal(new[] { "DungeonBGM00", "Footstep2", "Footstep", "Hit", "Hit2" }, CriAtom.PlayingCues());

			// 夕方の階へ: 夕方の BGM。昼の BGM は 2 秒で消え、そのキューシートは 3 秒後に外れる
			world.getDungeonManager().enterNextFloor(4);
			GameRun.Run("wait 61");
			Assert.Equal(new[] { "DungeonBGM00", "DungeonBGM02" }, CriAtom.PlayingCues());
			GameRun.Run("wait 120");
			Assert.Equal(new[] { "DungeonBGM02" }, CriAtom.PlayingCues());
			// The day BGM has stopped by now but its sheet is still loaded; sixty more frames
			// remove it, and the screen text then lists only the evening sheet.
			Assert.Equal(new[] { "DungeonBGM00", "DungeonBGM02" }, CriAtom.CueSheets());
			GameRun.Run("wait 60");
			Assert.Equal(new[] { "DungeonBGM02" }, CriAtom.CueSheets());
			Assert.Contains("cue sheets: DungeonBGM02", PlayerHost.ScreenPrint.Describe());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void BossAndVillageBGMComeFromTheirOwnSheets()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			AudioManager audio = GameRun.World().getAudio();
			audio.startBGM(EBGMID.DungeonBoss);
			audio.startBGM(EBGMID.Village);
			// Each startBGM adds its own sheet, and the sheets are listed in the order they were
			// added, after the day BGM's sheet.
			Assert.Equal(new[] { "DungeonBGM00", "BossBGM00", "VillageBGM" }, CriAtom.CueSheets());
			GameRun.Run("wait 120");
			Assert.Equal(new[] { "VillageBGM" }, CriAtom.PlayingCues());
		}

		[Fact]
		public void TitleMenuTapsPlayDecideSelectCancel()
		{
			GameRun.Start(GameRun.NewDataDir(), "wait 120", TitleTests.row(3, 1), "wait 2");
			Assert.Equal(new[] { "Decide" }, CriAtom.PlayingCues());
			GameRun.Run("wait 60", TitleTests.row(5, 3), "wait 2");
			Assert.Equal(new[] { "Select" }, CriAtom.PlayingCues());
			GameRun.Run("wait 60", TitleTests.row(5, 4), "wait 2");
			Assert.Equal(new[] { "Cancel" }, CriAtom.PlayingCues());
		}
	}
}
