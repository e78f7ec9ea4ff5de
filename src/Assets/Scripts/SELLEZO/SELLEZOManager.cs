/*
 * Drives every actor found on this object's direct children from one shared clock: Update passes
 * each actor the seconds elapsed since mBeginTime. playAll and seek shift mBeginTime back by the
 * requested time so that the clock continues from that point, then call play or seek on every
 * actor.
 */
using System.Collections.Generic;
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOManager : MonoBehaviour
	{
		public float getBeginTime()
		{
			return mBeginTime;
		}

		public bool isPlaying()
		{
			return mIsPlaying;
		}

		private void Awake()
		{
			refreshList();
		}

		/// <summary>
		/// Clears the list first, so calling it again after the children change rebuilds it without
		/// duplicates.
		/// </summary>
		public void refreshList()
		{
			mActorList.Clear();

			var t = transform;
			for (int i = 0, j = t.childCount; i < j; i++)
			{
				var sellezo = t.GetChild(i).GetComponent<SELLEZOActor>();
				if (sellezo != null)
				{
					mActorList.Add(sellezo);
				}
			}
		}

		public List<SELLEZOActor> getActorList()
		{
			return mActorList;
		}

		private void Start()
		{
			mBeginTime = Time.time;
		}

		private void Update()
		{
			for (int i = 0, j = mActorList.Count; i < j; i++)
			{
				mActorList[i].update(Time.time - mBeginTime);
			}
		}

		public void playAll(float time)
		{
			mIsPlaying = true;
			// A Time.time of 10 with a time of 3 sets mBeginTime to 7, so the next Update passes
			// about 3 onward.
			mBeginTime = Time.time - time;

			for (int i = 0, j = mActorList.Count; i < j; i++)
			{
				mActorList[i].play(time);
			}
		}

		public void playAllThrough()
		{
			mIsPlaying = true;
			mBeginTime = Time.time;

			for (int i = 0, j = mActorList.Count; i < j; i++)
			{
				mActorList[i].play(0);
			}
		}

		public void seek(float time)
		{
			mIsPlaying = false;
			mBeginTime = Time.time - time;

			for (int i = 0, j = mActorList.Count; i < j; i++)
			{
				mActorList[i].seek(time);
			}
		}

		protected List<SELLEZOActor> mActorList = new List<SELLEZOActor>();

		public GameObject[] pfSELLEZOActorList = new GameObject[2];

		private float mBeginTime;

		private bool mIsPlaying = true;
	}
}
