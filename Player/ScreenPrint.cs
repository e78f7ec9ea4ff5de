// Start program: the `screen` command, a text picture of what the renderer would show.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerHost
{
	public static class ScreenPrint
	{
		public static string Describe()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen: frame {0}, {1:F2} s ---", Time.frameCount, Time.time));
			sb.AppendLine("scenes: " + string.Join(", ", EngineHost.LoadedScenes()));
			sb.AppendLine("kept across loads: " + string.Join(", ", EngineHost.AllGameObjects().Where(go => go.transform.parent == null && EngineHost.SceneOf(go) == "DontDestroyOnLoad").Select(go => go.name)));
			// 同じ名前の物体は一行にまとめる
			Dictionary<string, List<string>> world = new Dictionary<string, List<string>>();
			foreach (GameObject go in EngineHost.AllGameObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				Text text = go.GetComponent<Text>();
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) {
					sb.AppendLine("Text " + go.name + ": " + text.text.TrimEnd('\n', '\r').Replace("\r", "").Replace("\n", " | "));
				}
				Image image = go.GetComponent<Image>();
				if (image != null && image.enabled && image.color.a > 0f) {
					sb.AppendLine("Image " + go.name + ": " + (image.sprite != null ? image.sprite.name : "(plain)") + string.Format(CultureInfo.InvariantCulture, " alpha {0:F2}", image.color.a));
				}
				Renderer renderer = go.GetComponent<Renderer>();
				if (renderer != null && renderer.enabled) {
					string key = go.name.Replace("(Clone)", "");
					if (!world.ContainsKey(key)) {
						world[key] = new List<string>();
					}
					Vector3 p = go.transform.position;
					world[key].Add(string.Format(CultureInfo.InvariantCulture, "({0:0.#},{1:0.#},{2:0.#})", p.x, p.y, p.z));
				}
			}
			foreach (KeyValuePair<string, List<string>> kv in world) {
				sb.AppendLine((kv.Value.Count > 1 ? kv.Value.Count + " x " : "") + kv.Key + " " + string.Join(" ", kv.Value));
			}
			sb.AppendLine("cues: " + string.Join(", ", CriAtom.PlayingCues()));
			return sb.ToString();
		}
	}
}
