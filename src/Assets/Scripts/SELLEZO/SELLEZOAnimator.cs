/*
 * Base component for one property animation on an actor's GameObject. The owning actor calls setup
 * once and then passes its local time to update. update turns that time into a 0 to 1 ratio over
 * the window from WaitTime to WaitTime plus Duration. It hands the ratio to the subclass's
 * updateImpl, which shapes it with TweenFloat or TweenVector3 according to TweenType and EaseType.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimator : MonoBehaviour
	{
		public EAnimType getAnimType()
		{
			return mAnimType;
		}

		/// <summary>
		/// Subclasses set mAnimType inside setupImpl, so getAnimType only gives a meaningful result
		/// after this call.
		/// </summary>
		public void setup(SELLEZOActor actor)
		{
			mpActor = actor;
			setupImpl();
		}

		protected virtual void setupImpl()
		{
		}

		public virtual void update(float time)
		{
			var localTime = time - WaitTime;
			// SinCurve keeps updating past the end, because its ratio keeps growing and the sine
			// keeps oscillating. For example, WaitTime 1, Duration 2 and time 2 give a ratio of
			// 0.5.
			if (localTime >= 0f && ((localTime <= Duration) || (TweenType == ETweenType.SinCurve)))
			{
				updateImpl(localTime / Duration);
				mIsAvailable = true;
				return;
			}
			// Outside the window the property is written once, with ratio 1 after the end or 0
			// before the start, and then left alone until the window is entered again or
			// invokeForced sets the flag.
			if (mIsAvailable)
			{
				updateImpl((localTime >= 0f) ? 1f : 0f);
				mIsAvailable = false;
			}
		}

		protected virtual void updateImpl(float time_ratio)
		{
		}

		/// <summary>
		/// The actor's seek calls this so that the next update outside the window applies the start
		/// or end pose, even if the animator was never inside its window.
		/// </summary>
		public void invokeForced()
		{
			mIsAvailable = true;
		}

		/// <summary>
		/// Applies Quad, Cube or Expo curves to the ratio. For example, EaseOut Quad from 0 to 10
		/// at ratio 0.5 gives 7.5.
		/// </summary>
		protected Vector3 TweenVector3(ref Vector3 from, ref Vector3 to, float ratio)
		{
			switch (TweenType)
			{
				case ETweenType.Linear:
					return ((to - from) * ratio) + from;
				case ETweenType.EaseIn:
					switch (EaseType)
					{
						case EEaseType.Quad:
							return ((to - from) * ratio * ratio) + from;
						case EEaseType.Cube:
							return (to - from) * ratio * ratio * ratio + from;
						case EEaseType.Expo:
							return ((to - from) * Mathf.Pow(2f, 10f * (ratio - 1f))) + from;
						default:
							return from;
					}
				case ETweenType.EaseOut:
					switch (EaseType)
					{
						case EEaseType.Quad:
							return -(to - from) * ratio * (ratio - 2f) + from;
						case EEaseType.Cube:
							return ((to - from) * ((ratio = ratio - 1f) * ratio * ratio + 1f)) + from;
						case EEaseType.Expo:
							return ((to - from) * (-Mathf.Pow(2f, -10f * ratio) + 1f)) + from;
						default:
							return from;
					}
				case ETweenType.EaseInOut:
					// Doubling the ratio makes the first half ease in and the second half ease
					// out. Quad from 0 to 10 gives 1.25 at 0.25 and 8.75 at 0.75.
					ratio *= 2f;
					switch (EaseType)
					{
						case EEaseType.Quad:
							if (ratio < 1f)
							{
								return ((to - from) / 2f * ratio * ratio) + from;
							}
							return ((-(to - from) / 2f) * (((ratio = ratio - 1f) * (ratio - 2f)) - 1f)) + from;
						case EEaseType.Cube:
							if (ratio < 1f)
							{
								return (to - from) / 2f * ratio * ratio * ratio + from;
							}
							return (to - from) / 2f * ((ratio = ratio - 2f) * ratio * ratio + 2f) + from;
						default:
							return from;
					}
				case ETweenType.Jump:
					return from;
				case ETweenType.SinCurve:
					// Gives the midpoint at ratios 0 and 1 and reaches to at 0.5. From 0 to 10
					// this yields 5, 10 and 5, then 0 at 1.5.
					return (to - from) / 2f * Mathf.Sin(ratio * Mathf.PI) + (to + from) / 2f;
				default:
					return from;
			}
		}

		/// <summary>
		/// Applies the same curves as TweenVector3 to a single float.
		/// </summary>
		protected float TweenFloat(float from, float to, float ratio)
		{
			switch (TweenType)
			{
				case ETweenType.Linear:
					return (to - from) * ratio + from;
				case ETweenType.EaseIn:
					switch (EaseType)
					{
						case EEaseType.Quad:
							return (to - from) * ratio * ratio + from;
						case EEaseType.Cube:
							return (to - from) * ratio * ratio * ratio + from;
						case EEaseType.Expo:
							return (to - from) * Mathf.Pow(2f, 10f * (ratio - 1f)) + from;
						default:
							return from;
					}
				case ETweenType.EaseOut:
					switch (EaseType)
					{
						case EEaseType.Quad:
							return (-(to - from)) * ratio * (ratio - 2f) + from;
						case EEaseType.Cube:
							return (to - from) * ((ratio = ratio - 1f) * ratio * ratio + 1f) + from;
						case EEaseType.Expo:
							return (to - from) * (-Mathf.Pow(2f, -10f * ratio) + 1f) + from;
						default:
							return from;
					}
				case ETweenType.EaseInOut:
					ratio *= 2f;
					switch (EaseType)
					{
						case EEaseType.Quad:
							if (ratio < 1f)
							{
								return (to - from) / 2f * ratio * ratio + from;
							}
							return (-(to - from) / 2f) * (((ratio = ratio - 1f) * (ratio - 2f)) - 1f) + from;
						case EEaseType.Cube:
							if (ratio < 1f)
							{
								return (to - from) / 2f * ratio * ratio * ratio + from;
							}
							return (to - from) / 2f * ((ratio = ratio - 2f) * ratio * ratio + 2f) + from;
						default:
							return from;
					}
				case ETweenType.Jump:
					return from;
				case ETweenType.SinCurve:
					return (to - from) / 2f * Mathf.Sin(ratio * Mathf.PI) + (to + from) / 2f;
				default:
					return from;
			}
		}

		public SELLEZOAnimator()
		{
		}

		public ETweenType TweenType;

		public EEaseType EaseType;

		public float WaitTime;

		public float Duration = 1f;

		protected EAnimType mAnimType = EAnimType.Invalid;

		protected SELLEZOActor mpActor;

		protected bool mIsAvailable;
	}
}
