/*
 * Picks a display color for each animation type from a fixed table indexed by the enum's integer
 * value, with Invalid mapped to white.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class EAnimNodeColor
	{
		public EAnimNodeColor()
		{
		}

		public static Color get(EAnimType type)
		{
			return type == EAnimType.Invalid ? Color.white : color_table[(int)type];
		}

		/// <summary>
		/// Holds seven entries, the same count as SELLEZOActor.cAnimTypeMax, so get must only
		/// receive types whose integer value is below seven.
		/// </summary>
		public static Color[] color_table = new[]
		{
			new Color(0.9411765f, 0.47058824f, 0.47058824f),
			new Color(0.3137255f, 0.47058824f, 1f),
			new Color(0.15686275f, 1f, 0.23529412f),
			new Color(0.3137255f, 0.47058824f, 0.9411765f),
			new Color(0.47058824f, 0.47058824f, 1f),
			new Color(0.50980395f, 0.8627451f, 0.54901963f),
			new Color(0.9019608f, 0.3137255f, 0.54901963f)
		};
	}
}
