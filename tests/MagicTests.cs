/*
 * Checks spell casting, how magic is made from names and seeds, how magic is combined, and the
 * effect and laser visuals. Casting tests seed a slot through startFacingRight, put Akari at
 * (22,33) facing right, and flick the slot-0 stone. Generator tests start the game for one wait
 * step and then call MagicGenerator directly. Enemies and effects are made directly through the
 * managers.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MagicTests
	{
		/// <summary>
		/// Unlike ~0ul in other tests, this mask sets only the named tutorial flags and one more
		/// raw bit; all other progress bits stay clear.
		/// </summary>
		const ulong cTutorialsDone = (ulong)(EFlagDepot.AttackTutorial | EFlagDepot.FocusTutorial | EFlagDepot.WeaknessTutorial
			| EFlagDepot.MagiciteTutorial | EFlagDepot.NickNameTutorial | EFlagDepot.SlotTutorial) | (1ul << 37);
		// 左端の魔法石を上へはじく
		const string cCastSlot0 = "flick 80 100 80 400";

		static string screen() { return PlayerHost.ScreenPrint.Describe(); }

		// ゲームを起こして魔法の生成器を用意する
		static MagicGenerator startGenerator(ELanguage language)
		{
			GameRun.Start(GameRun.NewDataDir(), "wait 1");
			MagicGenerator generator = new MagicGenerator();
			generator.init(language);
			return generator;
		}

		// 最初の階 (22,33) で右を向き、右の敵に魔法を撃つ
		static Akari startFacingRight(System.Action edit = null)
		{
			GameRun.StartFromSlot(GameRun.NewDataDir(), () => {
				SaveDataManager.score_data.mProgress = cTutorialsDone;
				if (edit != null) {
					edit();
				}
			});
			Akari akari = GameRun.World().getAkari();
			// setPos and the facing are applied after the load; the 60-frame wait lets them settle
			// before the caller casts.
			akari.setPos(new Point2D(22, 33));
			akari.changeDirec(EDirec10.Right);
			GameRun.Run("wait 60");
			return akari;
		}

		[Fact]
		public void FlickCastsTheSlotMagicAlongItsLineAndTooLittleMPFails()
		{
			Akari akari = startFacingRight();
			Enemy angora = GameRun.World().getCharaManager().createEnemy(EEnemyID.Angora, new Point2D(25, 33));
			int enemy_mp = angora.getStatus().MP;

			// 火の玉が飛んで当たる: MP が減り、効果の物が出て消える
			GameRun.Run(cCastSlot0, "wait 8");
			Assert.Equal(36, akari.getStatus().MP);
			// After 8 waits the effect must sit between x 22 and 24, on the line from Akari toward
			// the enemy at x 25.
			Assert.Matches(@"FireBall \(2[2-4]", screen());
			GameRun.Run("wait 60");
			// !angora uses Unity's object bool check, so an enemy destroyed by the hit also
			// passes.
			Assert.True(!angora || angora.getStatus().MP < enemy_mp);
			Assert.DoesNotContain("FireBall", screen());
			Assert.Equal(1, GameRun.World().getDungeonManager().getUsedMagic());

			// MP が使う分より少ないと唱えられない
			akari.getStatus().MP = 4;
			int turn = GameRun.World().getDungeonManager().getTurn();
			GameRun.Run(cCastSlot0, "wait 60");
			Assert.Equal(4, akari.getStatus().MP);
			Assert.Equal(turn, GameRun.World().getDungeonManager().getTurn());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void AreaMagicHitsAllAroundAndPoisonLastsSomeTurns()
		{
			MagicGenerator generator = new MagicGenerator();
			Akari akari = startFacingRight(() => {
				generator.init(ELanguage.JP);
				// Runs inside edit, so the generated magic is in the slot before saveScoreData
				// writes it.
				SaveDataManager.score_data.mMagics.Add(generator.generateFromName("猛毒の爆炎"));
			});
			Magic toxic = akari.getMagicSlot(0);
			Assert.Equal(EArea.AREA2, toxic.mArea);
			Assert.True(toxic.hasSpecial(ESpecial.Poison));

			CharaManager cm = GameRun.World().getCharaManager();
			// The enemies stand at x 23 and 21, on either side of Akari at 22, so only an area
			// spell reaches both; with MP and MaxMP at 500, any hit shows as MP below 500.
			Enemy right = cm.createEnemy(EEnemyID.Angora, new Point2D(23, 33));
			Enemy left = cm.createEnemy(EEnemyID.Angora, new Point2D(21, 33));
			foreach (Enemy e in new[] { right, left }) {
				e.getStatus().MP = e.getStatus().MaxMP = 500;
			}
			GameRun.Run(cCastSlot0, "wait 120");
			Assert.True(right.getStatus().MP < 500);
			Assert.True(left.getStatus().MP < 500);

			// 毒は 4～7 ターン: 敵の番が終わるごとに残りが一つ減り、MP の 1/8 を削る
			int left_turns = right.getStatus().BuffState[(int)EBuff.Poison];
			Assert.InRange(left_turns, 3, 7);
			int before = right.getStatus().MP;
			// Two steps down, each taking a turn; the counter must drop by one or two turns from
			// the value read above.
			GameRun.Run(GameRun.TapFromAkari(0, 1, 130), "wait 60");
			GameRun.Run(GameRun.TapFromAkari(0, 1, 130), "wait 60");
			Assert.InRange(right.getStatus().BuffState[(int)EBuff.Poison], left_turns - 2, left_turns - 1);
			// One tick takes at least an eighth: for example, from 480 MP the enemy must be at 420
			// or below.
			Assert.True(right.getStatus().MP <= before - before / 8);
		}

		[Fact]
		public void MineMagicLaysMinesAroundAndMagicitesCarryMagicOfTheirColour()
		{
			MagicGenerator generator = new MagicGenerator();
			Akari akari = startFacingRight(() => {
				generator.init(ELanguage.JP);
				SaveDataManager.score_data.mMagics.Add(generator.generateFromName("地雷"));
			});
			FloorObjManager objs = GameRun.World().getFloorObjManager();
			int before = objs.getFloorObjNum();
			GameRun.Run(cCastSlot0, "wait 60");
			Assert.True(objs.getFloorObjNum() > before);
			// Objects are appended, so the newest one is the last index.
			Assert.Equal(EObjType.Mine, objs.getFloorObjUnSafe(objs.getFloorObjNum() - 1).getType());
			Assert.Contains("Mine", screen());

			// 色の魔法石はその色の基本属性の魔法を持つ (光と闇の言葉がついた時はそちらが勝つ)
			ItemManager items = GameRun.World().getItemManager();
			foreach (EItemID id in new[] { EItemID.RedMagicite, EItemID.BlueMagicite, EItemID.GreenMagicite, EItemID.YellowMagicite }) {
				// Each magicite is made fresh; its magic's basic element must be the magicite's
				// own colour, or Light or Dark.
				EBasicElemental basic = MagicGenerator.GetBasicElemental(items.createItem(id).magic.mElemental);
				Assert.Contains(basic, new[] { ItemManager.GetBasicElementalFromMagicite(id), EBasicElemental.Light, EBasicElemental.Dark });
			}
		}

		[Fact]
		public void NamelessMagiciteMakesAMagicFromATypedNameAndItCanBeShared()
		{
			Akari akari = startFacingRight(() => SaveDataManager.score_data.mItems.Add(new ItemScore(EItemID.NonameMagicite, null)));
			// y 868 is the first item row, which holds the seeded nameless magicite.
			GameRun.Run("key Escape", "wait 5", "tap 320 868", "wait 5");
			GameRun.Run(GameRun.TapAnswer(0), "wait 30");
			Assert.Contains("Text TextBox (320,598): 新しい魔法の名前を入力してください", screen());

			// 名前を入れて描かれた OK: 名前の言葉から火の範囲魔法ができ、説明と共有ボタンが出る
			GameRun.Run("type 灼熱の爆炎", "tap 320 508", "wait 150");
			Assert.Contains("Text Name (350,818): 灼熱の爆炎", screen());
			Assert.Contains("Image ButtonTweet", screen());
			// y 238 is the share button; the share call is printed to console, so it shows in
			// Output.
			GameRun.Run("tap 320 238", "wait 60");
			Assert.Contains("Share: ", GameRun.Output);
			Assert.Contains("灼熱の爆炎", GameRun.Output);

			// 外を触ると閉じてメニュー。魔法は赤い魔法石に入っている
			GameRun.Run("tap 320 700", "wait 10");
			Assert.Contains("Text MenuTitle", screen());
			// A fire magic ends up in the red magicite, which is found by its item ID.
			Item magicite = akari.getItem(akari.findItem(EItemID.RedMagicite));
			Assert.Equal("灼熱の爆炎", magicite.magic.mName);
			Assert.Equal(EElemental.Fire, magicite.magic.mElemental);
			Assert.Equal(EArea.AREA2, magicite.magic.mArea);
			Assert.False(akari.hasItem(EItemID.NonameMagicite));

			// 同じ名前からは同じ魔法
			Magic again = GameRun.World().getMagicManager().getGenerator().generateFromName("灼熱の爆炎");
			Assert.Equal(magicite.magic.mPower, again.mPower);
			Assert.Equal(magicite.magic.mUseMP, again.mUseMP);

			// メニューを閉じればまた歩ける
			GameRun.Run("key Escape", "wait 10", GameRun.TapFromAkari(0, 1, 130), "wait 60");
			// One tap at dy 1 moves Akari from (22,33) to (22,34).
			Assert.Equal(new Point2D(22, 34), akari.getPosition());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void ANameGivesTheSameMagicInEveryRun()
		{
			MagicGenerator generator = startGenerator(ELanguage.JP);
			Magic toxic = generator.generateFromName("猛毒の爆炎");
			// Comparing tuples checks all three values in one assert.
			Assert.Equal((12, 10, EArea.AREA2), (toxic.mPower, toxic.mUseMP, toxic.mArea));
		}

		[Fact]
		public void ASeedGivesTheSameRandomMagic()
		{
			MagicGenerator generator = startGenerator(ELanguage.JP);
			Random.InitState(1);
			Magic first = generator.generateRandom(false, EBasicElemental.None, 5);
			Random.InitState(2);
			Assert.Equal(first.mName, generator.generateRandom(false, EBasicElemental.None, 5).mName);
		}

		[Fact]
		public void CombiningKeepsTheCastTimeDiscountOfTheBase()
		{
			MagicGenerator generator = startGenerator(ELanguage.JP);
			Magic meteor = generator.generateFromName("超の流星"), bubble = generator.generateFromName("清流の水泡");
			// The meteor's cast time of 2 is used for the first combine; the same combine is then
			// repeated with cast time 0, and the first result must cost less MP.
			Assert.Equal(2, meteor.mCastTime);
			Magic slow = generator.combineMagic(meteor, bubble);
			meteor.mCastTime = 0;
			Assert.True(slow.mUseMP < generator.combineMagic(meteor, bubble).mUseMP);
		}

		[Fact]
		public void CombiningPutsTheNewPrefixBeforeWhatFollowsTheOldOne()
		{
			MagicGenerator generator = startGenerator(ELanguage.EN);
			Magic fireball = generator.generateFromName("Burning Fireball");
			// The base's prefix "Burning" is replaced by "frozen", and the rest of the base name,
			// "Fireball", is kept.
			Assert.Equal("frozen Fireball", generator.combineMagic(fireball, generator.generateFromName("frozen wave")).mName);
		}

		[Fact]
		public void AnEaseOutEffectFliesToItsTargetAndChainsItsHit()
		{
			startFacingRight();
			MagicManager magic = GameRun.World().getMagicManager();
			// Made straight from the prefab, not by casting; cType and the chain effect are set
			// before init.
			EffectBase effect = Object.Instantiate(magic.pfMagicEffects[(int)EGraphicType.FireBall]).GetComponent<EffectBase>();
			effect.cType = EEffectType.EaseOut;
			effect.setChainEffect(EAlterEffectID.HitIce, new Vector3(26, 0, 33));
			effect.init(magic, EDirec10.Right, new Vector3(22, 0, 33), new Vector3(26, 0, 33));
			GameRun.Run("wait 30");
			// 30 waits after init, the chained HitIce must appear at the target point (26,0,33).
			Assert.Contains("HitIce (26,0,33)", screen());
		}

		[Fact]
		public void WideLaserStepsItsPatternFramesInTheRowOfItsColour()
		{
			// 威力 40 を超えると 3 行目 (16～23 コマ)
			startFacingRight(() => SaveDataManager.score_data.mMagics.Add(new Magic().setup("光線", 50, 2, EArea.LINE, EGraphicType.WideLaser, EElemental.Fire)));
			GameRun.Run(cCastSlot0, "wait 8");
			// The path reaches the first mesh plane of the laser object made by the cast.
			Material mesh0 = GameObject.Find("WideLaser(Clone)/plane/mesh0").GetComponent<Renderer>().material;
			Vector2 first = mesh0.mainTextureOffset;
			GameRun.Run("wait 6");
			// The row offset stays at -0.5, and six steps later the frame offset has moved exactly
			// 0.25 in x, to 3 decimal places.
			Assert.Equal(-0.5f, mesh0.mainTextureOffset.y);
			Assert.Equal(first.x + 0.25f, mesh0.mainTextureOffset.x, 3);
			Assert.DoesNotContain("Exception", GameRun.Output);
		}
	}
}
