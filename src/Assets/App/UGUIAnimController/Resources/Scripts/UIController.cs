/*
 * Runs a per-object script of TweenTask steps over the UITween components on the same GameObject.
 * Awake files each tween under its TweenTask slot and pauses it. Update then walks TaskList one
 * step per frame: it starts a slot's tweens, waits a fixed time, loops back with every tween
 * reset, or deactivates the object. play, pause and reset drive the walk from outside, and
 * deactivation resets it through OnDisable.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using System.Collections.Generic;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/UIControl")]
public class UIController : MonoBehaviour
{
	//-------------------------------------------------------------------
	public int ControllerID;
	public TweenTask[] TaskList;
	public bool PlayOnAwake;
	public bool DisableAtEnd;
	public bool PlayReverse;

	//-------------------------------------------------------------------
	//! オブジェクトキャッシュ
	Transform mTransform;
	GameObject mEntity;
	Text mText;
	Image mImage;

	//-------------------------------------------------------------------
	const int cTaskMax = (int)TweenTask._TASK_END;
	/// <summary>
	/// Holds one list per slot, indexed by TweenTask value. AllTweenList also holds tweens that fit
	/// no slot, so Loop still resets them.
	/// </summary>
	List<UITween>[] TweenList = new List<UITween>[cTaskMax];

	UITween[] AllTweenList;

	int mCurrentTask = 0;
	/// <summary>
	/// Wait deadline in Time.time seconds; -1 means no wait is running.
	/// </summary>
	float mTime = -1.0f;
	bool mIsAvailable = false;

	//-------------------------------------------------------------------
	//! ウェイトの調整用
	const float cFrameSec = 16.6666f;
	/// <summary>
	/// Wait lengths in milliseconds, picked by the task's offset from Wait16. With seven entries,
	/// the wait values must run contiguously from Wait16. Example: offset 1 gives 16.6666 × 5 ≈
	/// 83.3 ms.
	/// </summary>
	float[] cWaitMSec = new float[] {
		cFrameSec * 2,
		cFrameSec * 5,
		cFrameSec * 10,
		cFrameSec * 20,
		cFrameSec * 30,
		cFrameSec * 60,
		cFrameSec * 300,
	};


	//-------------------------------------------------------------------
	Transform getTransform()
	{
		return mTransform;
	}

	//-------------------------------------------------------------------
	//! textコンポーネントへ参照
	Text getText()
	{
		return mText;
	}

	//-------------------------------------------------------------------
	Image getImage()
	{
		return mImage;
	}


	//-------------------------------------------------------------------
	//! Awake
	void Awake()
    {
		mTransform = transform;
		mEntity = this.gameObject;
		mText = GetComponent<Text>();
        mImage = GetComponent<Image>();

		//TweenListの初期化
		for(int i=0; i<cTaskMax; i++) {
			TweenList[i] = new List<UITween>();
		}
		AllTweenList = this.GetComponents<UITween>();
		foreach(UITween tw in AllTweenList) {
			if(tw.TweenTask==TweenTask.None || (int)tw.TweenTask>=cTaskMax) {
				//ループなどのタスクを指定していない
				continue;
			}
			//指定したタスクの配列に加える。また、停止しておく
			TweenList[(int)tw.TweenTask].Add(tw);
			// Paused so that it waits for its task; a tween's own PlayOnAwake can still start it
			// in its Start or OnEnable.
			tw.pause();
		}
	}

	//-------------------------------------------------------------------
	//! Start
	void Start ()
	{
		if(PlayOnAwake==true) {
			mIsAvailable = true;
		}
	}

	//-------------------------------------------------------------------
	//! Update
	void Update ()
   	{
		if(mIsAvailable==false || TaskList.Length==0) {
			return;
		}

		// Past the last step, DisableAtEnd deactivates the object, and OnDisable then resets the
		// walk; without it, the walk stays finished.
		if(mCurrentTask>=TaskList.Length) {
			if(DisableAtEnd==true) {
				mEntity.SetActive(false);
			}
			return;
		}

		TweenTask task = TaskList[mCurrentTask];

		if((int)task<cTaskMax) {
			//Tweenの開始
			List<UITween> TL = TweenList[(int)task];

			if(PlayReverse==true) {
				for(int i=0, imax = TL.Count; i<imax; i++) {
					TL[i].playReverse();
				}
			} else {
				for(int i=0, imax = TL.Count; i<imax; i++) {
					TL[i].play();
				}
			}
			// Starting tweens does not wait for them to finish, so back-to-back tween steps start
			// on consecutive frames; a wait step spaces them out.
			mCurrentTask ++;
		} else
		if((int)task<(int)TweenTask.Loop) {
			//ウェイト
			if(mTime<0) {
				// The first frame of a wait sets the deadline, and a later frame past it moves on,
				// so a wait can run up to one frame long.
				mTime = Time.time + cWaitMSec[(int)task - (int)TweenTask.Wait16] * 0.001f;
			} else 
			if(mTime <= Time.time) {
				mCurrentTask ++;
				mTime = -1.0f;
			}
		} else
		if(task==TweenTask.Loop) {
			//最初に戻る
			mCurrentTask = 0;
			mTime = -1.0f;
			
			for(int i=0, imax = AllTweenList.Length; i<imax; i++) {
				// Every tween is rewound, then step 0 runs on the next frame.
				AllTweenList[i].reset();
			}
		} else 
		if(task==TweenTask.Disable) {
			// Deactivation calls OnDisable, which resets the walk to step 0.
			mEntity.SetActive(false);
		}
	}

	//-------------------------------------------------------------------
	//! OnDisable
	void OnDisable()
	{
		// Rewinds the sequence and stops stepping; with PlayOnAwake, OnEnable starts it again.
		reset();
	}

	//-------------------------------------------------------------------
	//! OnEnable
	void OnEnable()
	{
		if(PlayOnAwake==true) {
			play();
		}
	}

	//-------------------------------------------------------------------
	//! リセット
	public void reset()
	{
		mTime = -1.0f;
		mCurrentTask = 0;
		mIsAvailable =false;

		// Only tweens in slots named by TaskList are reset, and they keep their play state, since
		// UITween.reset never pauses.
		for(int i=0, max=TaskList.Length; i<max; i++) {
			TweenTask task = TaskList[i];

			if((int)task<cTaskMax) {
				//Tweenの開始
				List<UITween> TL = TweenList[(int)task];
				for(int j=0, jmax = TL.Count; j<jmax; j++) {
					TL[j].reset();
				}
			}
		}
	}

	//-------------------------------------------------------------------
	//! 再生
	public void play()
	{
		mIsAvailable = true;
		// Activating the object fires OnEnable, which calls play again if PlayOnAwake is set.
		// Tweens are not rewound here, unlike in resetAndPlay.
		mEntity.SetActive(true);
		mCurrentTask = 0;
	}

	//-------------------------------------------------------------------
	//! 継続再生
	public void playContinue()
	{
		mIsAvailable = true;
	}

	//-------------------------------------------------------------------
	//! リセットして再生
	public void resetAndPlay()
	{
		reset();
		play();
	}

	//-------------------------------------------------------------------
	//! 停止
	public void pause()
	{
		// Stops stepping only; tweens already started keep running.
		mIsAvailable = false;
	}

	//-------------------------------------------------------------------
	//! 文字列を設定
	public void setText(string buf)
	{
        if(mText) {
            mText.text = buf;
        }
	}

	//-------------------------------------------------------------------
	//! スプライトを設定
	public void setImage(Sprite sprite)
	{
        if(mImage) {
            mImage.sprite = sprite;
        }
	}

	//-------------------------------------------------------------------
	public void setChildImage(string name, Sprite sprite)
	{
		Transform child = mTransform.Find(name);
		if(child) {
			Image image = child.GetComponent<Image>();
			if(image) {
				image.sprite = sprite;
				// Transform.Find takes a child name or path, and the image is hidden whenever
				// sprite is null.
				image.enabled = sprite!=null;
			}
		}
	}

	//-------------------------------------------------------------------
	public UITween[] getTweenList(TweenTask taskid)
	{
		return TweenList[(int)taskid].ToArray();
	}
}
