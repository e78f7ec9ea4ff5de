/*
 * Turns Rewired player 0's axes and buttons into menu input: one direction per update with key
 * repeat, frame counters for held buttons, and press triggers. update must be called once per
 * frame before the getters are read, and its results stay until the next call. If Rewired is not
 * ready at construction, mInput stays null, update does nothing and every getter keeps its
 * default.
 */
using UnityEngine;

public class UIMenuInput
{
	public Rewired.Player mInput;
	/// <summary>
	/// Signed count of consecutive updates with the axis held, reset to 0 on release.
	/// </summary>
	private int mHorizon;
	private int mVertical;
	private float mHCount;
	private float mVCount;
	public UIKey mUIKeyState;
	public int mDecide;
	public int mCancel;
	public int mAlter;
	private bool mDecideTrig;
	private bool mCancelTrig;
	private bool mLTrig;
	private bool mRTrig;
	private bool mAlterTrig;
	private bool mMenuTrig;
	private bool mIsInverseDecide;
	
	/// <summary>
	/// The first repeat fires 0.3 s after a press and later ones every 0.1 s.
	/// </summary>
	private const float cPressWait = 0.3f;
	private const float cPressInterval = 0.1f;
	/// <summary>
	/// isLongAlter turns true once Focus has been held for more than 30 updates.
	/// </summary>
	private const int cLongAlterFrame = 30;
	
	public UIMenuInput()
	{
		if( !Rewired.ReInput.isReady ) return;
		
		mInput = Rewired.ReInput.players.GetPlayer(0);
		
		// Inverse decide is read from config once and stays false if config is not yet
		// initialised.
		if( SaveDataManager.config_data.mIsInitialized )
		{
			mIsInverseDecide = SaveDataManager.config_data.isMiscOn(EConfig.InverseDecide);
		}
	}
	
	public UIKey getUIKeyState(){ return mUIKeyState; }
	
	public bool holdDecide(){ return mDecide > 0; }
	public bool holdCancel(){ return mCancel > 0; }
	
	public bool isDecide(){ return mDecideTrig; }
	public bool isCancel(){ return mCancelTrig; }
	public bool isLTrig(){ return mLTrig; }
	public bool isRTrig(){ return mRTrig; }
	public bool isAlterTrig() { return mAlterTrig; }
	public bool isLongAlter() { return mAlter > cLongAlterFrame; }
	public bool isMenuTrig() { return mMenuTrig; }
	
	public void update()
	{
		if( mInput == null){ return; }
				
		// The cast truncates toward zero, so any axis value between -1 and 1 reads as no input.
		int horizon = (int)mInput.GetAxisRaw("XHorizontal");
		int vertical = (int)mInput.GetAxisRaw("XVertical");
		
		// Read live each call, unlike InverseDecide, which is cached.
		if( SaveDataManager.config_data.isMiscOn(EConfig.InversePitch) ) vertical *= -1;
		
		if( horizon == 0 )
		{
			mHorizon = 0;
		}
		else
		{
			mHorizon += horizon;
		}
		if( vertical == 0 )
		{
			mVertical = 0;
		}
		else
		{
			mVertical += vertical;
		}
		
		// Horizontal wins over vertical. Holding right gives Right on the first update, None until
		// 0.3 s pass, then Right every 0.1 s.
		if ( mHorizon == 1 || mHorizon > 0 && mHCount <= Time.time ) {
			mUIKeyState = UIKey.Right;
			mHCount = Time.time + (mHorizon == 1 ? cPressWait : cPressInterval);
		}
		else if ( mHorizon == -1 || mHorizon < 0 && mHCount <= Time.time ) {
			mUIKeyState = UIKey.Left;
			mHCount = Time.time + (mHorizon == -1 ? cPressWait : cPressInterval);
		}
		else if( mVertical == 1 || mVertical > 0 && mVCount <= Time.time ){
			mUIKeyState = UIKey.Up;
			mVCount = Time.time + (mVertical == 1 ? cPressWait : cPressInterval);
		}
		else if( mVertical == -1 || mVertical < 0 && mVCount <= Time.time ){
			mUIKeyState = UIKey.Down;
			mVCount = Time.time + (mVertical == -1 ? cPressWait : cPressInterval);
		}
		else{
			mUIKeyState = UIKey.None;
		}
		
		// Counts updates Focus is held, for isLongAlter.
		mAlter = mInput.GetButton("Focus") ? mAlter + 1 : 0;
		
		// 決定とキャンセルの入れ替え
		string decide = mIsInverseDecide ? "Cancel" : "Decide";
		string cancel = mIsInverseDecide ? "Decide" : "Cancel";
		// Swapping the action names swaps which physical button counts as decide and which as
		// cancel.
		mDecide = mInput.GetButton(decide) ? mDecide + 1 : 0;
		mCancel = mInput.GetButton(cancel) ? mCancel + 1 : 0;
		mDecideTrig = mInput.GetButtonDown(decide);
		mCancelTrig = mInput.GetButtonDown(cancel);
		
		mLTrig = mInput.GetButtonDown("Magic");
		mRTrig = mInput.GetButtonDown("Skew");
		mAlterTrig = mInput.GetButtonDown("Focus");
		
		mMenuTrig = mInput.GetButtonDown("Menu");
		
	}
	
	/// <summary>
	/// A still-held direction fires again on the next update and then waits cPressWait.
	/// </summary>
	public void resetAxis()
	{
		mHorizon = mVertical = 0;
	}
	
	/// <summary>
	/// Overrides the config value for this instance only.
	/// </summary>
	public void setInverseDecide( bool b ){ mIsInverseDecide = b; }
	
}
