// Stand-in for the Rewired input plug-in: players, actions and controller maps, fed by the start program.
using System.Collections.Generic;
using System.Linq;

namespace Rewired {
  public static class InputHost {
    static readonly List<string> pending = new List<string>();
    static readonly List<string> held = new List<string>();
    internal static readonly List<string> pressed = new List<string>();
    internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static void PressButton(string action) { if (!pending.Contains(action)) pending.Add(action); }
    public static void SetAxis(string action, float value) { axes[action] = value; }
    public static bool IsAction(string name) => ReInput.mapping.IsKnown(name);
    public static void HoldButton(string action, bool down) { held.Remove(action); if (down) held.Add(action); }
    public static void Latch() { pressed.Clear(); pressed.AddRange(pending.Union(held)); pending.Clear(); }
    public static void Reset() {
      pending.Clear(); held.Clear(); pressed.Clear(); axes.Clear();
      foreach (Player p in ReInput.players.all.Values) p.ResetMaps();
    }
  }

  public static class ReInput {
    /// <summary>
    /// Always true in this stub, whereas Rewired reports false until its input manager has finished
    /// initializing.
    /// </summary>
    public static bool isReady => true;
    public static PlayerHelper players { get; } = new PlayerHelper();
    public static MappingHelper mapping { get; } = new MappingHelper();

    public sealed class PlayerHelper {
      internal readonly Dictionary<int, Player> all = new Dictionary<int, Player>();
      public Player GetPlayer(int playerId) {
        if (!all.TryGetValue(playerId, out Player p)) all[playerId] = p = new Player(playerId);
        return p;
      }
    }

    public sealed class MappingHelper {
      static readonly string[] known = { "Decide", "Cancel", "Focus", "Menu", "Magic", "Skew", "Reset", "XHorizontal", "XVertical" };
      readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
      readonly List<InputAction> byId = new List<InputAction>();
      internal MappingHelper() { foreach (string n in known) GetAction(n); }
      public InputAction GetAction(string name) {
        if (name == null) return null;
        // An unknown name creates and registers a new action here, where Rewired returns null for
        // an action it does not know.
        if (!actions.TryGetValue(name, out InputAction a)) { actions[name] = a = new InputAction(byId.Count, name); byId.Add(a); }
        return a;
      }
      internal InputAction GetAction(int id) => id >= 0 && id < byId.Count ? byId[id] : null;
      internal bool IsKnown(string name) => known.Contains(name);
    }
  }

  public sealed class InputAction {
    public int id { get; }
    public string name { get; }
    internal InputAction(int id, string name) { this.id = id; this.name = name; }
  }
}
