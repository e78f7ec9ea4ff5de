/*
 * Picks a display color for each actor type: UISprite gets a pinkish tint, Music gets a cyan tint,
 * and every other type gets light grey.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class EActorNodeColor
	{
		public EActorNodeColor()
		{
		}

		public static Color get(EActorType type)
		{
			switch (type)
			{
			case EActorType.UISprite:
				return new Color(0.9f, 0.8f, 0.8f);
			case EActorType.Music:
				return new Color(0.7f, 1f, 1f);
			}
			return new Color(0.8f, 0.8f, 0.8f);
		}
	}
}
