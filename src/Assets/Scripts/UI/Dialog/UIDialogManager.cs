/*
 * Shows one modal dialog at a time. openDialog records the ID and callback at once, and a
 * coroutine creates the prefab for the type after short waits. Another coroutine then polls touch
 * and Escape input until the user decides or cancels. closeDialog stores the text result, closes
 * the dialog and calls the callback with the dialog ID. Callers read results afterwards through
 * getLastResult, getLastText and getLastNumber. setManager must run before openDialog, because the
 * coroutines use the world, the audio and the UI root.
 */
using UnityEngine;
using System.Collections;

public class UIDialogManager : MonoBehaviour
{
	public GameObject pfDialogOK;
	public GameObject pfDialogInput;
	public GameObject pfDialogFloor;
    private World mpWorld;
    private AudioManager mpAudio;

	private Transform mUIRootCommon;
	private UIDialog mCurrentDialog;

	/// <summary>
	/// -1 means no dialog; it is set before the prefab exists, so isOpened is already true during
	/// the opening delays.
	/// </summary>
	private int mCurrentDialogID = -1;
	private DialogCallback mCurrentCallback = null;

	private EDialogResult mLastResult;
	private string mLastText = string.Empty;
	/// <summary>
	/// Floor chosen in the floor dialog, or -1 when it was cancelled.
	/// </summary>
	private int mLastNumber = 0;

	/// <summary>
	/// Set by closeDialogForce so that the running update coroutine exits without closing a second
	/// time; a newly created dialog resets it.
	/// </summary>
	private bool mForceCloseFlag = false;

	public delegate void DialogCallback (EDialogResult result, int dialogID);
	
	public World getWorld() {
		return mpWorld;
	}
	
	public EDialogResult getLastResult() {
		return mLastResult;
	}
	
	public string getLastText() {
		return mLastText;
	}
	
	public int getLastNumber() {
		return mLastNumber;
	}

	public bool isOpened() {
		return mCurrentDialogID >= 0;
	}

	public void setManager(World _world, AudioManager _audio, Transform _rootcommon) {
		mpWorld = _world;
		mpAudio = _audio;
		mUIRootCommon = _rootcommon;
	}

	/// <summary>
	/// ダイアログを開く。
	/// </summary>
	/// <param name="type">開くダイアログの種類</param>
	/// <param name="message">メッセージ</param>
	/// <param name="callback">ダイアログが閉じられた際に呼び出されるコールバック</param>
	public void openDialog(EDialogType type, int dialogID, string message, DialogCallback callback = null, bool is_delayed = false)
	{
		// 既に開いてたら開かない (前のIDとコールバックはそのまま)
		if (isOpened()) {
			// A request while a dialog is open is dropped, and its callback is never called.
			return;
		}
		mCurrentDialogID = dialogID;
		mCurrentCallback = callback;
		StartCoroutine(seq_openDialog(type, message, is_delayed));
	}
	
	private IEnumerator seq_openDialog(EDialogType type, string message, bool is_delayed = false)
	{
		if (is_delayed) {
			yield return new WaitForSeconds(0.5f);
		}

        // 既に開いてたら開かない
		if (mCurrentDialog) {
			yield break;
		}
			
        // 入力処理リセット
        Input.ResetInputAxes();

        // After this wait, a dialog closed in the meantime has mCurrentDialogID back at -1, and
        // the check below stops the prefab from being created.
        yield return new WaitForSeconds(0.1f);

		// 待つ間に閉じられたら開かない
		if (!isOpened()) {
			yield break;
		}

		// 開くダイアログのプレハブを決定して生成
		GameObject prefab = null;
		switch(type)
		{
		case EDialogType.DialogOK:    prefab = pfDialogOK;    break;
		case EDialogType.DialogInput: prefab = pfDialogInput; break;
		case EDialogType.DialogFloor: prefab = pfDialogFloor; break;
        // DialogAuto and any other unlisted type use the OK prefab.
        default:                      prefab = pfDialogOK;    break;
        }
		
        // worldPositionStays false keeps the prefab's local layout under the common UI root.
        GameObject dialog = Instantiate(prefab, mUIRootCommon, false);
        mCurrentDialog = dialog.GetComponent<UIDialog>();
        // メッセージを差し込む
        mCurrentDialog.setText(message);
		
		// マネージャに記憶
		mForceCloseFlag = false;
		
		// オープン音
        mpAudio.playSE(ESeID.NextMenu);

		// 更新コルーチン開始
		if (type == EDialogType.DialogFloor) {
			StartCoroutine(dialogFloorSelect());

		} else {
			StartCoroutine(dialogUpdate());
		}
	}
	
