/*
 * Enters the ending scene straight from the title through the sequence loader. It checks the
 * credit text in Japanese and in English, that key C returns to the title, and that the ending
 * returns to the title by itself.
 */
using PlayerHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class EndingTests
	{
		// タイトルから SequenceLoader.enterEnding で入る (最後のイベント 36 と同じ呼び出し)
		static void enterEnding(ELanguage lang)
		{
			GameRun.Start(GameRun.NewDataDir(), "wait 120");
			SequenceData.GetInstance().setLanguage(lang);
			GameObject.Find("_Master").GetComponent<Master>().getLoader().enterEnding();
			GameRun.Run("wait 80");
		}

		static string text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

		[Fact]
		public void CreditsShowInTheLanguageAndKeyCGoesBackToTheTitle()
		{
			enterEnding(ELanguage.JP);
			Assert.Contains("Ending_m", EngineHost.LoadedScenes());
			Assert.DoesNotContain("Title_m", EngineHost.LoadedScenes());
			string screen = ScreenPrint.Describe();
			Assert.Contains("Text Text01 (0,0): 企画", screen);
			Assert.Contains("Text Name (0,0) (0,0): スタッフA", screen);
			Assert.Contains("Image CS02 (0,0): CS_02", screen);
			Assert.Equal("スタッフE", GameObject.Find("Text06").transform.Find("Name2").GetComponent<Text>().text);
			Assert.Equal("おしまい\nありがとうございました", text("FinText"));

			// Key C leaves the credits early; 80 frames later only the title scene is loaded.
			GameRun.Run("key C", "wait 80");
			Assert.Contains("Title_m", EngineHost.LoadedScenes());
			Assert.DoesNotContain("Ending_m", EngineHost.LoadedScenes());
			Assert.DoesNotContain("Exception", GameRun.Output);
		}

		[Fact]
		public void EndingReturnsByItselfAfter228Seconds()
		{
			enterEnding(ELanguage.EN);
			Assert.Equal("Test Play", text("Text10"));
			Assert.Equal("Staff I", GameObject.Find("Text10").transform.Find("Name").GetComponent<Text>().text);
			Assert.Equal("You the player", GameObject.Find("Text12").transform.Find("Name").GetComponent<Text>().text);
			// At 60 frames a second, the 80 frames in enterEnding plus these 13600 make 13680
			// frames, exactly 228 seconds, and the ending is still loaded; 200 more frames bring
			// back the title.
			GameRun.Run("wait 13600");
			Assert.Contains("Ending_m", EngineHost.LoadedScenes());
			GameRun.Run("wait 200");
			Assert.Contains("Title_m", EngineHost.LoadedScenes());
			Assert.DoesNotContain("Ending_m", EngineHost.LoadedScenes());
		}
	}
}
