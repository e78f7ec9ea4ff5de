/*
 * Gathers every UIController on the listed GameObjects at Awake, then forwards play, reset, pause
 * and duration changes to each controller whose ControllerID matches. IDs need not be unique:
 * every match is affected, and an ID with no match does nothing.
 */
using UnityEngine;
using UnityEngine.Assertions;

using System.Collections.Generic;

public class UIAnimManager : MonoBehaviour
{
	//-------------------------------------------------------------------
	public GameObject[] UIColletion;

	//-------------------------------------------------------------------
	List<UIController> mControllerList = new List<UIController>();

	//-------------------------------------------------------------------
	void Awake()
	{
		foreach(GameObject entity in UIColletion)
		{
			// GetComponents looks only at each listed object itself, not at its children.
			mControllerList.AddRange(entity.GetComponents<UIController>());
		}
	}

	//-------------------------------------------------------------------
	public void play(int controller_id, bool reset = false)
	{
		for(int i=0, imax=mControllerList.Count; i<imax; i++) {
			if(mControllerList[i].ControllerID == controller_id) {
				// Resetting first rewinds the step position and the tweens in the controller's
				// task list before play starts the sequence.
				if(reset==true) {
					mControllerList[i].reset();
				}
				mControllerList[i].play();
			}
		}
	}

	//-------------------------------------------------------------------
	public void reset(int controller_id)
	{
		for(int i=0, imax=mControllerList.Count; i<imax; i++) {
			if(mControllerList[i].ControllerID == controller_id) {
				mControllerList[i].reset();
			}
		}
	}

	//-------------------------------------------------------------------
	public void pause(int controller_id)
	{
		for(int i=0, imax=mControllerList.Count; i<imax; i++) {
			if(mControllerList[i].ControllerID == controller_id) {
				mControllerList[i].pause();
			}
		}
	}

	//!Tweenの速度を一括で変更する
	public void setDuration(int controller_id, TweenTask taskid, float duration)
	{
		for(int i=0, imax=mControllerList.Count; i<imax; i++) {
			if(mControllerList[i].ControllerID == controller_id) {
				// getTweenList returns a new array, but its entries are the live components, so
				// setting Duration changes the tweens themselves. taskid must be below
				// TweenTask._TASK_END.
				UITween[] tweens = mControllerList[i].getTweenList(taskid);
				foreach(UITween tw in tweens)
				{
					tw.Duration = duration;
				}
			}
		}
	}
}
