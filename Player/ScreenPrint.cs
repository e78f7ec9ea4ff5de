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
		/// <summary>
		/// A group with more places than this prints only its count.
		/// </summary>
		const int cListMax = 8;

		public static string Describe()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen: frame {0}, {1:F2} s ---", Time.frameCount, Time.time));
			sb.AppendLine("scenes: " + string.Join(", ", EngineHost.LoadedScenes()));
			// Lists root objects whose scene is DontDestroyOnLoad.
			sb.AppendLine("kept across loads: " + string.Join(", ", EngineHost.AllGameObjects().Where(go => go.transform.parent == null && EngineHost.SceneOf(go) == "DontDestroyOnLoad").Select(go => go.name)));
			// 同じ名前の物体は一行にまとめ、場所を並べる (8 個を超えたら数だけ)。UI の場所はタップする画素 (中心)
			Dictionary<string, List<string>> world = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> ui = new Dictionary<string, List<string>>();
			foreach (GameObject go in EngineHost.AllGameObjects()) {
				if (!go.activeInHierarchy || offScreen(go.transform)) {
					continue;
				}
				Vector3 p = go.transform.position;
				Text text = go.GetComponent<Text>();
				if (text != null && text.enabled) {
					// 複数行の文は一行ずつ、行の高さ (fontSize × lineSpacing) ごとに上から
					string[] rows = text.text.Replace("\r", "").TrimEnd('\n').Split('\n');
					float h = text.fontSize * text.lineSpacing;
					for (int i = 0; i < rows.Length; i++) {
						if (rows[i].Length > 0) {
							// Row i is offset from the center by h * ((n - 1) / 2 - i). With 3
							// rows and h = 20, they land 20 above p.y, at p.y and 20 below it.
							// Empty rows are skipped but keep their slot.
							add(ui, "Text " + go.name + "\t: " + rows[i], at(p.x, p.y + h * ((rows.Length - 1) / 2f - i)));
						}
					}
				}
				Image image = go.GetComponent<Image>();
				// An Image at alpha 0 is left out, so fully faded overlays don't show.
				if (image != null && image.enabled && image.color.a > 0f) {
					add(ui, "Image " + go.name + "\t: " + (image.sprite != null ? image.sprite.name : "(plain)") + string.Format(CultureInfo.InvariantCulture, " alpha {0:F2}", image.color.a), at(p.x, p.y));
				}
				Renderer renderer = go.GetComponent<Renderer>();
				if (renderer != null && renderer.enabled) {
					// 絵の板 (キャラ・道具・魔法の子) は持ち主の名前で出す
					bool is_plane = go.name == "character_plane" || go.name == "plane" || go.name == "Pane";
					// (Clone) is stripped so instantiated copies group under one key with each
					// other.
					string key = (is_plane && go.transform.parent != null ? go.transform.parent.name : go.name).Replace("(Clone)", "");
					// The trailing tab gives world keys an empty second part at the split below.
					add(world, key + "\t", string.Format(CultureInfo.InvariantCulture, "({0:0.#},{1:0.#},{2:0.#})", p.x, p.y, p.z));
				}
			}
			// UI lines print before world lines.
			foreach (Dictionary<string, List<string>> lines in new[] { ui, world }) {
				foreach (KeyValuePair<string, List<string>> kv in lines) {
					string[] line = kv.Key.Split('\t', 2);
					int n = kv.Value.Count;
					// Splitting at the first tab puts the place list between name and text. The
					// key "Text Log\t: hi" with one place gives "Text Log (540,660): hi". Three
					// entries give "3 x Text Log" followed by the three places, and nine or more
					// give the count with no places.
					sb.AppendLine((n > 1 ? n + " x " : "") + line[0] + (n > cListMax ? "" : " " + string.Join(" ", kv.Value)) + line[1]);
				}
			}
			describeFloor(sb);
			sb.AppendLine("cues: " + string.Join(", ", CriAtom.PlayingCues()));
			sb.AppendLine("cue sheets: " + string.Join(", ", CriAtom.CueSheets()));
			return sb.ToString();
		}

		// 画面の外に退けてある UI は見えない
		static bool offScreen(Transform t)
		{
			Vector3 p = t.position;
			// Only UI objects can be off-screen, and the edges count as on-screen: x from 0 to
			// Screen.width inclusive stays visible.
			return t is RectTransform && (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height);
		}

		static string at(float x, float y)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", x, y);
		}

		static void add(Dictionary<string, List<string>> lines, string key, string place)
		{
			if (!lines.ContainsKey(key)) {
				lines[key] = new List<string>();
			}
			lines[key].Add(place);
		}

		// ダンジョンの階と地図: 一行がフロアの一行 (上が北)
		// # 壁  ~ 水  . 部屋  , 通路  + 入口  @ アカリ  E 敵  B ボス  F 味方  * アイテム  > 出口  ^ 罠などの床の物
		static void describeFloor(StringBuilder sb)
		{
			GameObject go = GameObject.Find("World");
			World world = go != null ? go.GetComponent<World>() : null;
			// No floor section is printed until a World with floor data and Akari exists.
			if (world == null || world.getDungeonManager().getFloorData() == null || world.getAkari() == null) {
				return;
			}
			DungeonManager dm = world.getDungeonManager();
			FloorData fd = dm.getFloorData();
			sb.AppendLine(string.Format("dungeon {0} floor {1} turn {2}", dm.getDungeonID(), dm.getFloor(), dm.getTurn()));
			// The grid is a fixed 50 rows by 60 columns, and any cell that is not room, path,
			// entrance or water prints as #.
			char[,] map = new char[50, 60];
			for (int y = 0; y < 50; y++) {
				for (int x = 0; x < 60; x++) {
					ECellType type = fd.getCellType(x, y);
					map[y, x] = type == ECellType.RoomFloor ? '.' : type == ECellType.PathFloor ? ',' : type == ECellType.Entrance ? '+' : type == ECellType.Water ? '~' : '#';
				}
			}
			FloorObjManager objs = world.getFloorObjManager();
			// Marks are drawn in the order floor objects, items, characters, Akari, so on a shared
			// cell the later mark wins and @ overrides everything below it.
			for (int i = 0; i < objs.getFloorObjNum(); i++) {
				FloorObj obj = objs.getFloorObjUnSafe(i);
				mark(map, obj.getPos(), obj.getType() == EObjType.Exit ? '>' : '^');
			}
			ItemManager items = world.getItemManager();
			for (int i = 0; i < items.getFloorItemNum(); i++) {
				mark(map, items.getFloorItemUnSafe(i).getPosition(), '*');
			}
			CharaManager charas = world.getCharaManager();
			for (int i = 0; i < charas.getCharaNum(); i++) {
				CharaBase chara = charas.getChara(i);
				mark(map, chara.getPosition(), chara.isFriend() ? 'F' : chara.isBoss() ? 'B' : 'E');
			}
			mark(map, world.getAkari().getPosition(), '@');
			// Prints the highest y first so north is on top.
			for (int y = 49; y >= 0; y--) {
				char[] row = new char[60];
				for (int x = 0; x < 60; x++) {
					row[x] = map[y, x];
				}
				sb.AppendLine(new string(row));
			}
		}

		static void mark(char[,] map, Point2D p, char c)
		{
			// Positions that isOutArea rejects are skipped instead of being written into the
			// array.
			if (!FloorData.isOutArea(p.x, p.y)) {
				map[p.y, p.x] = c;
			}
		}
	}
}
