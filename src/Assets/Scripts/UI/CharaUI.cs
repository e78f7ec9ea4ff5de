/*
 * A per-character screen overlay that follows a world position: damage numbers, an MP gauge with a
 * trailing red segment, buff effects and the spell-charge souls and wind. bindResourceManager must
 * run before bind, because the damage texts are set up from the resource manager inside bind.
 * update must be called every frame to track the character and animate the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Wraps one damage-number object, hidden until a hit is shown.
/// </summary>
internal class DamageText
{
	private GameObject mEntity;
	private UIMultiNumber mNumber = null;

	public DamageText( Transform td, UIResourceManager manager )
	{
		mEntity = td.gameObject;
	    mNumber = td.GetComponent<UIMultiNumber>();
		mNumber.setup( manager, UINumberType.DamageNum, 26.0f );
		mEntity.SetActive( false );
	}

	public void invoke( int damage )
	{
		mNumber.setNumber( damage, NumberAlign.Center );
		// Turning the object off and then on again makes its on-enable behaviour restart on every
		// hit, even while the previous number is still showing.
		mEntity.SetActive( false );
		mEntity.SetActive( true );
	}
}

public class CharaUI : MonoBehaviour
{
	private UIResourceManager mpResourceManager = null;
	private Transform mTransform = null;
	
	// 攻撃差分などで後から呼び出されるダメージテキスト
	private DamageText mDamageTextA = null;
	private DamageText mDamageTextB = null;

	// MPゲージ
	private Entity mMPBar = null;
	private Image mMPBarPurple = null;
	private Image mMPBarRed = null;
	/// <summary>
	/// The bar's current and target fill from 0 to 1. update eases mCurrentBar toward mTargetBar.
	/// </summary>
	private float mCurrentBar = 1.0f;
	private float mTargetBar = 1.0f;

	// バフエフェクト.
    private GameObject[] mBuffEffectList = new GameObject[(int)EBuff.MAX];
	
	// アカリの術術者演出
	private UIAnimatedImageEX[] mCastSoul = new UIAnimatedImageEX[3];
	private UIImageEX mCastWind = null;

	// 演出位置
	private float mSoulPosition = 140;
	private float mWindPosition = 20;

	// アカリの術の色
	private Color cAkariColor = new Color( 1.0f, 0.6117647f, 0.6117647f );
	private Color cFriendColor = new Color( 1.0f, 1.0f, 0.5137255f );
	private Color cEnemyColor = new Color( 0.7882353f, 0.4666667f, 0.9529412f );
	private Color cBossColor = new Color( 0.2313726f, 0.0f, 0.2352941f );

	private ECharacterType mCharacterType;

	public Transform getTransform()
	{
		return mTransform;
	}

	public void setSoulPosition( float ypos )
	{
		mSoulPosition = ypos;
	}

	public void setWindPosition( float ypos )
	{
		mWindPosition = ypos;
	}
	
	public void bindResourceManager( UIResourceManager manager )
	{
		mpResourceManager = manager;
	}
	
	public void bind( Transform t, ECharacterType type )
	{
		mTransform = t;

		mDamageTextA = new DamageText( mTransform.Find( "DamageA" ), mpResourceManager );
		mDamageTextB = new DamageText( mTransform.Find( "DamageB" ), mpResourceManager );
		
		mMPBar = new Entity( mTransform.Find( "MPBar" ) );
		mMPBarPurple = Util.GetComponentSafe<Image>( mMPBar.t, "Bar" );
		mMPBarRed = Util.GetComponentSafe<Image>( mMPBar.t, "BarRed" );
		// The MP bar starts hidden and becomes visible only when setMPBar sets a ratio below 1.
		mMPBar.obj.SetActive( false );

		mCharacterType = type;
    }

    public void setCharacter2Akari()
    {
        mCharacterType = ECharacterType.Akari;
    }

	public void update( Vector3 position )
	{
		// 座標更新.
		if( mTransform )
		{
			// Projects the world position through the main camera so the overlay sits on the
			// character.
			mTransform.position = RectTransformUtility.WorldToScreenPoint( Camera.main, position );
		}

		// MPバー
		if( mMPBar.obj && mMPBar.obj.activeSelf )
		{
			// Moves 20 percent of the remaining gap per frame. Example: from 1.0 toward 0.5 it
			// goes to 0.9, then 0.82, and so on.
			mCurrentBar = Mathf.Lerp( mCurrentBar, mTargetBar, 0.2f );
			adjustBarFill();
		}
	}

	public void setMPBar( int mp_now, int mp_max )
	{
		// A zero maximum gives infinity or NaN with float division. Neither compares below 1, so
		// the bar hides.
		setMPBar( (float)mp_now / (float)mp_max );
	}

	public void setMPBar( float mp_ratio )
	{
		mTargetBar = mp_ratio;
		// A full bar (ratio 1 or more) is hidden, so undamaged characters show no gauge.
		mMPBar.obj.SetActive( mTargetBar < 1.0f );
	}

	private void adjustBarFill()
	{
		// When the value drops, purple jumps to the target and red shows the trailing current
		// value, so the lost part appears red. When it rises, both follow the eased value.
		if( mCurrentBar >= mTargetBar )
		{
			mMPBarPurple.fillAmount = mTargetBar;
			mMPBarRed.fillAmount = mCurrentBar;
		}
		else
		{
			mMPBarRed.fillAmount = mCurrentBar;
			mMPBarPurple.fillAmount = mCurrentBar;
		}
	}

	public void setMPBarYOffset( float offset )
	{
	    mMPBar.t.localPosition = new Vector3( 0, offset, 0 );
	}

	// ダメージ表示.２つ目はBのみ.
	public void showDamage( int damage, int damage2 = -1 )
	{
		mDamageTextA.invoke( damage );
		// A negative second value means there is only one number. Otherwise the second appears on
		// text B after 0.032 seconds.
		if( damage2 >= 0 ) StartCoroutine( invokeDamageB( damage2 ) );
	}

    private IEnumerator invokeDamageB( int damage )
    {
        yield return new WaitForSeconds(0.032f);
        mDamageTextB.invoke(damage);
    }

    // バフ効果の開始と終了.
    public void showBuff( EBuff buff )
    {
        // Instantiates the effect under this overlay. Calling it again for the same buff
        // overwrites the stored reference without destroying the earlier instance.
        mBuffEffectList[(int)buff] = Instantiate( mpResourceManager.getBuffEffect( buff ), mTransform, false );
    }

    public void deleteBuff( EBuff buff )
    {
        if( mBuffEffectList[(int)buff] )
        {
            Destroy( mBuffEffectList[(int)buff] );
        }
    }

	// アカリ変化の演出.
	public void emitEffect( EAkariAlter effect )
	{
		Instantiate( mpResourceManager.getAkariAlterEffect( effect ), mTransform, false );
	}
	
	public void setCastSoul( int num )
	{
		// Two souls sit at -25 and 25. Any other count fills centre, left, then right.
		int[] xpos = (num == 2) ? new int[] { -25, 25, 0 } : new int[] { 0, -50, 50 };
		
		for( int i = 0; i < 3; i ++ )
		{
			// Creates missing souls up to num. Extra souls play the burn animation and are
			// destroyed after 0.25 seconds, so a countdown fades them one at a time.
			if( i < num )
			{
				if( mCastSoul[i] == null )
				{
					mCastSoul[i] = new UIAnimatedImageEX( mpResourceManager.createAkariAlterEffect( EAkariAlter.CastSoul ).transform );
					mCastSoul[i].getTransform().SetParent( mTransform, false );
					mCastSoul[i].setPos( new Vector3( xpos[i], mSoulPosition, 0 ) );
				}
			}
			else
			{
				if( mCastSoul[i] != null )
				{
					mCastSoul[i].pause( UIAnimID.CastSoul );
					mCastSoul[i].play( UIAnimID.CastSoulBurn );
					Destroy( mCastSoul[i].getEntity(), 0.25f );
					mCastSoul[i] = null;
				}
			}
		}
		
		// アカリから発射される風の演出.
		if( num > 0 )
		{
			if( mCastWind == null )
			{
				mCastWind = new UIImageEX( mpResourceManager.createAkariAlterEffect( EAkariAlter.CastWind ).transform );
				mCastWind.getTransform().SetParent( mTransform, false );
				// The wind is colored by character type, with any type other than Akari, Friend or
				// Enemy falling back to the boss color. Only Akari keeps the wind's AutoAudio
				// enabled.
				mCastWind.setColor( mCharacterType == ECharacterType.Akari ? cAkariColor :
								    (mCharacterType == ECharacterType.Friend) ? cFriendColor :
									(mCharacterType == ECharacterType.Enemy) ? cEnemyColor : cBossColor );
				mCastWind.setPos( new Vector3( 0, mWindPosition, 0 ) );

				if( mCharacterType != ECharacterType.Akari )
				{
					mCastWind.getEntity().GetComponent<AutoAudio>().enabled = false;
				}
			}
		}
		else
		{
			// A count of zero or less removes the wind right away.
			if( mCastWind != null )
			{
				Destroy( mCastWind.getEntity() );
				mCastWind = null;
			}
		}
	}

	public void destroy()
	{
		if( mTransform && mTransform.gameObject )
		{
			Destroy( mTransform.gameObject );
		}
	}
}
