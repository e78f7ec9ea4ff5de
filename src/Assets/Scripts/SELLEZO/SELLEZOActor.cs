/*
 * Base component for one timeline node that drives the animators on its own GameObject and the
 * actors on its direct children, using a time measured from its parent's start. init groups the
 * animators by type and sorts each group by end time. update then moves a Wait, Active, Done state
 * machine, calling invokeActor on entry and quitActor at Begin plus Duration. seek poses the
 * animators for any time and play resets the state; both pass time minus Begin down, so a child's
 * Begin counts from its parent's Begin.
 */
using System;
using System.Collections.Generic;
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOActor : MonoBehaviour
	{
		public EActorType getActorType()
		{
			return mActorType;
		}

		public Transform getTransform()
		{
			return mTransform;
		}

		public bool isActive()
		{
			return mEntity && mEntity.activeSelf;
		}

		public int getChildNum()
		{
			return mpChildren.Count;
		}

		/// <summary>
		/// Returns null for an index at or past the count instead of throwing.
		/// </summary>
		public SELLEZOActor getChild(int child_index)
		{
			return child_index < mpChildren.Count ? mpChildren[child_index] : null;
		}

		public bool isInitialized()
		{
			return mIsInitialized;
		}

		public List<SELLEZOAnimator> getAnimatorArray(int index)
		{
			return mpSELLEZOAnimatorArray[index];
		}

		/// <summary>
		/// Caches the transform and GameObject before refresh reads them. refresh only collects
		/// direct children that hold a SELLEZOActor, and deeper actors are reached through those
		/// children.
		/// </summary>
		private void Awake()
		{
			mTransform = transform;
			mEntity = gameObject;

			refresh();
		}

		public void refresh()
		{
			mpParent = mTransform.parent ? mTransform.parent.GetComponent<SELLEZOActor>() : null;

			for (int i = 0, j = mTransform.childCount; i < j; i++)
			{
				var sellezo = mTransform.GetChild(i).GetComponent<SELLEZOActor>();
				if (sellezo != null)
				{
					mpChildren.Add(sellezo);
				}
			}
		}

		private void Start()
		{
			init();
		}

		private void OnEnable()
		{
			init();
		}

		/// <summary>
		/// Runs from both OnEnable and Start, so it runs twice on first activation. Each run
		/// replaces every per-type list with a fresh one, so animators are never added twice.
		/// </summary>
		public void init()
		{
			mState = EActorState.Wait;

			for (var i = 0; i < cAnimTypeMax; i++)
			{
				mpSELLEZOAnimatorArray[i] = new List<SELLEZOAnimator>();
			}

			var animators = GetComponents<SELLEZOAnimator>();
			for (int i = 0, j = animators.Length; i < j; i++)
			{
				// setup must come first because the animator sets its animation type inside it,
				// and the next line reads that type as the list index.
				animators[i].setup(this);
				mpSELLEZOAnimatorArray[(int)animators[i].getAnimType()].Add(animators[i]);
			}

			for (var i = 0; i < cAnimTypeMax; i++)
			{
				// Sorts by end time (WaitTime plus Duration) in ascending order. The difference is
				// scaled by 1000 and truncated: ends of 1.5 and 2.0 give -500, so the first sorts
				// earlier, while ends less than a millisecond apart compare equal.
				mpSELLEZOAnimatorArray[i].Sort(((r, l) => (int)((r.WaitTime + r.Duration - (l.WaitTime + l.Duration)) * 1000f)));
			}

			// initImpl runs before quitActor so that subclasses have fetched the components their
			// quitActor touches. The actor therefore starts in its hidden or stopped state.
			initImpl();
			quitActor();

			mIsInitialized = true;
		}

		protected virtual void initImpl()
		{
		}

		public void update(float time)
		{
			if (!mIsInitialized) return;

			var local = time - Begin;

			switch (mState)
			{
				case EActorState.Wait:
					if (local >= 0)
					{
						mState = EActorState.Active;
						invokeActor();

						updateAllAnim(local);
					}
					break;
				case EActorState.Active:
					updateAllAnim(local);

					// Compares against the parent-relative time: with Begin 2 and Duration 3, the
					// actor finishes once time reaches 5, and in Done no animator is updated any
					// more.
					if (time >= Begin + Duration)
					{
						mState = EActorState.Done;
						quitActor();
					}
					break;
			}

			updateImpl();

			// Children always receive local time, even before this actor starts or after it has
			// finished.
			for (int i = 0, j = mpChildren.Count; i < j; i++)
			{
				mpChildren[i].update(local);
			}
		}

		private void updateAllAnim(float time)
		{
			for (var i = 0; i < cAnimTypeMax; i++)
			{
				for (int j = 0, k = mpSELLEZOAnimatorArray[i].Count; j < k; j++)
				{
					mpSELLEZOAnimatorArray[i][j].update(time);
				}
			}
		}

		protected virtual void updateImpl()
		{
		}

		public virtual void invokeActor()
		{
		}

		public virtual void seekActor(float time)
		{
			invokeActor();
		}

		public virtual void quitActor()
		{
		}

		public void seek(float time)
		{
			if (!isActive())
			{
				return;
			}

			var localTime = time - Begin;

			if (localTime >= 0)
			{
				for (var i = 0; i < cAnimTypeMax; i++)
				{
					for (int j = 0, k = mpSELLEZOAnimatorArray[i].Count; j < k; j++)
					{
						var anim = mpSELLEZOAnimatorArray[i][j];
						// Within a group sorted by end time, the first animator whose window
						// contains the time is updated, and the rest of that group is skipped.
						if (localTime >= anim.WaitTime && localTime <= anim.WaitTime + anim.Duration)
						{
							anim.update(localTime);
							break;
						}
						// An animator that has already finished, or the first one when the time
						// falls before its start, is flagged through invokeForced. Its update then
						// writes the end pose (ratio 1) or the start pose (ratio 0) once.
						if (localTime > anim.WaitTime + anim.Duration || (j == 0 && localTime < anim.WaitTime))
						{
							anim.invokeForced();
							anim.update(localTime);
						}
					}
				}

				if (time <= Begin + Duration)
				{
					seekActor(localTime);
				}
				else
				{
					quitActor();
				}
			}
			else
			{
				quitActor();
			}

			for (int i = 0, j = mpChildren.Count; i < j; i++)
			{
				mpChildren[i].seek(localTime);
			}

			// Every seek leaves the actor Done, so later update calls stop advancing its animators
			// until play sets the state again.
			mState = EActorState.Done;
		}

		public void play(float sec)
		{
			if (!isActive())
			{
				return;
			}

			// seek runs first to pose every animator, and the state and hook chosen below then
			// replace the Done state that seek left behind.
			seek(sec);

			if (sec < Begin)
			{
				mState = EActorState.Wait;
				quitActor();
			}
			else if (sec <= Begin + Duration)
			{
				mState = EActorState.Active;
				invokeActor();
			}
			else
			{
				mState = EActorState.Done;
				quitActor();
			}

			for (int i = 0, j = mpChildren.Count; i < j; i++)
			{
				mpChildren[i].play(sec - Begin);
			}
		}

		public const int cAnimTypeMax = 7;

		public float Begin;

		public float End;

		public float Duration;

		protected Transform mTransform;

		protected EActorType mActorType = EActorType.Invalid;

		protected GameObject mEntity;

		protected List<SELLEZOActor> mpChildren = new List<SELLEZOActor>();

		protected SELLEZOActor mpParent;

		protected List<SELLEZOAnimator>[] mpSELLEZOAnimatorArray = new List<SELLEZOAnimator>[cAnimTypeMax];

		protected EActorState mState;

		private bool mIsInitialized;
	}
}
