// Start program: builds the "Dungeon_m" scene and its prefabs in code (no Unity scene or prefab files), Inspector fields set by name.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace PlayerHost
{
	public static class DungeonScene
	{
		/// <summary>
		/// Number of character prefabs built in buildPrefabs. The nine boss classes fill slots 3 to
		/// 11, so with 15 the slots 12 to 14 get only CharaUI and the character_plane child.
		/// </summary>
		const int cCharaPrefabMax = 15;

		// プレハブは起動ごとに一度だけ作る
		static GameObject[] sPieces, sCharacters, sMagicEffects, sAlterEffects, sBuffEffects, sAkariAlterEffects, sFloorObjs;
		/// <summary>
		/// These are filled together with the arrays above by buildPrefabs. Build and buildUI only
		/// read them, so none of them holds anything before the first Build.
		/// </summary>
		static GameObject sEXPParticles, sBossFloor, sUnknownPlane, sWaterPlane, sFloorItem, sVillageBase, sCharaUI, sPanel, sBalloon, sRoadBlock, sObjBlock,
			sAnswers, sGoldNum, sDungeonScore, sDialogOK, sDialogInput, sDialogFloor, sIntroScreen, sTragedy, sDescWindow;

		/// <summary>
		/// Clearing only sPieces is enough to force a rebuild. Build tests sPieces alone, and
		/// buildPrefabs reassigns every other prefab field when it runs.
		/// </summary>
		public static void Reset()
		{
			sPieces = null;
		}

		/// <summary>
		/// Each call creates a fresh set of scene objects: World, roots, camera, lights, audio, UI
		/// and Akari. Only the prefabs are shared between calls; they are built on the first call,
		/// or on the first call after Reset.
		/// </summary>
		public static void Build()
		{
			if (sPieces == null) {
				buildPrefabs();
			}

			// World とマネージャ (World が先: 他は Awake で World に問い合わせる)
			GameObject world = new GameObject("World", typeof(World), typeof(DungeonManager), typeof(CharaManager), typeof(DungeonResource),
				typeof(ItemManager), typeof(FloorObjManager), typeof(MagicManager), typeof(Village));
			// Scenes.Set writes the component field named by the string, so each string must match
			// that field's name exactly.
			DungeonResource resource = world.GetComponent<DungeonResource>();
			Scenes.Set(resource, "cPiecePrefabList", sPieces);
			Scenes.Set(resource, "cPiecesBossFloor", sBossFloor);
			Scenes.Set(resource, "cUnknownPlane", sUnknownPlane);
			Scenes.Set(resource, "cWaterPlane", sWaterPlane);
			Scenes.Set(world.GetComponent<CharaManager>(), "pfCharacters", sCharacters);
			Scenes.Set(world.GetComponent<ItemManager>(), "pfItemEntity", sFloorItem);
			FloorObjManager floorobj = world.GetComponent<FloorObjManager>();
			// These names pair with sFloorObjs by index, so their order must match the objs list
			// in buildPrefabs. Index 1 gets the imageless ExitNoImage object, index 6 (FireWall)
			// goes to pfObjWall and index 7 (HolyField) goes to pfObjField.
			string[] objs = { "pfObjExit", "pfObjExitNoImage", "pfObjExitC", "pfObjExitL", "pfObjExitPlane", "pfObjMine", "pfObjWall", "pfObjField" };
			for (int i = 0; i < objs.Length; i++) {
				Scenes.Set(floorobj, objs[i], sFloorObjs[i]);
			}
			Scenes.Set(world.GetComponent<MagicManager>(), "pfMagicEffects", sMagicEffects);
			Scenes.Set(world.GetComponent<MagicManager>(), "pfAlterEffects", sAlterEffects);
			Scenes.Set(world.GetComponent<MagicManager>(), "pfEXPParticles", sEXPParticles);
			Scenes.Set(world.GetComponent<Village>(), "pfVillageBase", sVillageBase);

			new GameObject("RootField");
			new GameObject("RootDungeon");
			new GameObject("RootEffect");

			// カメラ: 斜め上からアカリを見下ろす
			GameObject camera_base = new GameObject("AkariCameraBase");
			// The 55 degree pitch is set on the base. The camera is a child added with
			// worldPositionStays false, so it keeps an identity local transform and takes its tilt
			// from the base.
			camera_base.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
			GameObject camera = new GameObject("AkariCamera", typeof(Camera), typeof(BloomOptimized));
			camera.transform.SetParent(camera_base.transform, false);
			camera.GetComponent<BloomOptimized>().enabled = false;
			// アカリの位置で 1 マスが 130 画素 (Akari.updateIdle の 2600 / cCameraMobileFar)
			camera.GetComponent<Camera>().fieldOfView = 2f * Mathf.Atan2(Screen.height / 2f / 130f, -Akari.cCameraMobileFar) * Mathf.Rad2Deg;

			foreach (string light in new string[] { "SunLight", "MoonLight", "SunsetLight", "BurnLight" }) {
				new GameObject(light, typeof(Light));
			}

			buildAudio();
			buildUI();

			// Akari is built through character(), so, like the prefab characters, it gets a
			// character_plane child. Unlike them, it is a scene object rather than a prefab.
			character("Akari", typeof(Akari), typeof(CharaUI), typeof(CharaInput), typeof(TouchInput));
		}

		// 効果音は ESeID の名前のキュー、BGM は子の BGM01～05
		static void buildAudio()
		{
			GameObject audio = new GameObject("AudioManager", typeof(AudioManager));
			// Adds one CriAtomSource per sound-effect id, all on the AudioManager object in enum
			// order, from the value after None up to but not including Max. Each cue name is the
			// enum member's name.
			for (ESeID id = ESeID.None + 1; id < ESeID.Max; id++) {
				audio.AddComponent<CriAtomSource>().cueName = id.ToString();
			}
			string[] sheets = { "DungeonBGM00", "DungeonBGM01", "DungeonBGM02", "BossBGM00", "VillageBGM" };
			for (int i = 0; i < sheets.Length; i++) {
				// Names run from BGM01 to BGM05 because {0:00} pads i + 1. Sheet 0 (DungeonBGM00)
				// lands on BGM01, and BossBGM00 at index 3 lands on BGM04.
				GameObject bgm = new GameObject(string.Format("BGM{0:00}", i + 1), typeof(CriAtomSource));
				bgm.transform.SetParent(audio.transform, false);
				CriAtomSource source = bgm.GetComponent<CriAtomSource>();
				source.cueName = sheets[i];
				source.loop = true;
			}
		}

		// UIManager の下に HUD・地図・会話などの UI
		static void buildUI()
		{
			GameObject ui = Scenes.Obj("UIManager", null, typeof(Canvas), typeof(UIManager), typeof(UIResourceManager), typeof(UIMessages),
				typeof(Scenario), typeof(UIDialogManager), typeof(UICutSceneManager), typeof(UIAnimManager));
			// 画面の UI は画面の画素で置く: キャンバスの原点は画面の中央
			ui.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			UIManager manager = ui.GetComponent<UIManager>();
			Scenes.Set(manager, "pfCharaUI", sCharaUI);
			Scenes.Set(manager, "pfPanel", sPanel);
			Scenes.Set(manager, "pfInfoBalloon", sBalloon);
			Scenes.Set(manager, "pfAnswers", sAnswers);
			Scenes.Set(manager, "pfGoldNum", sGoldNum);
			Scenes.Set(manager, "pfDungeonScore", sDungeonScore);
			Scenes.Set(manager, "pfDescWindow", sDescWindow);
			UIDialogManager dialogs = ui.GetComponent<UIDialogManager>();
			Scenes.Set(dialogs, "pfDialogOK", sDialogOK);
			Scenes.Set(dialogs, "pfDialogInput", sDialogInput);
			Scenes.Set(dialogs, "pfDialogFloor", sDialogFloor);
			Scenes.Set(ui.GetComponent<Scenario>(), "pfIntroScreen", sIntroScreen);
			Scenes.Set(ui.GetComponent<Scenario>(), "pfTragedy", sTragedy);
			UIResourceManager resource = ui.GetComponent<UIResourceManager>();
			Scenes.Set(resource, "pfBuffEffects", sBuffEffects);
			Scenes.Set(resource, "pfAkariAlterEffects", sAkariAlterEffects);
			// Loads ten digit sprites per UINumberType, named number_00, number_01 and so on. An
			// index of 100 or more prints three digits (number_100). A path with no sprite in
			// Resources leaves null in its slot.
			Scenes.Set(resource, "cNumberSprites", sprites("UI/Number/number", (int)UINumberType.Max * 10));
			Scenes.Set(resource, "cItemSprites", sprites("UI/Item/item", (int)EItemType.Max));
			Scenes.Set(resource, "cMagiciteSprites", sprites("UI/Magicite/magicite", 7));
			Scenes.Set(resource, "cFaceSprites", sprites("UI/Face/face", (int)ETalkCharacter.Max));
			Scenes.Set(resource, "cAkariFaceSprites", sprites("UI/Face/akari", (int)ETalkEmotion.Max));
			Scenes.Set(resource, "cNameSprites", sprites("UI/Name/name", SequenceData.cAltSpriteMax));
			Scenes.Set(resource, "cHintSprites", sprites("UI/Hint/hint", 4));

			Scenes.Obj("UIRootChara", ui.transform);

			// HUD
			Transform hud = Scenes.Obj("UIRoot2D", ui.transform).transform;
			text("FloorName", hud, 0, 520);
			text("Status", hud, 0, 480);
			text("Log", hud, 0, -300);
			Transform bottles = Scenes.Obj("HPBottle", hud).transform;
			// Places one bottle per max HP, 60 px apart starting at -150: bottle 0 at -150, bottle
			// 5 at 150, all 440 px above center.
			for (int i = 0; i < Akari.cMaxHP; i++) {
				image("Bottle" + i, bottles, -150 + 60 * i, 440);
			}
			for (int i = 0; i < Akari.cMaxMagicSlot; i++) {
				// Magic stones are 160 px apart starting at -240 (slot 3 lands at 240), and each
				// has its own SubText 40 px below it.
				text("SubText", image("MagicStone" + i, hud, -240 + 160 * i, -500).transform, 0, -40);
			}
			Transform arrow = image("HUDArrow", hud, 0, 0).transform;
			// Walks the enum range LeftBottom to TopRight, skips Neutral, and places each arrow at
			// its hv scaled by 90. An hv of (1, -1) puts the arrow at (90, -90) relative to
			// HUDArrow. Each arrow is named by the direction's integer value.
			for (EDirec10 d = EDirec10.LeftBottom; d <= EDirec10.TopRight; d++) {
				if (d != EDirec10.Neutral) {
					Point2D hv = GameUtil.GetHVFromEDirec(d);
					image("Arrow" + (int)d, arrow, hv.x * 90, hv.y * 90);
				}
			}
			image("DirecArrow", hud, 0, 0);
			text("SubText", image("FlickArrow", hud, 0, -380).transform, 0, 40);
			image("MenuPull", hud, -300, 0);

			// 地図
			GameObject map = Scenes.Obj("UIRootMap", ui.transform, typeof(UI2DMap));
			map.transform.localPosition = new Vector3(-310, 280, 0);
			Scenes.Set(map.GetComponent<UI2DMap>(), "pfRoadBlock", sRoadBlock);
			Scenes.Set(map.GetComponent<UI2DMap>(), "pfObjBlock", sObjBlock);
			Scenes.Obj("Map", map.transform);
			Scenes.Obj("MapObj", map.transform);

			// メニュー・会話・名前の札・ヒントの絵
			Transform common = Scenes.Obj("UIRootCommon", ui.transform).transform;
			Transform menu = image("Menu", common, 0, 0).transform;
			text("MenuTitle", menu, 0, 380);
			for (int i = 0; i < 8; i++) {
				// Eight rows 70 px apart, from Row0 at 300 down to Row7 at -190.
				text("Row" + i, menu, 0, 300 - 70 * i);
			}
			text("MenuFoot", menu, 0, -300);
			// The Window image sits 380 px below center inside the TalkDialogue object, and the
			// name, text and both faces are placed relative to it.
			Transform window = image("Window", Scenes.Obj("TalkDialogue", common, typeof(UITalkDialogue)).transform, 0, -380).transform;
			text("Name", window, -150, 70);
			text("Text", window, 0, 0);
			image("FaceL", window, -220, 160);
			image("FaceR", window, 220, 160);
			image("MajoName", common, 0, 300, typeof(UIMajoName));
			image("GraphicHint", common, 0, 150);
			image("ButtonTweet", common, 0, -330).GetComponent<RectTransform>().sizeDelta = new Vector2(200, 80);
			text("SceneTitle", ui.transform, 0, 100);

			// 画面全体の効果
			image("NightShadow", ui.transform, 0, 0).GetComponent<Image>().color = new Color(0f, 0f, 0.2f, 0.3f);
			image("RedFlash", ui.transform, 0, 0).GetComponent<Image>().color = new Color(1f, 0f, 0f, 0f);
			image("MagicScreen", ui.transform, 0, 0);
			image("WhiteFade", ui.transform, 0, 0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			image("BlindScreen", ui.transform, 0, 0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
			image("InvertFlash", ui.transform, 0, 0);
			// 黒は一枚: 場面の暗転の後は次の階の始まりが明ける
			GameObject fader = image("Fader", ui.transform, 0, 0);
			// Fader starts opaque black. It is the last child built under UIManager, so it is
			// drawn over the HUD, map, menus and overlays created before it.
			fader.GetComponent<Image>().color = Color.black;
			// Puts four alpha tweens on the one image: Task00 goes 1 to 0 over 0.5 s, Task01 goes
			// 0 to 1 over 0.5 s, Task02 goes 0 to 1 over 0.3 s, and Task03 goes 1 to 0 over 0.3 s.
			Scenes.AddTweenAlpha(fader, TweenTask.Task00, 1f, 0f, 0.5f);
			Scenes.AddTweenAlpha(fader, TweenTask.Task01, 0f, 1f, 0.5f);
			Scenes.AddTweenAlpha(fader, TweenTask.Task02, 0f, 1f, 0.3f);
			Scenes.AddTweenAlpha(fader, TweenTask.Task03, 1f, 0f, 0.3f);
			// Binds each animation id to one tween. FloorOpening and SimpleFadeOut lower the
			// alpha, while FloorEnding and SimpleFadeIn raise it. All four drive the same Image's
			// alpha, so the tween that runs last decides what the screen shows.
			Scenes.Controller(fader, (int)UIAnimID.FloorOpening, true, TweenTask.Task00, TweenTask.Wait30f);
			Scenes.Controller(fader, (int)UIAnimID.FloorEnding, false, TweenTask.Task01);
			Scenes.Controller(fader, (int)UIAnimID.SimpleFadeIn, false, TweenTask.Task02);
			Scenes.Controller(fader, (int)UIAnimID.SimpleFadeOut, true, TweenTask.Task03, TweenTask.Wait20f);
			// The field name keeps the UIColletion spelling used by UIAnimManager, and only the
			// fader is registered there.
			Scenes.Set(ui.GetComponent<UIAnimManager>(), "UIColletion", new GameObject[] { fader });

			// カットシーン
			GameObject cutscene = Scenes.Obj("UICutScene", null, typeof(Canvas));
			cutscene.transform.position = ui.transform.position;
			image("WhiteBack", cutscene.transform, 0, 0);
			GameObject scene_image = image("SceneImage", cutscene.transform, 0, 0);
			// Task00 fades the scene image in over 1 s. Task01 holds alpha at 1 for 0.1 s and is
			// the tween CSImpact uses.
			Scenes.AddTweenAlpha(scene_image, TweenTask.Task00, 0f, 1f, 1.0f);
			Scenes.AddTweenAlpha(scene_image, TweenTask.Task01, 1f, 1f, 0.1f);
			Scenes.Controller(scene_image, (int)UIAnimID.CSFadeIn, false, TweenTask.Task00);
			Scenes.Controller(scene_image, (int)UIAnimID.CSImpact, false, TweenTask.Task01);
		}

		static void buildPrefabs()
		{
			// EndPrefabs sits in the finally block, so it runs even when a build step throws and
			// each BeginPrefabs stays matched.
			EngineHost.BeginPrefabs();
			try {
				// 地形チップ: テーマごとに床・通路・入口・水・壁の形
				sPieces = new GameObject[92];
				for (int theme = 0; theme < 4; theme++) {
					for (int k = 0; k < (int)ECellID.ThemeSize; k++) {
						string kind = k < (int)ECellID.Wall0 ? ((ECellID)k).ToString() : ((EWallDirec)(k - (int)ECellID.Wall0)).ToString();
						sPieces[theme * (int)ECellID.ThemeSize + k] = mesh("Piece" + (EFloorTheme)theme + kind);
					}
				}
				sPieces[(int)ECellID.FenceAV] = mesh("PieceFenceAV");
				sBossFloor = mesh("BossFloorPieces");
				sUnknownPlane = mesh("UnknownPlane");
				sWaterPlane = mesh("WaterPlane", typeof(UVScroller));

				// キャラ: 0～2 は普通のモンスター (クラスは createEnemy が付ける)、3～11 はボス (クラス付き)、12 は魔女
				Type[] bosses = { typeof(EnemyBossTeacher), typeof(EnemyBossCoacher), typeof(EnemyBossNickname), typeof(EnemyBossTragedyT),
					typeof(EnemyBossCupid), typeof(EnemyBossTragedy), typeof(EnemyBossReactor), typeof(EnemyBossGreed), typeof(EnemyBossTragedyZ) };
				// Traced: i = 3 gets bosses[0] (Teacher), i = 11 gets bosses[8] (TragedyZ), and i
				// = 12 fails i - 3 < 9, so slots from 12 on get no boss class.
				sCharacters = new GameObject[cCharaPrefabMax];
				for (int i = 0; i < cCharaPrefabMax; i++) {
					sCharacters[i] = character(string.Format("Chara{0:00}", i), typeof(CharaUI));
					if (i >= 3 && i - 3 < bosses.Length) {
						sCharacters[i].AddComponent(bosses[i - 3]);
					}
				}
				// コーチャーの眼前の十字、キューピッドの帯
				child(sCharacters[4], mesh("CrossLeft", typeof(UVPatternAnim)));
				child(sCharacters[4], mesh("CrossRight", typeof(UVPatternAnim)));
				child(sCharacters[7], mesh("effect_plane", typeof(UVPatternAnim)));

				sFloorItem = new GameObject("FloorItem", typeof(FloorItem));
				// The child is named Pane. ScreenPrint lists a Pane under its parent's name, so
				// floor items show up as FloorItem.
				child(sFloorItem, mesh("Pane"));
				string[] objs = { "Exit", "", "ExitC", "ExitL", "ExitPlane", "Mine", "FireWall", "HolyField" };
				sFloorObjs = new GameObject[objs.Length];
				for (int i = 0; i < objs.Length; i++) {
					// The empty entry becomes a bare FloorObj named ExitNoImage with no
					// MeshRenderer, so it has nothing to draw. The order of this list must match
					// the field names in Build.
					sFloorObjs[i] = objs[i] == "" ? new GameObject("ExitNoImage", typeof(FloorObj)) : mesh(objs[i], typeof(FloorObj));
				}

				// 魔法の効果: 飛ぶもの (Linear)、投げるもの (Parabolic)、その場に出て消えるもの (Fall)。WideLaser は plane の下に mesh0/mesh1
				sMagicEffects = new GameObject[100];
				EGraphicType[] flying = { EGraphicType.FireBall, EGraphicType.Laser, EGraphicType.Missile, EGraphicType.Orbit, EGraphicType.Cbullet,
					EGraphicType.Clance, EGraphicType.Tornado, EGraphicType.TBall, EGraphicType.ArrowF, EGraphicType.ArrowI, EGraphicType.ArrowT,
					EGraphicType.Bubble, EGraphicType.BubbleB, EGraphicType.BubbleS, EGraphicType.Enemymagic, EGraphicType.EnemymagicB, EGraphicType.ArrowD, EGraphicType.ArrowP };
				for (EGraphicType g = EGraphicType.FireBall; g < EGraphicType.Max; g++) {
					// The effect kind follows list membership. FireBall or Laser flies (Linear,
					// life 120), Bomb and Potion are thrown (Parabolic, life 30), and any other
					// graphic is Fall with life 30. Slots are indexed by the EGraphicType value,
					// so the 100-slot array must hold every value below Max.
					EEffectType type = Array.IndexOf(flying, g) >= 0 ? EEffectType.Linear : (g == EGraphicType.Bomb || g == EGraphicType.Potion ? EEffectType.Parabolic : EEffectType.Fall);
					sMagicEffects[(int)g] = effect(g.ToString(), type, type == EEffectType.Linear ? 120 : 30);
				}
				// 色ごとに 8 コマの行 (castEffect が行を adjust_col * 8 ずらす)
				foreach (string m in new string[] { "mesh0", "mesh1" }) {
					// Each strip shows 8 frames across, and cEnd 7 is the last frame counting from
					// 0. Find("plane") relies on effect() naming its child plane; under another
					// name Find returns null and .gameObject throws.
					GameObject laser = mesh(m, typeof(UVPatternAnim));
					laser.GetComponent<UVPatternAnim>().cHorizonTiles = 8;
					laser.GetComponent<UVPatternAnim>().cEnd = 7;
					child(sMagicEffects[(int)EGraphicType.WideLaser].transform.Find("plane").gameObject, laser);
				}
				sEXPParticles = new GameObject("EXPParticles", typeof(ParticleSystem), typeof(EXPParticle));

				sAlterEffects = new GameObject[16];
				// Covers the inclusive range HitFire to BossEnd, indexed by id value, all as Actor
				// effects with life 30.
				for (EAlterEffectID id = EAlterEffectID.HitFire; id <= EAlterEffectID.BossEnd; id++) {
					sAlterEffects[(int)id] = effect(id.ToString(), EEffectType.Actor, 30);
				}

				sVillageBase = mesh("VillageBase");
				child(sVillageBase, mesh("Reactor"));
				child(sVillageBase, mesh("Tragedy"));

				// キャラの頭上の UI: ダメージの数字と MP バー
				sCharaUI = Scenes.Obj("CharaUI", null);
				Scenes.Obj("DamageA", sCharaUI.transform, typeof(UIMultiNumber));
				Scenes.Obj("DamageB", sCharaUI.transform, typeof(UIMultiNumber)).transform.localPosition = new Vector3(20, 20, 0);
				Transform bar = Scenes.Obj("MPBar", sCharaUI.transform).transform;
				// BarRed is created first, so Bar, the later sibling, is drawn over it.
				image("BarRed", bar, 0, 0).GetComponent<Image>().color = new Color(1f, 0f, 0f);
				image("Bar", bar, 0, 0).GetComponent<Image>().color = new Color(0.6f, 0.2f, 1f);

				sBuffEffects = new GameObject[(int)EBuff.MAX];
				// Slots are indexed by EBuff value starting at Poison, so any index below Poison
				// stays null. Each icon sits 60 px above its origin.
				for (EBuff b = EBuff.Poison; b < EBuff.MAX; b++) {
					sBuffEffects[(int)b] = image("Buff" + b, null, 0, 60);
				}
				sAkariAlterEffects = new GameObject[9];
				for (EAkariAlter a = EAkariAlter.LevelUp; a <= EAkariAlter.Cure; a++) {
					// Fills nine slots for LevelUp to Cure inclusive, and each icon also carries
					// AutoAudio.
					sAkariAlterEffects[(int)a] = image("Alter" + a, null, 0, 80, typeof(AutoAudio));
				}

				sPanel = mesh("Panel");
				sBalloon = Scenes.Obj("InfoBalloon", null, typeof(UIInfoBalloon));
				text("Text", image("Balloon", sBalloon.transform, 0, 0).transform, 0, 0);
				// 選択肢 (Answer00～04 と SubText)、値段、スコア
				sAnswers = Scenes.Obj("Answers", null, typeof(UIAnswers));
				for (int i = 0; i < 5; i++) {
					// Builds five choices named Answer00 to Answer04, each with its own SubText
					// child; all start at the same spot.
					text("SubText", image("Answer0" + i, sAnswers.transform, 0, 0).transform, 0, 0);
				}
				sGoldNum = image("GoldNum", null, 0, 0, typeof(UIMultiNumber7), typeof(UIGoldNum));
				sDungeonScore = Scenes.Obj("DungeonScore", null, typeof(UIDungeonScore));
				Transform score_bg = image("ScoreBG", sDungeonScore.transform, 0, 0).transform;
				text("ParameterName", score_bg, -120, 0);
				text("Parameter", score_bg, 120, 0);
				image("BG", sDungeonScore.transform, 0, 0);
				image("ButtonShare", sDungeonScore.transform, 0, -380).GetComponent<RectTransform>().sizeDelta = new Vector2(200, 80);

				// 魔法と道具の説明の窓 (上と下は閉じる時に消える)
				sDescWindow = Scenes.Obj("DescWindow", null, typeof(UIDescWindow));
				GameObject upper = image("UpperWindow", sDescWindow.transform, 0, 250);
				image("Symbol", upper.transform, -150, 0);
				text("Name", upper.transform, 30, 0);
				GameObject below = image("BelowWindow", sDescWindow.transform, 0, 0);
				Transform magic_desc = Scenes.Obj("MagicDesc", below.transform).transform;
				text("ParameterName", magic_desc, -100, 0);
				text("ParameterNum", magic_desc, 100, 0);
				text("Contents", Scenes.Obj("ItemDesc", below.transform).transform, 0, 0);
				foreach (GameObject window in new[] { upper, below }) {
					Scenes.AddTweenAlpha(window, TweenTask.Task00, 1f, 0f, 0.3f);
					Scenes.Controller(window, (int)UIAnimID.UIDescOff, false, TweenTask.Task00);
				}

				// ダイアログ: OK、文字入力、階の選択
				sDialogOK = dialog("DialogOK", EDialogType.DialogOK, typeof(UIDialog));
				sDialogInput = dialog("DialogInput", EDialogType.DialogInput, typeof(UIDialog));
				Scenes.Obj("InputField", sDialogInput.transform, typeof(InputField));
				sDialogFloor = dialog("DialogFloor", EDialogType.DialogFloor, typeof(UIFloorDialog));
				image("FloorNum", sDialogFloor.transform, 0, 0, typeof(UIMultiNumber7));
				// Adds the floor number image and a fixed floor-unit label 60 px to its right.
				text("FloorUnit", sDialogFloor.transform, 60, 0).GetComponent<Text>().text = "階";

				// 始まりの場面: タイトルロゴと文、倒れているトラジディ
				sIntroScreen = Scenes.Obj("IntroScreen", null);
				image("TitleLogo", sIntroScreen.transform, 0, 300);
				text("Text", sIntroScreen.transform, 0, 0);
				sTragedy = new GameObject("TragedyIntro");
				child(sTragedy, mesh("stand"));
				child(sTragedy, mesh("lay"));

				// MapBlock and MapMark reach UI2DMap as pfRoadBlock and pfObjBlock in buildUI.
				sRoadBlock = image("MapBlock", null, 0, 0);
				sObjBlock = image("MapMark", null, 0, 0);
			}
			finally {
				EngineHost.EndPrefabs();
			}
		}

		// 見た目が character_plane のキャラクター
		static GameObject character(string name, params Type[] components)
		{
			// Every character, whether prefab or Akari, draws through a child named
			// character_plane. ScreenPrint reports that plane under this object's name.
			GameObject go = new GameObject(name, components);
			child(go, mesh("character_plane"));
			return go;
		}

		static GameObject mesh(string name, params Type[] components)
		{
			// Only a MeshRenderer is added, with no mesh or material. The enabled renderer is what
			// makes ScreenPrint list the object in its world section.
			GameObject go = new GameObject(name, components);
			go.AddComponent<MeshRenderer>();
			return go;
		}

		static GameObject dialog(string name, EDialogType type, Type component)
		{
			GameObject go = image(name, null, 0, 0, component);
			go.GetComponent<UIDialog>().mDialogType = type;
			text("TextBox", go.transform, 0, 30);
			image("ButtonOK", go.transform, 0, -60).GetComponent<RectTransform>().sizeDelta = new Vector2(160, 60);
			return go;
		}

		static GameObject effect(string name, EEffectType type, int life)
		{
			// cLife is the lifetime the caller passes (120 for flying magic, 30 otherwise), and
			// the picture is the child named plane.
			GameObject go = new GameObject(name, typeof(EffectBase));
			go.GetComponent<EffectBase>().cType = type;
			go.GetComponent<EffectBase>().cLife = life;
			child(go, mesh("plane"));
			return go;
		}

		static void child(GameObject parent, GameObject go)
		{
			// worldPositionStays false keeps the child's local position, rotation and scale, so a
			// fresh object sits exactly at its parent's origin.
			go.transform.SetParent(parent.transform, false);
		}

		static GameObject image(string name, Transform parent, float x, float y, params Type[] components)
		{
			// Scenes.Obj adds the Image, and the extra components follow in argument order. With a
			// null parent, the local position is the world position.
			GameObject go = Scenes.Obj(name, parent, typeof(Image));
			foreach (Type t in components) {
				go.AddComponent(t);
			}
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		// 韓・繁・簡では代替フォント
		static GameObject text(string name, Transform parent, float x, float y)
		{
			GameObject go = Scenes.Obj(name, parent, typeof(Text), typeof(UIFontChanger));
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		// 空の画像 name_00, name_01, ...
		static Sprite[] sprites(string name, int count)
		{
			Sprite[] list = new Sprite[count];
			for (int i = 0; i < count; i++) {
				// Indexes are zero-padded to two digits, so sprites("UI/Hint/hint", 4) loads
				// hint_00 to hint_03. Resources.Load returns null for a missing path, and that
				// null stays in the array.
				list[i] = Resources.Load<Sprite>(string.Format("{0}_{1:00}", name, i));
			}
			return list;
		}
	}
}
