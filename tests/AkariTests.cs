using UnityEngine;
using Xunit;

namespace Tests
{
	public class AkariTests
	{
		static string tap(int dx, int dy, int distance = 250) { return GameRun.TapFromAkari(dx, dy, distance); }

		static int mapBlocks()
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(PlayerHost.ScreenPrint.Describe(), @"(\d+) x Image MapBlock\(Clone\): \(plain\) alpha 0.50");
			return int.Parse(m.Groups[1].Value);
		}

		static Magic crossMagic()
		{
			return new Magic().setup("クロス", 9, 4, EArea.CROSS, EGraphicType.FireBall, EElemental.Fire, 0);
		}

		[Fact]
		public void TapsMoveAkariOneCellAndTheWallStopsHer()
		{
			// 新しいゲームの階: 始まりの場面の後 (24,33)、右と上は床、下は壁
			GameRun.EnterDungeon(GameRun.NewDataDir());
			Akari akari = GameRun.World().getAkari();
			DungeonManager dm = GameRun.World().getDungeonManager();

			GameRun.Run(tap(1, 0), "wait 30");
			Assert.Equal(new Point2D(25, 33), akari.getPosition());
			Assert.Equal(2, dm.getTurn());
			GameRun.Run(tap(0, 1), "wait 30");
			Assert.Equal(new Point2D(25, 34), akari.getPosition());
			GameRun.Run(tap(-1, -1), "wait 30");
			Assert.Equal(new Point2D(24, 33), akari.getPosition());
			Assert.Equal(EDirec10.LeftBottom, akari.getDirec());
			Assert.Equal(4, dm.getTurn());

			GameRun.Run(tap(0, -1), "wait 30");
			Assert.Equal(new Point2D(24, 33), akari.getPosition());
			Assert.Equal(EDirec10.Bottom, akari.getDirec());
			Assert.Equal(4, dm.getTurn());

			// 遠くを長押しすると走る: 40 フレームで 4 マス以上。地図に見えたマスが増える
			int seen = mapBlocks();
			GameRun.Run(tap(-1, 0).Replace("tap", "press") + " 40");
			Assert.True(mapBlocks() > seen);
			Assert.InRange(akari.getPosition().x, 18, 20);
			Assert.Equal(4 + 24 - akari.getPosition().x, dm.getTurn());

			// カメラはアカリについて行き、地図には歩いた所が出ている
			Vector3 camera = GameObject.Find("AkariCameraBase").transform.position;
			Assert.InRange(camera.x, 18.5f, 21.5f);
			Assert.InRange(camera.z, 31.5f, 34.5f);

			// 画面の上を触るとHPボトル (HP 300 で3本) が出て、しばらくすると消える
			GameRun.Run("tap 320 1050");
			Assert.Contains("Image Bottle2", PlayerHost.ScreenPrint.Describe());
			Assert.DoesNotContain("Image Bottle3", PlayerHost.ScreenPrint.Describe());
			GameRun.Run("wait 150");
			Assert.DoesNotContain("Image Bottle", PlayerHost.ScreenPrint.Describe());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void HoldingFocusShowsTheSlotMagicAreaAsSheTurns()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mMagics.Add(crossMagic());
				SaveDataManager.score_data.mAkariMP = 20;
			});
			Assert.Contains("Text SubText (80,28): クロス 4", PlayerHost.ScreenPrint.Describe());

			// 下も右下も壁: 向きだけ変わる。フォーカスを押している時だけ範囲のパネルが出る (始まりの場面でもらった魔法は2番目)
			GameRun.Run(tap(0, -1), "wait 30");
			Assert.Equal(EDirec10.Bottom, GameRun.World().getAkari().getDirec());
			Assert.DoesNotContain("Panel", PlayerHost.ScreenPrint.Describe());
			GameRun.Run("hold Focus", tap(1, -1), "release Focus", "wait 30");
			Assert.Equal(EDirec10.RightBottom, GameRun.World().getAkari().getDirec());
			Assert.Matches(@"\d+ x Panel", PlayerHost.ScreenPrint.Describe());

			// 歩き出すとパネルは消える
			GameRun.Run(tap(1, 0), "wait 30");
			Assert.DoesNotContain("Panel", PlayerHost.ScreenPrint.Describe());

			// MP が減っていれば3ターンごとに1戻り、その分HPが減る
			GameRun.Run(tap(0, 1), "wait 30", tap(1, 0), "wait 30");
			BasicStatus status = GameRun.World().getAkari().getStatus();
			Assert.Equal(21, status.MP);
			Assert.True(status.HP < 300f);
			Assert.Contains("Text Status (320,1048): Lv1  MP 21/40  0G", PlayerHost.ScreenPrint.Describe());
		}

		[Fact]
		public void TappingACharacterTurnsHerAndAFriendSwapsPlaces()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			World world = GameRun.World();
			Akari akari = world.getAkari();
			Enemy friend = world.getCharaManager().createFriend(EEnemyID.Slime, new Point2D(25, 33));

			// 味方をタップすると向いて、味方はふきだしで話す
			Vector3 screen = Camera.main.WorldToScreenPoint(friend.getPosition().ToVec3());
			GameRun.Run("tap " + (int)screen.x + " " + (int)screen.y, "wait 10");
			Assert.Equal(EDirec10.Right, akari.getDirec());
			Assert.Equal(new Point2D(24, 33), akari.getPosition());
			Assert.Contains("Text Text (", PlayerHost.ScreenPrint.Describe());

			// 味方の向こうを触って歩くと入れ替わる
			GameRun.Run("wait 30", tap(1, 0, 300), "wait 30");
			Assert.Equal(new Point2D(25, 33), akari.getPosition());
			Assert.Equal(new Point2D(24, 33), friend.getPosition());
		}
	}
}
