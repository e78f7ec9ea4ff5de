/*
 * Enumerates animatable properties, tween curve shapes and easing families.
 */
using UnityEngine;

namespace SELLEZO
{
	public enum EAnimType
	{
		Invalid	= -1,

		Position,
		Rotation,
		Scale,
		Color,
		Alpha,
		SpriteList,
		Size,
		/// <summary>
		/// Max equals 7, the count of animatable properties after Invalid at -1.
		/// </summary>
		Max,
	}

	public enum ETweenType
	{
		Invalid	= -1,

		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		Jump,
		SinCurve,
	}

	public enum EEaseType
	{
		Quad,
		Cube,
		Quart,
		Quint,
		Circular,
		Expo,
		Back,
		Bounce,
	}
}
