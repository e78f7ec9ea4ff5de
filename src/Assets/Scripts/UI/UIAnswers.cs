/*
 * Shows a vertical list of up to five answer choices centred on this object's position. The caller
 * binds a UIManager, calls setupBase with the count, then setupMenu once per choice in order, and
 * optionally setupCancel. After that, select moves the highlight and close animates out and
 * destroys the object. The selection and the previous selection are tracked so only the entries
 * that change get their animation replayed.
 */
using System.Collections;
using UnityEngine;

public class UIAnswers : MonoBehaviour
{
    private UIManager mpManager;
    private Transform mTransform;
    private float mYBase;
    private int mChoiseNum;
    private int mCurrentSetupIndex;
    private int mSelect;
    private int mPrevSelect;
    private int mCancelNum;

    private UIAnimatedImageEX[] mpChoises = new UIAnimatedImageEX[cChoiseMax];

    /// <summary>
    /// An entry is written only when setupMenu gets a non-negative target, so other entries keep
    /// earlier values.
    /// </summary>
    private int[] mJumpTarget = new int[cChoiseMax];

    private const int cChoiseMax = 5;
    public const float cChoiseSpace = 65;
    public const float cCloseSec = 0.5f;
    
    public int getChoiseNum(){ return mChoiseNum; }
    public int getSelect(){ return mSelect; }
    public int getJumpTarget( int index ){ return mJumpTarget[index]; }

    private void Awake()
    {
        mTransform = transform;
        for (int i = 0; i < cChoiseMax; ++i)
		{
            // Binds to child objects named "Answer00" to "Answer04".
            mpChoises[i] = new UIAnimatedImageEX(mTransform, "Answer0" + i );
		}
    }
	
    public void setPos( Vector3 pos ){ mTransform.localPosition = pos; }
    public Vector3 getPos(){ return mTransform.localPosition; }
    public void bindManager(UIManager manager){ mpManager = manager; }

	public void setupBase( int choise_maxnum )
	{	
		mChoiseNum = choise_maxnum;
        // Centres the stack: for 3 choices mYBase is 65, giving y positions 65, 0 and -65.
        mYBase = (mChoiseNum - 1) * cChoiseSpace / 2f;
		
        for ( int i = 0 ; i < cChoiseMax ; ++i)
        {
			if( i < mChoiseNum )
			{
				mpChoises[i].setActive(true);
                mpChoises[i].setPos(new Vector3(0, -cChoiseSpace * i + mYBase));
                mpChoises[i].play( i == 0 ? UIAnimID.UIMenuChoiseOn : UIAnimID.UIMenuChoiseOff, false );
			}
			else
			{
                mpChoises[i].setActive(false);
			}
        }
        mCurrentSetupIndex = 0;
	}

	public void	setupMenu( string text, int jumptarget = -1 )
	{
		// Calls beyond the count given to setupBase are ignored.
		if( mCurrentSetupIndex < mChoiseNum )
		{
			// Width grows per character past four: 28 units for two-byte languages, 14 otherwise.
			// For example, ten characters in a two-byte language give 170 + 6 × 28 = 338.
			var space = (mpManager != null && mpManager.getWorld().getLang().Is2byte()) ? 28 : 14;
			
			mpChoises[mCurrentSetupIndex].setSubText( text );
            mpChoises[mCurrentSetupIndex].setSize(new Vector2(170 + Mathf.Max(0, text.Length - 4) * space, 61));
			
			if( jumptarget >= 0 )
			{
				mJumpTarget[mCurrentSetupIndex] = jumptarget;
			}
			
			//キャンセルボタンは必ず一番下に配置されるので次の番号は定まってる
            mCancelNum = mCurrentSetupIndex;
			
			mCurrentSetupIndex++;
		}
	}
	
	public void setupCancel( int cancel_num )
	{
		mCancelNum = cancel_num;
	}

	public void setPrice( UIManager manager, int index, int price )
    {
		mpManager = manager;
        // Places the price at the left edge of that choice, adding this object's own y so the
        // position is in the manager's space.
        mpManager.setGoldNum(index, price, new Vector3(-mpChoises[index].getSize().x / 2, -cChoiseSpace * index + mYBase + mTransform.localPosition.y) );
    }

    public void select( int index )
    {
		// A negative index selects the cancel entry, which is the last setup entry unless
		// setupCancel changed it.
		if( index < 0 ){ index = mCancelNum; }
	
        mPrevSelect = mSelect;
        mSelect = index;
        mpChoises[mSelect].play(UIAnimID.UIMenuChoiseOn, false);
        if (mSelect != mPrevSelect){ mpChoises[mPrevSelect].play(UIAnimID.UIMenuChoiseOff, false); }
    }
    
	public void close()
	{
		if(mpManager) mpManager.resetGoldNum();
		StartCoroutine( seq_close() );
	}
	
    /// <summary>
    /// Hides all but the selected entry, then for 0.5 seconds eases its scale towards (1.4, 0, 1)
    /// so it squashes flat. Finally it destroys the whole GameObject, so the list cannot be reused
    /// after close.
    /// </summary>
    private IEnumerator seq_close()
    {

        UIAnimatedImageEX last = null;

        for( int i = 0 ; i < cChoiseMax ; ++i )
		{
			if( i == mSelect ){ last = mpChoises[i]; }
			else{ mpChoises[i].setActive(false); }
		}

        float wait_time = Time.time + cCloseSec;
		
        while (wait_time > Time.time)
        {
			if( last != null ) last.setScale( Vector3.Lerp( last.getScale(), new Vector3(1.4f, 0, 1), 20*Time.deltaTime));
            yield return null;
        }
		
		Destroy( this.gameObject );
    }
	
}
