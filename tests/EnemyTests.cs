/*
 * Plays turns to check enemies and bosses: chasing, trading blows, the damage rules, buffs,
 * stealing, EXP and levels, and game over. It also covers friends, evolving, spawning, and boss
 * defeats that clear a dungeon. Most tests start from a slot built by startWithPunch and drive
 * Akari with the tap and flick constants, each followed by enough frames for a turn to finish.
 * Turns advance with Akari's actions, so the loops send the cast flick while she is idle and wait
 * 20 frames otherwise. An enemy tested as a bool turns false once destroyed, and that ends the
 * loops that fight it.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EnemyTests
	{
		// 画面の中央からの向きでタップ、左端の魔法石をはじく
		const string cRight = "tap 520 568", cLeft = "tap 120 568", cCast = "flick 100 100 100 400";
		/// <summary>
		/// Used as the whole progress value of the slot, so every other progress bit starts clear;
		/// an edit can OR more bits in, as the Teacher test does.
		/// </summary>
		const ulong cTutorialsDone = (ulong)(EFlagDepot.AttackTutorial | EFlagDepot.FocusTutorial | EFlagDepot.WeaknessTutorial);

		// 最初の階 (アカリは (22,33)) で、前の1マスを殴る魔法を持って始める
		static World startWithPunch(System.Action edit = null)
		{
			// The edit runs inside the slot setup after the punch is added, so it can change the
			// floor, dungeon, MP or level and can also reach the punch as mMagics[0].
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = cTutorialsDone;
				SaveDataManager.score_data.mMagics.Add(new Magic().setup("パンチ", 0, 2, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0));
				if (edit != null) {
					edit();
				}
			});
			// 最初の階なら始まりの場面の後 (24,33) から (22,33) へ
			if (SaveDataManager.score_data.mFloor == 1 && SaveDataManager.score_data.mDungeonID == 0) {
				GameRun.World().getAkari().setPos(new Point2D(22, 33));
				GameRun.Run("wait 60");
			}
			return GameRun.World();
		}

		[Fact]
		public void AnEnemyWalksToAkariHitsHerAndFallsToHerPunches()
		{
			World world = startWithPunch();
			Akari akari = world.getAkari();
			DungeonManager dm = world.getDungeonManager();
			int enemies = world.getCharaManager().getEnemyNum();
			Enemy angora = world.getCharaManager().createEnemy(EEnemyID.Angora, new Point2D(25, 33));

			// アカリが一歩ずつ動くと、アンゴラは追って隣に来る
			GameRun.Run(cRight, "wait 30");
			// Akari's step right takes her to (23,33), and the Angora closes in from (25,33) to
			// (24,33); her step back left leaves the two of them still adjacent.
			Assert.Equal(new Point2D(24, 33), angora.getPosition());
			GameRun.Run(cLeft, "wait 30");
			Assert.Equal(new Point2D(22, 33), akari.getPosition());
			Assert.Equal(new Point2D(23, 33), angora.getPosition());

			// 右を向く (アンゴラがいるので動かず、ターンも進まない)
			GameRun.Run(cRight, "wait 30");
			Assert.Equal(EDirec10.Right, akari.getDirec());
			Assert.Equal(new Point2D(22, 33), akari.getPosition());

			// 殴り合い: アカリは魔法の分 (2) と殴られた分 MP が減り (3ターン目で1戻る)、ログに両方のダメージ
			GameRun.Run(cCast, "wait 90");
			Assert.True(angora.getStatus().MP < 12);
			Assert.True(akari.getLastDamage() > 0);
			Assert.Equal(40 - 2 + 1 - akari.getLastDamage(), akari.getStatus().MP);
			Assert.Contains("アンゴラに", PlayerHost.ScreenPrint.Describe());
			Assert.Contains("アンゴラから", PlayerHost.ScreenPrint.Describe());

			for (int i = 0; i < 8 && angora; i++) {
				GameRun.Run(cCast, "wait 90");
			}
			Assert.False(angora);
			// The count matches the one taken before the Angora was created, so only the Angora
			// was removed; its defeat gives 1000 EXP, the same-level amount.
			Assert.Equal(enemies, world.getCharaManager().getEnemyNum());
			Assert.Equal(1, dm.getDefeatedEnemy());
			Assert.Equal(1000, akari.getStatus().EXP);
			Assert.Contains("アンゴラを倒した", PlayerHost.ScreenPrint.Describe());
			// 経験値の粒はアカリへ飛んで消える
			ParticleSystem orbs = GameObject.Find("EXPParticles(Clone)").GetComponent<ParticleSystem>();
			ParticleSystem.Particle[] orb = new ParticleSystem.Particle[1];
			orbs.GetParticles(orb);
			// Right after the kill the first orb is already within 0.1 units of Akari, and 140
			// frames later the system holds none.
			Assert.True((orb[0].position - akari.transform.position).magnitude < 0.1f);
			GameRun.Run("wait 140");
			Assert.Equal(0, orbs.particleCount);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void TheTeacherCastsAtAkariAndHerDefeatClearsTheDungeon()
		{
			// はじまりの迷宮 10階 (ボスの階)。パンチは目つぶし付き。センセイの初回の会話は済み
			World world = startWithPunch(() => {
				SaveDataManager.score_data.mProgress |= 1024ul;
				SaveDataManager.score_data.mFloor = 10;
				SaveDataManager.score_data.mMagics[0].addSpecial(ESpecial.Blind);
			});
			Akari akari = world.getAkari();
			Enemy teacher = world.getCharaManager().getEnemy(0);
			Assert.IsType<EnemyBossTeacher>(teacher);
			Assert.True(teacher.isBoss());
			Assert.Equal(new Point2D(8, 11), teacher.getPosition());
			Assert.Equal(new Point2D(8, 7), akari.getPosition());

			// カメラがボスを映し終えてから、上へ3歩: センセイは3ターン詠唱して氷を落とす
			GameRun.Run("wait 300", "tap 320 900", "wait 30");
			Assert.Equal(3, teacher.getCastingTime());
			// Together with the tap above, three taps at 320 900 move Akari toward larger y, from
			// (8,7) to (8,10) beside the Teacher at (8,11), while the cast counts down from 3 to
			// 1.
			GameRun.Run("tap 320 900", "wait 30", "tap 320 900", "wait 30");
			Assert.Equal(new Point2D(8, 10), akari.getPosition());
			Assert.Equal(1, teacher.getCastingTime());
			GameRun.Run(cCast, "wait 120");
			Assert.Equal(0, teacher.getCastingTime());
			Assert.Contains("センセイから", PlayerHost.ScreenPrint.Describe());

			// 目が見えない間だけダメージが通る。残り1にしてもう一度殴ると倒れてクリアへ
			Assert.True(teacher.isBuffed(EBuff.Blind));
			Assert.Equal(150, teacher.getStatus().MP);
			GameRun.Run(cCast, "wait 120");
			Assert.True(teacher.getStatus().MP < 150);
			// gainMP with 1 minus the current MP leaves exactly 1 MP, so the next punch defeats
			// her.
			teacher.gainMP(1 - teacher.getStatus().MP);
			GameRun.Run(cCast, "wait 90");
			Assert.Equal(0, world.getCharaManager().getEnemyNum());
			// After the boss falls, Akari and the slot's score data are both at level 2, and she
			// holds no items.
			Assert.Equal(2, akari.getStatus().Level);
			Assert.Equal(2, SaveDataManager.score_data.mAkariLevel);
			Assert.Equal(0, akari.getItemNum());
			GameRun.Run("wait 60");
			Assert.True(world.getUIManager().isWhite());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void EveryBossComesWithItsOwnClassAndActs()
		{
			World world = startWithPunch();
			CharaManager cm = world.getCharaManager();
			System.Type[] classes = { typeof(EnemyBossTeacher), typeof(EnemyBossCoacher), typeof(EnemyBossCupid), typeof(EnemyBossTragedy),
				typeof(EnemyBossReactor), typeof(EnemyBossGreed), typeof(EnemyMajoWanderer), typeof(EnemyBossNickname), typeof(EnemyBossTragedyZ),
				typeof(EnemyBossWanderer), typeof(EnemyBossTragedyT) };
			// Relies on EEnemyID listing Teacher through TragedyT in the same order as the classes
			// array, because the index is the id minus Teacher; eleven ids map onto eleven
			// classes.
			for (EEnemyID id = EEnemyID.Teacher; id <= EEnemyID.TragedyT; id++) {
				Enemy boss = cm.createEnemy(id, world.getDungeonManager().getEmptyPoint());
				Assert.IsType(classes[id - EEnemyID.Teacher], boss);
				// センセイからワンダラーまでがボス扱い (魔物に魔法が当たらない)
				Assert.Equal(id <= EEnemyID.Wanderer, boss.isBoss());
			}

			// 2ターンの間に皆が動く: コーチャーは1ターン詠唱して霧で画面を覆い、その時には目の前に十字
			bool fog = false, cross = false;
			// The screen description is checked after every step, so a fog or a cross seen at any
			// point counts.
			while (world.getDungeonManager().getTurn() < 3) {
				GameRun.Run(world.getAkari().isState(ECharaState.Idle) ? cCast : "wait 20");
				string screen = PlayerHost.ScreenPrint.Describe();
				fog |= screen.Contains("Image MagicScreen");
				cross |= screen.Contains("CrossLeft");
			}
			Assert.True(fog);
			Assert.True(cross);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void TheCoacherShowsTheAreaOfBothChargedAttacks()
		{
			World world = startWithPunch(() => { SaveDataManager.score_data.mAkariLevel = 99; SaveDataManager.score_data.mAkariMP = 400; });
			Enemy coacher = world.getCharaManager().createEnemy(EEnemyID.Coacher, new Point2D(25, 33));

			// アカリはレベル99で雷に耐える。詠唱の残りが 1 か 2 のターンには、2回続く攻撃のどちらでも範囲のパネルが出ている
			int shown = 0, hidden = 0;
			// The loop stops at turn 12 or after 400 steps, whichever comes first.
			for (int i = 0; i < 400 && world.getDungeonManager().getTurn() < 12; i++) {
				GameRun.Run(world.getAkari().isState(ECharaState.Idle) ? cCast : "wait 20");
				if (coacher.getCastingTime() == 1 || coacher.getCastingTime() == 2) {
					// Every check made while the cast has 1 or 2 turns left must find a Panel on
					// screen; a single miss fails the test.
					if (PlayerHost.ScreenPrint.Describe().Contains("Panel")) { shown++; } else { hidden++; }
				}
			}
			Assert.True(shown > 0);
			Assert.Equal(0, hidden);
		}

		static Magic magic(int power, EElemental element)
		{
			return new Magic().setup("テスト", power, 0, EArea.AREA1, EGraphicType.FireBall, element, 0);
		}

		[Fact]
		public void DamageFollowsDefenseElementsAndGuards()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			World world = GameRun.World();
			Akari akari = world.getAkari();
			CharaManager cm = world.getCharaManager();
			Enemy angora = cm.createEnemy(EEnemyID.Angora, world.getDungeonManager().getEmptyPoint());
			Enemy bird = cm.createEnemy(EEnemyID.BenitenguDori, world.getDungeonManager().getEmptyPoint());

			// アカリの魔法 20 (レベル1で 1.01 倍、乱数は ±1 割): アンゴラは火に弱い (1.2～2倍)、水は素通し
			angora.dealDamage(akari, magic(20, EElemental.Fire));
			// Worked bounds: 20 × 1.01 with ±10% gives about 18.2 to 22.2, and the fire weakness
			// of 1.2 to 2 times stretches that to about 21.8 to 44.4; the range allows for
			// rounding.
			Assert.InRange(angora.getLastDamage(), 21, 45);
			angora.getStatus().MP = 99;
			angora.dealDamage(akari, magic(20, EElemental.Water));
			// Water is not scaled, so the range is the plain 18 to 22; MP is set to 99 first so
			// the whole loss shows in the MP that remains.
			Assert.InRange(angora.getLastDamage(), 18, 22);
			Assert.Equal(99 - angora.getLastDamage(), angora.getStatus().MP);
			Assert.Contains("アンゴラに" + angora.getLastDamage() + "のダメージ", PlayerHost.ScreenPrint.Describe());
			// 火の鳥は火を半分～3分の1に (防御 1 を引いてから)
			bird.dealDamage(akari, magic(20, EElemental.Fire));
			// Taking off defense 1 first gives about 17.2 to 21.2, and a third to a half of that
			// is about 5.7 to 10.6, inside 5 to 11.
			Assert.InRange(bird.getLastDamage(), 5, 11);

			// 敵の物理攻撃は攻撃力 (2)、当たるたびにアカリの HP が 10 減る
			Magic punch = new Magic().setup("EnemyAttack", 2, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None);
			akari.dealDamage(angora, punch);
			Assert.InRange(akari.getLastDamage(), 1, 3);
			Assert.Equal(40 - akari.getLastDamage(), akari.getStatus().MP);
			// A single hit at 10 HP each leaves 290.
			Assert.Equal(290f, akari.getStatus().HP);
			Assert.Contains("アンゴラから", PlayerHost.ScreenPrint.Describe());

			// 物理の守りは3分の1、護りの極意は MP 1 で踏みとどまって消える
			akari.addBuff(EBuff.Guard, 0, true);
			Magic heavy = new Magic().setup("EnemyAttack", 30, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None);
			angora.getStatus().Attack = 30;
			akari.getStatus().MP = 99;
			akari.dealDamage(angora, heavy);
			// With the physical guard, attack 30 is cut to a third, about 10, hence 9 to 11; MP 99
			// keeps Akari standing through it.
			Assert.InRange(akari.getLastDamage(), 9, 11);
			akari.getStatus().MP = 5;
			akari.addBuff(EBuff.GuardH, 0, true);
			akari.dealDamage(angora, heavy);
			// With only 5 MP the heavy hit would take all of it, but GuardH holds her at 1 MP and
			// is used up.
			Assert.Equal(1, akari.getStatus().MP);
			Assert.False(akari.isBuffed(EBuff.GuardH));
		}

		[Fact]
		public void AStrengthBuffAddsToAnEnemysAttackOnceUntilItEnds()
		{
			World world = startWithPunch();
			Enemy angora = world.getCharaManager().createEnemy(EEnemyID.Angora, world.getDungeonManager().getEmptyPoint());

			// 筋力強化 12 は攻撃力 2 に 6 を足す。何ターン続いても同じで、切れたら 2 に戻る
			angora.addBuff(EBuff.Strength, 12);
			for (int i = 0; i < 3; i++) {
				GameRun.Run(cCast, "wait 90");
			}
			// After three turns the attack is 2 plus 6, not 6 added once per turn; cure removes
			// the buff, and the next turn shows the base 2 again.
			Assert.Equal(8, angora.getStatus().Attack);
			angora.cure(EBuff.Strength);
			GameRun.Run(cCast, "wait 90");
			Assert.Equal(2, angora.getStatus().Attack);
		}

		[Fact]
		public void StealingTakesTheRolledDropNotAlwaysTheCommonOne()
		{
			World world = startWithPunch();
			Akari akari = world.getAkari();
			Enemy angora = world.getCharaManager().createEnemy(EEnemyID.Angora, world.getDungeonManager().getEmptyPoint());

			// アンゴラの戦利品は 腹持ちポテト / ミルク / いちごポテト。盗みの当たりが良ければ後の2つも出る
			for (int i = 0; i < 40; i++) {
				// Forty steals from the same Angora: the common potato must be among the takes,
				// along with at least one of the rarer drops.
				angora.dealSpecial(ESpecial.Steal, akari, magic(0, EElemental.None));
			}
			Assert.True(akari.hasItem(EItemID.HaramochiPotato));
			Assert.True(akari.hasItem(EItemID.Milk) || akari.hasItem(EItemID.StrawberryPotato));
		}

		[Fact]
		public void EXPDependsOnTheLevelGapAndTenThousandMakeALevel()
		{
			GameRun.EnterDungeon(GameRun.NewDataDir());
			Akari akari = GameRun.World().getAkari();
			BasicStatus status = akari.getStatus();

			// はじまりの迷宮: 同じレベルで 1000、2上で 4000、3上なら一気に 10000
			akari.gainEXP(1);
			Assert.Equal(1000, status.EXP);
			// gainEXP takes the enemy's level: at level 1, an enemy of level 1 gives 1000, and one
			// of level 3 adds 4000 for 5000 in all.
			akari.gainEXP(3);
			Assert.Equal(5000, status.EXP);
			status.MP = 10;
			// Level 4 is three above, so 10000 more makes 15000; one level uses up 10000 and
			// leaves 5000, and MaxMP rises to 44 with MP refilled from 10.
			akari.gainEXP(4);
			Assert.Equal(2, status.Level);
			Assert.Equal(5000, status.EXP);
			Assert.Equal(44, status.MaxMP);
			Assert.Equal(44, status.MP);
			Assert.Contains("レベル2になった！", PlayerHost.ScreenPrint.Describe());

			// 格下: 1つ下で 250、4つ下だと 100
			status.Level = 6;
			// At level 6, an enemy of level 5 adds 250 (5250 in all) and one of level 2 adds 100
			// (5350).
			akari.gainEXP(5);
			Assert.Equal(5250, status.EXP);
			akari.gainEXP(2);
			Assert.Equal(5350, status.EXP);
		}

		[Fact]
		public void AkariFallingToZeroMPEndsInGameOver()
		{
			// MP 3: パンチ (2) を出すと残り 1、隣のアンゴラの一撃で倒れる
			World world = startWithPunch(() => SaveDataManager.score_data.mAkariMP = 3);
			Akari akari = world.getAkari();
			Enemy angora = world.getCharaManager().createEnemy(EEnemyID.Angora, new Point2D(23, 33));

			// The punch costs 2 of the 3 MP, and the adjacent Angora's blow takes the last one;
			// the screen is not white yet.
			GameRun.Run(cCast, "wait 120");
			Assert.True(akari.isState(ECharaState.Dead));
			Assert.True(angora);
			Assert.False(world.getUIManager().isWhite());

			// 倒れる動きのあと gameover: 白く消えていく。持ち物は無くなり、MP を戻してセーブ
			GameRun.Run("wait 180");
			Assert.True(world.getUIManager().isWhite());
			Assert.Empty(SaveDataManager.score_data.mItems);
			Assert.Equal(40, SaveDataManager.score_data.mAkariMP);
			Assert.DoesNotContain("Exception", GameRun.Output);

			// 場面を送ると暗転し、やり直しの階の始まりで半秒かけて明けるまで黒いまま。明けたら消える
			GameObject fader = GameObject.Find("UIManager").transform.Find("Fader").gameObject;
			UnityEngine.UI.Image black = fader.GetComponent<UnityEngine.UI.Image>();
			// Taps move the scenes on until the fader turns active, at most 40 times.
			for (int i = 0; i < 40 && !fader.activeSelf; i++) {
				GameRun.Run("tap 320 600", "wait 20");
			}
			GameRun.Run("wait 60");
			Assert.Equal(1f, black.color.a);
			// Waits frame by frame until the black first drops below full; 15 frames into the
			// half-second fade the alpha must be between 0.2 and 0.8, and 60 frames later the
			// fader is inactive.
			for (int i = 0; i < 120 && black.color.a == 1f; i++) {
				GameRun.Run("wait 1");
			}
			GameRun.Run("wait 15");
			Assert.True(fader.activeSelf && black.color.a > 0.2f && black.color.a < 0.8f);
			GameRun.Run("wait 60");
			Assert.False(fader.activeSelf);
			Assert.Equal(40, world.getAkari().getStatus().MP);
		}

		// 白くなりきる前に戻した画面は、フェードの終わりで白に戻らない
		[Fact]
		public void AWhiteFadeShutHalfWayStaysShut()
		{
			UIManager ui = startWithPunch().getUIManager();
			ui.fadeWhite();
			GameRun.Run("wait 30");
			// shutWhite comes 30 frames into fadeWhite; 60 frames later the WhiteFade object must
			// be inactive and not shown again when the fade would have ended.
			ui.shutWhite();
			GameRun.Run("wait 60");
			Assert.False(GameObject.Find("UIManager").transform.Find("WhiteFade").gameObject.activeSelf);
		}

		[Fact]
		public void ASlugThatEatsAnItemEvolves()
		{
			World world = startWithPunch();
			ItemManager items = world.getItemManager();
			items.dropItem(items.createItem(EItemID.HaramochiPotato), new Point2D(25, 33));
			Enemy slug = world.getCharaManager().createEnemy(EEnemyID.HungrySlug, new Point2D(25, 33));

			// アカリが3マス以内にいると足元の物を拾って3ターン溜め、食べて進化する
			GameRun.Run(cCast, "wait 60");
			// After one turn the item at (25,33) is gone and the slug's cast time is 3; three more
			// turns turn it into a GluttonySlug at level 22 with MaxMP 69.
			Assert.False(world.isOnItem(new Point2D(25, 33)));
			Assert.Equal(3, slug.getCastingTime());
			for (int i = 0; i < 3; i++) {
				GameRun.Run(cCast, "wait 90");
			}
			Assert.Equal(EEnemyID.GluttonySlug, slug.getEnemyID());
			Assert.Equal(22, slug.getStatus().Level);
			Assert.Equal(69, slug.getStatus().MaxMP);
		}

		[Fact]
		public void AFriendFightsANearEnemyThenFollowsAkari()
		{
			World world = startWithPunch();
			Akari akari = world.getAkari();
			Enemy friend = world.getCharaManager().createFriend(EEnemyID.Skelton, new Point2D(21, 33));
			Enemy ooze = world.getCharaManager().createEnemy(EEnemyID.OozeMinor, new Point2D(20, 33));

			// 味方のスケルトンは隣の敵を倒す。アカリの手柄にもなる
			for (int i = 0; i < 6 && ooze; i++) {
				GameRun.Run(cCast, "wait 90");
			}
			// The friend at (21,33) stands between Akari at (22,33) and the ooze at (20,33); the
			// loop above stops once the ooze is gone, after at most six casts.
			Assert.False(ooze);
			Assert.Equal(1, world.getDungeonManager().getDefeatedEnemy());
			Assert.Equal(1000, akari.getStatus().EXP);

			// アカリが右へ歩くとついて来る
			GameRun.Run("wait 60");
			for (int i = 0; i < 4; i++) {
				GameRun.Run(cRight, "wait 60");
			}
			// Four steps right take Akari from (22,33) to (26,33), and the friend ends one cell
			// behind her at (25,33).
			Assert.Equal(new Point2D(26, 33), akari.getPosition());
			Assert.Equal(new Point2D(25, 33), friend.getPosition());
		}

		[Fact]
		public void AnEnemyComesInOnEverySixtyFourthTurn()
		{
			// The saved turn count is 62, so the first step makes it 63 with no new enemy, the
			// second makes it 64 and brings exactly one, and the third adds none.
			World world = startWithPunch(() => SaveDataManager.score_data.mDungeonTurn = 62);
			CharaManager cm = world.getCharaManager();
			int enemies = cm.getEnemyNum();

			GameRun.Run(cRight, "wait 30");
			Assert.Equal(enemies, cm.getEnemyNum());
			GameRun.Run(cRight, "wait 30");
			Assert.Equal(64, world.getDungeonManager().getTurn());
			Assert.Equal(enemies + 1, cm.getEnemyNum());
			GameRun.Run(cRight, "wait 30");
			Assert.Equal(enemies + 1, cm.getEnemyNum());
		}

		[Fact]
		public void GreedComesBackOnceThenHerDefeatSetsHerFlagAndClears()
		{
			World world = startWithPunch(() => {
				SaveDataManager.score_data.mDungeonID = 5;
				SaveDataManager.score_data.mFloor = 20;
			});
			Enemy greed = world.getCharaManager().getEnemy(0);
			Assert.IsType<EnemyBossGreed>(greed);

			// 一度目に MP が尽きると満タンで立ち直る
			GameRun.Run("wait 300");
			// gainMP with minus the current MP empties it; after the next turn Greed is back at
			// MaxMP and bit 45 of the progress is still clear.
			greed.gainMP(-greed.getStatus().MP);
			GameRun.Run(cCast, "wait 120");
			Assert.Equal(greed.getStatus().MaxMP, greed.getStatus().MP);
			Assert.False(world.checkProgress(1ul << 45));

			// 二度目で倒れる: 進行フラグ、グリードのバッジ、クリアの白いフェード
			greed.gainMP(-greed.getStatus().MP);
			GameRun.Run(cCast, "wait 120");
			// The second emptying defeats her: bit 45 is set, Akari holds BadgeGreed, no enemies
			// remain, and 60 frames later the screen is white.
			Assert.True(world.checkProgress(1ul << 45));
			Assert.True(world.getAkari().hasItem(EItemID.BadgeGreed));
			Assert.Equal(0, world.getCharaManager().getEnemyNum());
			GameRun.Run("wait 60");
			Assert.True(world.getUIManager().isWhite());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}
	}
}
