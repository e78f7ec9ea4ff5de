// Stand-in for Rewired's controllers and controller maps: element maps kept in memory, saved and loaded as XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Rewired {
  public enum Pole { Positive = 0, Negative = 1 }
  public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
  public enum ControllerType { Keyboard = 0, Joystick = 2 }
  public enum ControllerElementType { Axis = 0, Button = 1 }

  public struct ControllerPollingInfo {
    public ControllerType controllerType { get; }
    public ControllerElementType elementType { get; }
    public int elementIdentifierId { get; }
    internal ControllerPollingInfo(ControllerType c, ControllerElementType e, int id) { controllerType = c; elementType = e; elementIdentifierId = id; }
  }

  public abstract class Controller {
    public int id { get; }
    internal Controller(int id) { this.id = id; }
    /// <summary>
    /// Rewired polls this controller's hardware for a pressed element. This stub instead reads the
    /// first entry of InputHost.pressed, ignores which controller it is, and reports that action's
    /// id as the element id, always as a joystick button; with nothing pressed the id is -1.
    /// </summary>
    public ControllerPollingInfo PollForFirstElementDown() {
      if (InputHost.pressed.Count == 0) return new ControllerPollingInfo(ControllerType.Joystick, ControllerElementType.Button, -1);
      return new ControllerPollingInfo(ControllerType.Joystick, ControllerElementType.Button, ReInput.mapping.GetAction(InputHost.pressed[0]).id);
    }
  }

  public abstract class ControllerWithAxes : Controller {
    internal ControllerWithAxes(int id) : base(id) { }
    public abstract float GetAxis(int axisIndex);
  }

  public sealed class Joystick : ControllerWithAxes {
    readonly Player player;
    internal Joystick(int id, Player player) : base(id) { this.player = player; }
    /// <summary>
    /// Rewired reads the physical axis. This stub maps the index back through this player's
    /// joystick maps to an action and returns that action's value, negated when inverted, or 0 when
    /// no axis element uses the index.
    /// </summary>
    public override float GetAxis(int axisIndex) {
      foreach (JoystickMap m in player.controllers.maps.GetMaps<JoystickMap>(id))
        foreach (ActionElementMap e in m.elements)
          if (e.elementType == ControllerElementType.Axis && e.elementIdentifierId == axisIndex) {
            InputAction a = ReInput.mapping.GetAction(e.actionId);
            float v = a != null ? player.GetAxis(a.name) : 0f;
            return e.invert ? -v : v;
          }
      return 0f;
    }
  }

  public sealed record ActionElementMap(int id, int actionId, Pole axisContribution, int elementIdentifierId,
    ControllerElementType elementType, AxisRange axisRange, bool invert);

  public class ControllerMap {
    internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();
    int nextElementId;
    public int id { get; }
    public ControllerType controllerType { get; }
    public int controllerId { get; }
    internal ControllerMap(int id, ControllerType controllerType, int controllerId) { this.id = id; this.controllerType = controllerType; this.controllerId = controllerId; }

    public bool DeleteElementMap(int elementMapId) => elements.RemoveAll(e => e.id == elementMapId) > 0;
    public ActionElementMap[] GetElementMapsWithAction(int actionId) => elements.Where(e => e.actionId == actionId).ToArray();
    public ActionElementMap[] GetButtonMapsWithAction(int actionId) => elements.Where(e => e.actionId == actionId && e.elementType == ControllerElementType.Button).ToArray();

    internal void Add(int actionId, Pole pole, int elementId, ControllerElementType type, AxisRange range, bool invert, int id = -1) {
      if (id < 0) id = nextElementId;
      nextElementId = Math.Max(nextElementId, id + 1);
      elements.Add(new ActionElementMap(id, actionId, pole, elementId, type, range, invert));
    }

    public string ToXmlString() => new XElement("ControllerMap",
      new XAttribute("controllerType", controllerType), new XAttribute("controllerId", controllerId), new XAttribute("id", id),
      elements.Select(e => new XElement("ActionElementMap",
        new XAttribute("id", e.id), new XAttribute("actionId", e.actionId), new XAttribute("pole", e.axisContribution),
        new XAttribute("elementIdentifierId", e.elementIdentifierId), new XAttribute("elementType", e.elementType),
        new XAttribute("axisRange", e.axisRange), new XAttribute("invert", e.invert)))).ToString();

    internal static ControllerMap FromXml(ControllerType type, int controllerId, int id, string xml) {
      XElement root;
      try { root = XElement.Parse(xml); } catch (Exception) { return null; }
      if (root.Name != "ControllerMap") return null;
      ControllerMap map = type == ControllerType.Joystick ? new JoystickMap(id, controllerId) : new ControllerMap(id, type, controllerId);
      try {
        foreach (XElement e in root.Elements("ActionElementMap"))
          map.Add((int)e.Attribute("actionId"), Enum.Parse<Pole>((string)e.Attribute("pole")), (int)e.Attribute("elementIdentifierId"),
            Enum.Parse<ControllerElementType>((string)e.Attribute("elementType")), Enum.Parse<AxisRange>((string)e.Attribute("axisRange")),
            (bool)e.Attribute("invert"), (int)e.Attribute("id"));
      } catch (Exception) { return null; }
      return map;
    }
  }

  public class ControllerMapWithAxes : ControllerMap {
    internal ControllerMapWithAxes(int id, ControllerType type, int controllerId) : base(id, type, controllerId) { }
    public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert) {
      Add(actionId, axisContribution, elementIdentifierId, elementType, axisRange, invert);
      return true;
    }
    public ActionElementMap[] GetAxisMapsWithAction(int actionId) => elements.Where(e => e.actionId == actionId && e.elementType == ControllerElementType.Axis).ToArray();
  }

  public sealed class JoystickMap : ControllerMapWithAxes {
    internal JoystickMap(int id, int controllerId) : base(id, ControllerType.Joystick, controllerId) { }
  }
}