	/// <summary>
	/// ダイアログが閉じられるまで更新する。
	/// </summary>
	/// <returns>The update.</returns>
	private IEnumerator dialogUpdate()
	{			
        if (mCurrentDialog == null) {
            yield break;
        }

		TouchInput touch = mpWorld.getAkari().getTouchInput();
		
		Rect br = mCurrentDialog.getButtonOK().getTransform().rect;
		// The button rect is grown by 20 px on every side; e.g. a 100×50 rect at (-50,-25) becomes
		// 140×90 at (-70,-45), then moves to the button's position scaled by the screen ratios.
		Rect2D button_ok = new Rect2D((int)br.xMin - 20, (int)br.yMin - 20, (int)br.width + 40, (int)br.height + 40);
		button_ok.translate((int)(touch.getSWRatio() * mCurrentDialog.getButtonOK().getTransform().position.x), (int)(touch.getSHRatio() * mCurrentDialog.getButtonOK().getTransform().position.y));
   
		// ウインドウが閉じられるタッチ座標
        float window_min = touch.getSHRatio() * mCurrentDialog.transform.position.y - (128.0f);
        // With a ratio of 1 and the dialog at y=400, releases below 272 or above 547 cancel.
        float window_max = touch.getSHRatio() * mCurrentDialog.transform.position.y + (147.0f);
			
		while(true)
		{
			// Exits without calling closeDialog, so no callback is sent from here.
			if ((mForceCloseFlag)||(mCurrentDialog == null)) {
				yield break;
			}

            // DialogAuto takes no input; the loop only waits until a forced close or until the
            // dialog is gone.
            if (mCurrentDialog.getDialogType() != EDialogType.DialogAuto)
            { 
                bool decide = false;
                bool cancel = false;
                            
                Vector2 press = touch.getPressPositionBased();
                
                if(touch.isPressing()) {
                    // OKボタン押し中表示
                    if(mCurrentDialog.getDialogType() == EDialogType.DialogOK || button_ok.isHit(new Point2D(press))) {
                        mCurrentDialog.getButtonOK().setScale(new Vector3(1.2f,1.2f,1f));
                    } else {
                        mCurrentDialog.getButtonOK().setScale(Vector3.one);
                    }
                    
                } else if(touch.isReleased()) {	//タッチ終了
					if(mCurrentDialog.getDialogType() == EDialogType.DialogOK || button_ok.isHit(new Point2D(press))) {
						decide = true;
					} else if(press.y < window_min || press.y > window_max) {
						cancel = true;
                    }
                } else {
                    mCurrentDialog.getButtonOK().setScale(Vector3.one);
                }

				// キーボードの場合
				if(Input.GetKeyDown(KeyCode.Escape)) {
					cancel = true;
				}
				
				if(decide) {
					mpAudio.playSE(mCurrentDialog.getDialogType() != EDialogType.DialogOK ? ESeID.Decide : ESeID.ButtonPush);
					// getSelected of 1 maps to Select1, and any other value maps to Select2.
					mLastResult = (mCurrentDialog.getSelected() == 1) ? EDialogResult.Select1 : EDialogResult.Select2;
					break;
				}

				if(cancel) {
					mpAudio.playSE(ESeID.Cancel);
					mCurrentDialog.select(0);
					mLastResult = EDialogResult.Cancel;
					break;
				}
            }
			
			// Input is polled once per physics step.
			yield return new WaitForFixedUpdate();
		}
		
		// ダイアログを閉じる
        yield return null;
        // Waits two frames before closing the dialog and sending the callback.
        yield return null;
        closeDialog();
	}
	
