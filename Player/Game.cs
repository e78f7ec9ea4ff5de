// Start program: boots the game, runs the frame loop and carries out the input commands of DESIGN.md.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerHost
{
	public static class Game
	{
		// 新しい世界を作り、起動シーンを読み込む
		public static void Start(string data_dir)
		{
			Directory.CreateDirectory(data_dir);
			EngineHost.Reset(Path.GetFullPath(data_dir), Path.Combine(AppContext.BaseDirectory, "Resources"));
			Rewired.InputHost.Reset();
			CriAtom.ResetHost();
			Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.cBoot);
		}

		// 1フレーム進める
		public static void Frame()
		{
			Rewired.InputHost.Latch();
			EngineHost.Step();
		}

		public static void Frames(int n)
		{
			// Stops early once the game asks to quit. An n of 0 or less runs no frame.
			for (int i = 0; i < n && !EngineHost.QuitRequested; i++) {
				Frame();
			}
		}

		// 入力コマンドを一行実行する。終了したら false
		public static bool Run(string line)
		{
			// A # anywhere cuts off the rest of the line, even inside the text of a type command:
			// "type a#b" enters just a.
			int hash = line.IndexOf('#');
			if (hash >= 0) {
				line = line.Substring(0, hash);
			}
			line = line.Trim();
			if (line.Length == 0) {
				return !EngineHost.QuitRequested;
			}
			// Words are split on any whitespace. Missing arguments, unparsable numbers and unknown
			// key names throw instead of being reported.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0]) {
				case "wait":
					Frames(Int(w[1]));
					break;
				// tap runs three frames: one with the finger down, then two after release.
				case "tap":
					EngineHost.TouchDown(Num(w[1]), Num(w[2]));
					Frame();
					EngineHost.TouchUp();
					Frames(2);
					break;
				case "press":
					EngineHost.TouchDown(Num(w[1]), Num(w[2]));
					Frames(Int(w[3]));
					EngineHost.TouchUp();
					Frames(2);
					break;
				case "flick":
					const int cFlickFrames = 4;
					EngineHost.TouchDown(Num(w[1]), Num(w[2]));
					Frame();
					// Makes four moves at t = 0.25, 0.5, 0.75 and 1, so "flick 0 0 100 0" moves to
					// x 25, 50, 75 and 100, seven frames in all.
					for (int i = 1; i <= cFlickFrames; i++) {
						float t = (float)i / cFlickFrames;
						EngineHost.TouchMove(Mathf.Lerp(Num(w[1]), Num(w[3]), t), Mathf.Lerp(Num(w[2]), Num(w[4]), t));
						Frame();
					}
					EngineHost.TouchUp();
					Frames(2);
					break;
				case "key":
					EngineHost.KeyDown(Key(w[1]));
					Frame();
					EngineHost.KeyUp(Key(w[1]));
					Frame();
					break;
				case "hold":
				case "release":
					// Rewired のアクション名か KeyCode
					if (Rewired.InputHost.IsAction(w[1])) {
						Rewired.InputHost.HoldButton(w[1], w[0] == "hold");
					} else if (w[0] == "hold") {
						EngineHost.KeyDown(Key(w[1]));
					} else {
						EngineHost.KeyUp(Key(w[1]));
					}
					Frame();
					break;
				case "button":
					Rewired.InputHost.PressButton(w[1]);
					Frame();
					break;
				case "axis":
					Rewired.InputHost.SetAxis(w[1], Num(w[2]));
					Frame();
					break;
				case "type":
					// Substring(4) drops the word type from the trimmed line and keeps any spaces
					// inside the text.
					typeText(line.Substring(4).Trim());
					Frame();
					break;
				case "screen":
					// screen prints without advancing a frame, as do blank lines and unknown
					// commands.
					Console.Write(ScreenPrint.Describe());
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
			if (EngineHost.QuitRequested) {
				Console.WriteLine("Application.Quit");
			}
			return !EngineHost.QuitRequested;
		}

		// 有効な InputField に文字を入れて編集を終える
		static void typeText(string text)
		{
			// Takes the first active InputField in AllGameObjects order and calls onEndEdit
			// directly, as if editing had ended.
			foreach (GameObject go in EngineHost.AllGameObjects()) {
				InputField field = go.GetComponent<InputField>();
				if (field != null && go.activeInHierarchy) {
					field.text = text;
					field.onEndEdit.Invoke(text);
					return;
				}
			}
			Console.WriteLine("type: no active InputField");
		}

		static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
		static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }
	}
}
