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
			EngineHost.Reset(GameRun.NewDataDir());
			GameObject sprite = new GameObject("Sprite", typeof(Image), typeof(SMCUISpriteActor));
			sprite.GetComponent<SMCUISpriteActor>().Duration = 1f;
			sprite.AddComponent<SELLEZOAnimAlpha>();
			sprite.AddComponent<SELLEZOAnimPosition>().To = new Vector3(100f, 0f, 0f);
			GameObject timeline = new GameObject("Timeline");
			sprite.transform.SetParent(timeline.transform, false);
			SELLEZOManager manager = timeline.AddComponent<SELLEZOManager>();
			EngineHost.Step();
			manager.playAllThrough();
			for (int i = 0; i < 30; i++) {
				EngineHost.Step();
			}
			Assert.InRange(sprite.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
			Assert.InRange(sprite.transform.localPosition.x, 40f, 60f);
			Assert.True(sprite.GetComponent<Image>().enabled);

			// 1 秒で終わり: 最後の値で止まり、絵は消える
			for (int i = 0; i < 40; i++) {
				EngineHost.Step();
			}
			Assert.Equal(1f, sprite.GetComponent<CanvasGroup>().alpha);
			Assert.Equal(100f, sprite.transform.localPosition.x);
			Assert.False(sprite.GetComponent<Image>().enabled);
		}
	}
}