	/// <summary>
	/// ダイアログが閉じられるまで更新する。
	/// </summary>
	/// <returns>The update.</returns>
	private IEnumerator dialogFloorSelect()
	{
		// クリア階層を超えないように電卓ダイアログの最大値と現在値を設定
		int max_floor = Mathf.Min(SaveDataManager.score_data.mMaxFloor, 99);
		int min_floor = 1;
		// The starting floor is mMaxFloor rounded down to a multiple of 4 and then clamped to
		// 4..100; e.g. 23 gives 20, and 2 gives 0 and then 4.
		int floor = ((SaveDataManager.score_data.mMaxFloor / 4) * 4);
		floor = Mathf.Clamp(floor, 4, 100);

		TouchInput touch = mpWorld.getAkari().getTouchInput();
		// A fixed hit rect in the coordinates returned by getPressPositionBased, unlike the rect
		// computed from the button in dialogUpdate.
		Rect2D button_ok = new Rect2D(298, 468, 100, 200);
		
        // ウインドウが閉じられるタッチ座標
        float window_min = mCurrentDialog ? touch.getSHRatio() * mCurrentDialog.transform.position.y - (128.0f) : 0.0f;
        float window_max = mCurrentDialog ? touch.getSHRatio() * mCurrentDialog.transform.position.y + (147.0f) : 0.0f;

		// 条件が揃わなくなるまでループ
		UIFloorDialog dialog = mCurrentDialog as UIFloorDialog;
		while(true) {
			if (mForceCloseFlag) {
				yield break;
			}

			// ダイアログが無い場合抜ける
			if (!dialog) {
				yield break;
			}

			int offset = 0;
			bool is_decide = false;
			bool is_cancel = false;
			
			Vector2 press = touch.getPressPositionBased();
			if(touch.isPressing()) {
				// OKボタン押し中表示
				if(button_ok.isHit(new Point2D(press))) {
					dialog.setScale(1.2f);
				} else {
					dialog.setScale(1.0f);
				}
				
			} else if(touch.isReleased()) {	//タッチ終了
				if(button_ok.isHit(new Point2D(press))) {
					is_decide = true;
				} else if(press.y < window_min || press.y > window_max) {
					is_cancel = true;
				} else {
					// A release in the left part (x below 320) steps down 4 floors; anywhere else
					// steps up 4.
					if(press.x < 320) {
						mpAudio.playSE(ESeID.Select);
						offset = -4;
					} else {
						mpAudio.playSE(ESeID.Select);
						offset = 4;
					}
				}
			}

			// キーボードの場合
			if(Input.GetKeyDown(KeyCode.Escape)) {
				is_cancel = true;
			}

			// A step is kept only if the result stays within 0..mMaxFloor and at most 100; e.g. at
			// 20 with mMaxFloor 22, +4 would give 24 and is ignored.
			if((floor + offset >= 0) && (floor + offset <= SaveDataManager.score_data.mMaxFloor) && (floor + offset <= 100)) {
				floor += offset;
			}
			// The shown value is clamped separately, so an internal floor of 0 displays as 1.
			dialog.setFloor(Mathf.Clamp(floor, min_floor, max_floor), mpWorld.getLang());

			if(is_decide) {
				mpAudio.playSE(ESeID.Decide);
				break;
			}

			if(is_cancel) {
				mpAudio.playSE(ESeID.Cancel);
				// -1 marks a cancel and survives into mLastNumber.
				floor = -1;
				break;
			}
			
			yield return new WaitForFixedUpdate();
		}
		
		// 戻し値設定
		mLastNumber = floor < 0 ? -1 : Mathf.Clamp(floor, min_floor, max_floor);
		
		yield return null;
		yield return null;
		
		// ダイアログを閉じる
		closeDialog();
	}
	
	/// <summary>
	/// ダイアログを閉じ、呼び出し元にコールバックを送る
	/// </summary>
	private void closeDialog()
	{
		// Once a forced close has happened, later calls do nothing until a new dialog resets the
		// flag.
		if (mForceCloseFlag) {
			return;
		}

		// Only input dialogs update mLastText; other types leave the previous text.
		if (mCurrentDialog && mCurrentDialog.getDialogType() == EDialogType.DialogInput)
		{
			// キャンセルの場合は空文字を返す
			if(mLastResult == EDialogResult.Cancel) {
				mLastText = string.Empty;
			} else {
				mLastText = mCurrentDialog.getInputText();
			}
		}

		if (mCurrentDialog) {
			mCurrentDialog.close();
		}
		
		mCurrentDialog = null;

		int log_current_dialogid = mCurrentDialogID;
		// The ID is cleared before the callback runs, so the callback can open a new dialog
		// without being refused.
		mCurrentDialogID = -1;

		// コールバック処理
		if(mCurrentCallback != null) {
			mCurrentCallback(mLastResult, log_current_dialogid);
		}
	}

	/// <summary>
	/// closeDialog runs while the flag is still unset, so the callback fires with the current
	/// mLastResult; setting the flag afterwards stops the update coroutine.
	/// </summary>
	public void closeDialogForce() {
		closeDialog();
		mForceCloseFlag = true;
	}

	public void setText(string text)
	{
		if (mCurrentDialog) {
			mCurrentDialog.setText(text);
		}
	}
}
