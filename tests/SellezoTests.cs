/*
 * Runs timeline and tween components on a bare engine host, stepping frames by hand and checking
 * alpha, position, size, rotation and sprite visibility part way and at the end. A timeline here
 * is a Timeline object with the sprite as its child and a SELLEZOManager on it. Each one steps
 * once, then either plays or seeks, and further steps move time on. The UI tweens in the last test
 * are played on their own, with no manager.
 */
using SELLEZO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class SellezoTests
	{
		// README の例: 1 秒で現れて右へ 100 動く絵
		[Fact]
		public void TheReadmeTimelineFadesAndSlidesItsSprite()
		{
			// Reset with a new directory gives a clean host for each test.
			EngineHost.Reset(GameRun.NewDataDir());
			GameObject sprite = new GameObject("Sprite", typeof(Image), typeof(SMCUISpriteActor));
			sprite.GetComponent<SMCUISpriteActor>().Duration = 1f;
			sprite.AddComponent<SELLEZOAnimAlpha>();
			sprite.AddComponent<SELLEZOAnimPosition>().To = new Vector3(100f, 0f, 0f);
			GameObject timeline = new GameObject("Timeline");
			// worldPositionStays false keeps the local position at 0, so To is a local offset.
			sprite.transform.SetParent(timeline.transform, false);
			SELLEZOManager manager = timeline.AddComponent<SELLEZOManager>();
			// Steps once before playAllThrough, as every timeline test here does.
			EngineHost.Step();
			manager.playAllThrough();
			for (int i = 0; i < 30; i++) {
				EngineHost.Step();
			}
			// After 30 steps, alpha and x must both be about halfway through the 1-second
			// duration.
			Assert.InRange(sprite.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
			Assert.InRange(sprite.transform.localPosition.x, 40f, 60f);
			Assert.True(sprite.GetComponent<Image>().enabled);

			// 1 秒で終わり: 最後の値で止まり、絵は消える
			for (int i = 0; i < 40; i++) {
				EngineHost.Step();
			}
			Assert.Equal(1f, sprite.GetComponent<CanvasGroup>().alpha);
			Assert.Equal(100f, sprite.transform.localPosition.x);
			// The Image is turned off once the actor's time is over, while the animated values
			// stay at their last values.
			Assert.False(sprite.GetComponent<Image>().enabled);
		}

		// 1 秒の役者の絵に動きを付けて、frames だけ流す
		static GameObject playSprite(System.Action<GameObject> animate, int frames)
		{
			EngineHost.Reset(GameRun.NewDataDir());
			GameObject sprite = new GameObject("Sprite", typeof(Image), typeof(SMCUISpriteActor));
			sprite.GetComponent<SMCUISpriteActor>().Duration = 1f;
			animate(sprite);
			GameObject timeline = new GameObject("Timeline");
			sprite.transform.SetParent(timeline.transform, false);
			SELLEZOManager manager = timeline.AddComponent<SELLEZOManager>();
			EngineHost.Step();
			manager.playAllThrough();
			for (int i = 0; i < frames; i++) {
				EngineHost.Step();
			}
			return sprite;
		}

		// 緩急つき (EaseInOut の Cube) でも最後は To で止まる
		[Fact]
		public void AnEaseInOutCubeTimelineEndsAtItsTargets()
		{
			GameObject sprite = playSprite(s => {
				SELLEZOAnimAlpha alpha = s.AddComponent<SELLEZOAnimAlpha>();
				alpha.TweenType = SELLEZO.ETweenType.EaseInOut;
				alpha.EaseType = EEaseType.Cube;
				SELLEZOAnimSize size = s.AddComponent<SELLEZOAnimSize>();
				size.TweenType = SELLEZO.ETweenType.EaseInOut;
				size.EaseType = EEaseType.Cube;
				size.To = new Vector3(200f, 100f, 0f);
			}, 70);
			Assert.Equal(1f, sprite.GetComponent<CanvasGroup>().alpha);
			Assert.Equal(new Vector2(200f, 100f), sprite.GetComponent<RectTransform>().sizeDelta);
		}

		// Expo の消え方は From から始まる (0 に飛ばない)
		[Fact]
		public void AnExpoFadeOutStartsFromItsFromAlpha()
		{
			GameObject sprite = playSprite(s => {
				SELLEZOAnimAlpha alpha = s.AddComponent<SELLEZOAnimAlpha>();
				alpha.TweenType = SELLEZO.ETweenType.EaseIn;
				alpha.EaseType = EEaseType.Expo;
				alpha.From = 1f;
				alpha.To = 0f;
			}, 30);
			// EaseIn Expo moves little at first, so after 30 steps alpha is still near From, 1.
			Assert.InRange(sprite.GetComponent<CanvasGroup>().alpha, 0.9f, 1f);
		}

		// 1 秒後に始まる役者: 終わりへ送ってから動きの始まる前へ戻すと From に戻る
		[Fact]
		public void SeekingBackBeforeADelayedAnimatorPutsItAtItsStart()
		{
			EngineHost.Reset(GameRun.NewDataDir());
			GameObject sprite = new GameObject("Sprite", typeof(Image), typeof(SMCUISpriteActor));
			SMCUISpriteActor actor = sprite.GetComponent<SMCUISpriteActor>();
			// The actor runs from 1 to 3 seconds, and its motion waits a further 0.5 after
			// starting.
			actor.Begin = 1f;
			actor.Duration = 2f;
			SELLEZOAnimPosition position = sprite.AddComponent<SELLEZOAnimPosition>();
			position.WaitTime = 0.5f;
			position.To = new Vector3(100f, 0f, 0f);
			GameObject timeline = new GameObject("Timeline");
			sprite.transform.SetParent(timeline.transform, false);
			SELLEZOManager manager = timeline.AddComponent<SELLEZOManager>();
			EngineHost.Step();
			manager.seek(3f);
			// Seeking applies at once, with no step; at 3 seconds the motion is at its end.
			Assert.Equal(100f, sprite.transform.localPosition.x);
			manager.seek(1.2f);
			// 1.2 falls before the motion starts, so x is back at From, 0 here.
			Assert.Equal(0f, sprite.transform.localPosition.x);
		}

		// UI のトゥイーン: InQuad と InOutCube も最後は To で止まる
		[Fact]
		public void UITweensWithInQuadAndInOutCubeEndAtTheirTargets()
		{
			EngineHost.Reset(GameRun.NewDataDir());
			GameObject go = new GameObject("Panel");
			TweenRotation rotation = go.AddComponent<TweenRotation>();
			rotation.TweenType = ETweenType.InQuad;
			rotation.To = new Vector3(0f, 0f, 90f);
			TweenPositionAxis position = go.AddComponent<TweenPositionAxis>();
			position.TweenType = ETweenType.InQuad;
			position.XAxis = true;
			position.To = new Vector3(100f, 0f, 0f);
			TweenScaleAxis scale = go.AddComponent<TweenScaleAxis>();
			scale.TweenType = ETweenType.InOutCube;
			scale.XAxis = true;
			scale.From = Vector3.one;
			scale.To = new Vector3(2f, 1f, 1f);
			// Each tween is started on its own; 70 steps take all three to the end.
			rotation.play();
			position.play();
			scale.play();
			for (int i = 0; i < 70; i++) {
				EngineHost.Step();
			}
			// A range is used because Euler angles read back from the rotation may not be exactly
			// 90.
			Assert.InRange(go.transform.localEulerAngles.z, 89.9f, 90.1f);
			Assert.Equal(100f, go.transform.localPosition.x);
			Assert.Equal(2f, go.transform.localScale.x);
		}
	}
}
