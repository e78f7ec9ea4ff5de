/*
 * Checks dungeon floors as generated and as first entered. It tests walkability and whether the
 * exit and rooms can be reached, and whether the enemies and items match the floor's info row. It
 * also checks the day or night lights and BGM, continuing a saved slot on its own floor, and the
 * water plane surviving being remade. Last, DungeonCreator must give the same cells for the same
 * seed. The helpers walk the 60 by 50 cell grid with a breadth-first search from a start cell.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DungeonTests
	{
		static bool walkable(FloorData fd, Point2D p)
		{
			// Relies on the order of ECellType: every type whose value is below Wall counts as
			// walkable.
			return (int)fd.getCellTypeNWall(p.x, p.y) < (int)ECellType.Wall;
		}

		// 出口と全ての部屋の床に、歩いて行ける
		static void assertAllReachable(FloorData fd, Point2D from)
		{
			// Indexed [y, x] over 50 rows and 60 columns; a cell is marked seen when it is queued,
			// so each cell enters the queue once.
			bool[,] seen = new bool[50, 60];
			Queue<Point2D> queue = new Queue<Point2D>();
			queue.Enqueue(from);
			seen[from.y, from.x] = true;
			while (queue.Count > 0) {
				Point2D p = queue.Dequeue();
				foreach (Point2D d in new[] { new Point2D(1, 0), new Point2D(-1, 0), new Point2D(0, 1), new Point2D(0, -1) }) {
					Point2D n = p + d;
					if (walkable(fd, n) && !seen[n.y, n.x]) {
						seen[n.y, n.x] = true;
						queue.Enqueue(n);
					}
				}
			}
			Assert.True(seen[fd.getExit().y, fd.getExit().x]);
			for (int r = 0; r < fd.getRoomLength(); r++) {
				Rect2D room = fd.getRoomUnSafe(r);
				// Only the top-left cell of each room is checked, and it stands for the whole
				// room.
				Assert.True(seen[room.top, room.left], "room " + room + " unreachable");
			}
		}

		[Fact]
		public void StartBuildsTheFirstFloorAndWaitsForAkari()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			World world = GameRun.World();
			DungeonManager dm = world.getDungeonManager();
			FloorData fd = dm.getFloorData();
			Assert.Equal(0, dm.getDungeonID());
			Assert.Equal(1, dm.getFloor());

			// 新しいゲームは決まった種のフロアで、始まりの場面の後アカリは (24,33)
			Point2D akari = world.getAkari().getPosition();
			Assert.Equal(new Point2D(24, 33), akari);
			Assert.True(walkable(fd, akari));
			assertAllReachable(fd, akari);

			// 敵の数と種類は DungeonInfo の行から
			FloorInfo info = dm.getCurrentFloorInfo();
			Assert.Equal(info.EnemyNum, world.getCharaManager().getEnemyNum());
			for (int i = 0; i < world.getCharaManager().getEnemyNum(); i++) {
				Enemy enemy = world.getCharaManager().getEnemy(i);
				Assert.True(info.MainEnemy.Contains(enemy.getEnemyID()) || info.RareEnemy.Contains(enemy.getEnemyID()));
				Assert.True(walkable(fd, enemy.getPosition()));
			}
			Assert.True(world.getItemManager().getFloorItemNum() > 0);
			Assert.Equal(EObjType.Exit, world.getFloorObj(fd.getExit()).getType());

			// 昼の街: 太陽の光と昼の BGM、画面にはダンジョン名と階
			Assert.True(GameObject.Find("SunLight") != null);
			Assert.Null(GameObject.Find("MoonLight"));
			Assert.Contains("DungeonBGM00", CriAtom.PlayingCues());
			Assert.Contains("Text FloorName (320,1088): はじまりの迷宮 1階", PlayerHost.ScreenPrint.Describe());

			// 入力が無ければターンは進まず、例外も出ない
			GameRun.Run("wait 600");
			Assert.Equal(1, dm.getTurn());
			Assert.Equal(akari, world.getAkari().getPosition());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void SavedSlotContinuesOnItsOwnFloor()
		{
			string dir = GameRun.NewDataDir();
			GameRun.EnterDungeon(dir);
			FloorData first = GameRun.World().getDungeonManager().getFloorData();

			// The slot lives in its own new data folder and continues at floor 7, which its
			// FloorInfo gives as a night city, with the moon light and DungeonBGM01.
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = 1ul << (int)EScenarioID.FirstTutorial;
				SaveDataManager.score_data.mFloor = 7;
			});
			DungeonManager dm = GameRun.World().getDungeonManager();
			Assert.Equal(7, dm.getFloor());
			Assert.Equal(EFloorType.NightCity, dm.getCurrentFloorInfo().FloorType);
			Assert.Contains("DungeonBGM01", CriAtom.PlayingCues());
			Assert.True(GameObject.Find("MoonLight") != null);

			int differ = 0;
			for (int y = 0; y < 50; y++) {
				for (int x = 0; x < 60; x++) {
					differ += first.getCellType(x, y) != dm.getFloorData().getCellType(x, y) ? 1 : 0;
				}
			}
			// More than 100 of the 3000 cells must differ from the new game's floor 1, so the
			// continued floor is not a copy of it.
			Assert.True(differ > 100);
			assertAllReachable(dm.getFloorData(), GameRun.World().getAkari().getPosition());
		}

		// 池のフロア: 水のプレーンを消して同じフレームに作り直しても、フレームの後に水が残る
		[Fact]
		public void WaterPlaneMadeAgainInTheSameFrameStays()
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = ~0ul;
				SaveDataManager.score_data.mDungeonID = 2;
				SaveDataManager.score_data.mFloor = 21;
			});
			Assert.NotNull(GameObject.Find("WaterPlane(Clone)"));
			DungeonResource resource = GameRun.World().getDungeonManager().GetComponent<DungeonResource>();
			// createUnknownPlane(null) and createWaterPlane run in the same frame; once that frame
			// ends, the water clone must exist and there must be no unknown plane clone.
			resource.createUnknownPlane(null);
			resource.createWaterPlane(GameRun.World().getRootDungeon());
			GameRun.Run("wait 1");
			Assert.NotNull(GameObject.Find("WaterPlane(Clone)"));
			Assert.Null(GameObject.Find("UnknownPlane(Clone)"));
		}

		[Fact]
		public void CreatorGivesConnectedFloorsAndTheSameFloorForASeed()
		{
			DungeonCreator creator = new DungeonCreator();
			FloorData a, b;
			// Two calls with the same seed must give equal cell types at every one of the 3000
			// positions.
			creator.createFloor(out a, 3, EFloorType.DayCity, 0x30B);
			creator.createFloor(out b, 3, EFloorType.DayCity, 0x30B);
			for (int y = 0; y < 50; y++) {
				for (int x = 0; x < 60; x++) {
					Assert.Equal(a.getCellType(x, y), b.getCellType(x, y));
				}
			}
			Assert.True(walkable(a, new Point2D(46, 17)));

			// Seeding UnityEngine.Random makes the 80 unseeded floors below repeat on every run.
			Random.InitState(7);
			foreach (EFloorType type in new[] { EFloorType.DayCity, EFloorType.ClassRoom, EFloorType.UnknownFloor, EFloorType.DayLake }) {
				for (int n = 0; n < 20; n++) {
					FloorData fd;
					creator.createFloor(out fd, 1, type);
					Assert.InRange(fd.getRoomLength(), 2, 9);
					Point2D exit = fd.getExit();
					// The exit cell and the cell at y plus one must both be room cells, and every
					// room must be reachable from the exit.
					Assert.True(fd.isRoom(exit.x, exit.y) && fd.isRoom(exit.x, exit.y + 1));
					assertAllReachable(fd, exit);
					// 池のフロアの外は水、他は壁
					Assert.Equal(type == EFloorType.DayLake ? ECellType.Water : ECellType.Wall, fd.getCellType(0, 0));
				}
			}
		}
	}
}
