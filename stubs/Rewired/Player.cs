// Stand-in for the Rewired player: action state from InputHost, and its keyboard and joystick maps in memory.
using System.Collections.Generic;
using System.Linq;

namespace Rewired {
  public sealed class Player {
    public int id { get; }
    public ControllerHelper controllers { get; }
    internal Player(int id) { this.id = id; controllers = new ControllerHelper(this); ResetMaps(); }

    public bool GetButton(string actionName) => InputHost.pressed.Contains(actionName);
    /// <summary>
    /// Same as GetButton here, so a held button reads as down after every latch, whereas Rewired
    /// gives true only on the frame the press begins.
    /// </summary>
    public bool GetButtonDown(string actionName) => InputHost.pressed.Contains(actionName);
    public bool GetAnyButtonDown() => InputHost.pressed.Count > 0;
    public float GetAxis(string actionName) => InputHost.axes.TryGetValue(actionName, out float v) ? v : 0f;
    public float GetAxisRaw(string actionName) => GetAxis(actionName);

    /// <summary>
    /// The argument is ignored, so every map is saved, not only the user-assignable ones.
    /// </summary>
    public PlayerSaveData GetSaveData(bool userAssignableMapsOnly) =>
      new PlayerSaveData(controllers.maps.all.Select(m => new ControllerMapSaveData(m)).ToList());

    internal void ResetMaps() {
      var maps = controllers.maps.all;
      maps.Clear();
      maps.Add(new ControllerMap(0, ControllerType.Keyboard, 0));
      var joy = new JoystickMap(1, 0);
      foreach (string b in new[] { "Decide", "Cancel", "Focus", "Menu", "Magic", "Skew", "Reset" }) {
        int a = ReInput.mapping.GetAction(b).id;
        joy.CreateElementMap(a, Pole.Positive, a, ControllerElementType.Button, AxisRange.Positive, false);
      }
      joy.CreateElementMap(ReInput.mapping.GetAction("XHorizontal").id, Pole.Positive, 0, ControllerElementType.Axis, AxisRange.Full, false);
      joy.CreateElementMap(ReInput.mapping.GetAction("XVertical").id, Pole.Positive, 1, ControllerElementType.Axis, AxisRange.Full, false);
      maps.Add(joy);
    }

    public sealed class ControllerHelper {
      readonly List<Joystick> joysticks;
      public MapHelper maps { get; }
      public IList<Joystick> Joysticks => joysticks;
      internal ControllerHelper(Player p) { maps = new MapHelper(); joysticks = new List<Joystick> { new Joystick(0, p) }; }

      public sealed class MapHelper {
        internal readonly List<ControllerMap> all = new List<ControllerMap>();
        public IEnumerable<T> GetMaps<T>(int controllerId) where T : ControllerMap =>
          all.OfType<T>().Where(m => m.controllerId == controllerId).ToList();
        /// <summary>
        /// The userAssignableOnly argument is ignored, so every map of the given controller type is
        /// removed.
        /// </summary>
        public void ClearMaps(ControllerType controllerType, bool userAssignableOnly) => all.RemoveAll(m => m.controllerType == controllerType);
        public int AddMapFromXml(ControllerType controllerType, int controllerId, string xml) {
          int id = all.Count == 0 ? 0 : all.Max(m => m.id) + 1;
          ControllerMap map = ControllerMap.FromXml(controllerType, controllerId, id, xml);
          if (map == null) return -1;
          all.Add(map);
          return map.id;
        }
      }
    }
  }

  public sealed class PlayerSaveData {
    public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get; }
    internal PlayerSaveData(IEnumerable<ControllerMapSaveData> maps) { AllControllerMapSaveData = maps; }
  }

  public sealed class ControllerMapSaveData {
    public ControllerMap map { get; }
    public ControllerType controllerType => map.controllerType;
    internal ControllerMapSaveData(ControllerMap map) { this.map = map; }
  }
}
