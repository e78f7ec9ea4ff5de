/*
 * Declares selectables that add a disabled-highlight look as a sprite, color or trigger,
 * per-direction auto-navigation flags and a cancel event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {
	/// <summary>
	/// Extending ICancelHandler means implementers must also provide OnCancel for EventSystem
	/// cancel events.
	/// </summary>
	public interface ICustomSelectable : ICancelHandler {
		Sprite disabledHighlightedSprite { get; set; }
		Color disabledHighlightedColor { get; set; }
		string disabledHighlightedTrigger { get; set; }
        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }
		event UnityAction CancelEvent;
	}
}
