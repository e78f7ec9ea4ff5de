using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクタークラス
/// </summary>
public class CharaBase : MonoBehaviour
{
	//サイズまわり//
	public const int cImageRow = 16; //キャラ画像の列数

	/// <summary>
	/// Ticks a normal one-cell move lasts in updateMove; a dash uses 5 instead.
	/// </summary>
	public const int cMoveFrame = 16; //移動にかかるフレーム数
	public const float cDotSize = 0.04f; //画像1ドットのワールド座標数
	/// <summary>
	/// UV width and height of one sprite cell, 1/16 = 0.0625. updateImage uses it on both axes, so
	/// the sheet is read as 16 cells per row.
	/// </summary>
	public const float cAnimBaseSize = 1.0f / (float)cImageRow; //キャラ一個のサイズ(UV)

	/// <summary>
	/// Lower bound for the half-width of the random spread in calcRandDamage. A base of 5 gets ±1
	/// rather than ±0.5.
	/// </summary>
	public const float cDamageRandMin = 1.0f; //ダメージランダム幅
	/// <summary>
	/// Value showHit stores into mDamageTime; isDamaged reports true while it is above zero.
	/// </summary>
	public const int cDamageFrame = 35; //ダメージフレーム
	public const float cDamageShake = 0.05f; //ダメージ時の振動幅
	public const int cDamageMotionFrame = 20; //ダメージ時の動作停止フレーム
	/// <summary>
	/// Added to the motion wait by updateBuff when poison, smell or burn lowered MP during the turn
	/// tick.
	/// </summary>
	public const int cBuffDamageFrame = 15; //状態異常ターン継続フレーム
	/// <summary>
	/// Motion wait added by checkFloorTrap for both mine and wall traps.
	/// </summary>
	public const int cMineDamageFrame = 40; //罠ダメージ停止フレーム
	public const int cCastWaitFrame = 60; //詠唱時間
	/// <summary>
	/// MP the character must have had before a lethal hit for the badge check in dealDamage and
	/// gainMP to leave it at 1 MP.
	/// </summary>
	public const int cFukutsuHP = 40;

	//魔法//
	public const float cMagicZDepth = 0.0f; //魔法を出現させるZ幅(キャラの中心を0とする)

	//デバフ//
	public const int cDebuffChanceEasy = 70; //デバフ確率簡単
	/// <summary>
	/// Base chances used by checkBuff, chosen by the buff type.
	/// </summary>
	public const int cDebuffChanceSleep = 30; //デバフ確率睡眠
	public const int cDebuffChanceDiff = 20; //デバフ確率ムズイ
	public const int cDebuffChanceResist = 10; //デバフ確率デバフ耐性つき
	/// <summary>
	/// Added by checkBuff when is_pbuff is set. Sleep goes from 30 to 50; a resisted buff goes from
	/// 10 to 30.
	/// </summary>
	public const int cDebuffAddChance = 20; //状態異常確率アップ用

	//ステータス関連//
	[SerializeField]
	private int mID = -1; //ID

	/// <summary>
	/// Inserted into combat log and message text by dealDamage.
	/// </summary>
	protected string mName = string.Empty; //名前
	
	/// <summary>
	/// Used by getFront, getSide, throwItem and by the Push special when this character is the
	/// caster.
	/// </summary>
	protected EDirec10 mDirec = EDirec10.Right; //向き

	private ECharacterType	mCharacterType	= ECharacterType.Invalid; //キャラクタータイプ
	private ECharaState		mCharaState		= ECharaState.Invalid; //キャラの状態
	/// <summary>
	/// Holds the state in effect before the last changeState call.
	/// </summary>
	private ECharaState		mLastCharaState	= ECharaState.Invalid; //前のキャラの状態

	/// <summary>
	/// -1 means the character is not in a room. adjustRoomID clears it on corridor cells and looks
	/// it up on room cells.
	/// </summary>
	private int mRoomID = -1; //部屋ID

	/// <summary>
	/// MP works as the life value: checkDie and the damage code treat MP &lt;= 0 as death. HP is
	/// lowered by hits and read by the Madness bonus.
	/// </summary>
	protected BasicStatus mStatus = new BasicStatus(); //ステータス

	/// <summary>
	/// Kept sorted by item id through sortItem, so an index may point to a different item after
	/// addItem.
	/// </summary>
	protected List<Item>	mItems = new List<Item>(); //持ち物

	protected List<Magic>	mMagic = new List<Magic>(); //魔法

	/// <summary>
	/// Compared against the cross items in dealDamage and healDamage to change damage, healing and
	/// debuff behaviour.
	/// </summary>
	protected EItemID		mEquipItem = EItemID.Invalid; //錬技効果アイテム

	//座標関連//
	private Point2D		mLastPosition	= new Point2D(); //座標
	/// <summary>
	/// Grid cell the character occupies. beginMove sets it to the destination at once, so during
	/// Move it is the target while mPositionDirect slides from mLastPosition.
	/// </summary>
	private Point2D		mPosition		= new Point2D(); //座標
	/// <summary>
	/// World position before the animation and outer offsets are added by updatePosition.
	/// </summary>
	private Vector3		mPositionDirect	= new Vector3(); //座標
	/// <summary>
	/// Last step requested by beginMove; setPos resets it to zero.
	/// </summary>
	private Point2D		mMoveVec		= new Point2D(); //移動ベクトル

	//アニメーション//
	protected AnimationData mAnimData   = new AnimationData(); //アニメーションデータ
	/// <summary>
	/// Per-frame sprite offset from the animation data, mirrored on x while flipped.
	/// </summary>
	protected Vector3		mAnimOffset = new Vector3(); //画像のオフセット座標
	/// <summary>
	/// -1 means advance to the next image index; any other value is the index to jump to when the
	/// current frame expires.
	/// </summary>
	protected int			mNextAnim   = -1; //次に行くアニメーション

	/// <summary>
	/// Extra offset added to the transform in updatePosition; nothing in this class changes it.
	/// </summary>
	protected Vector3 mOuterOffset = new Vector3(); //外部の画像オフセット座標

	/// <summary>
	/// Animation pose selected by subclasses; this class only stores it through setAnimState.
	/// </summary>
	public enum EAnimState : int //アニメーションの状態
	{
		Stand = 0, //立ち

		Walk, //移動

		Attack, //攻撃

		Pray, //祈り

		Die, //死

		Damage, //ダメージ

		Eat, //食事

		Casting, //キャスト

		LevelUp, //レベルアップ
	};

	//エンティティ関連//
	private World			mpWorld;
	private DungeonManager	mpDungeonManager;
	private CharaManager	mpCharaManager;
	private MagicManager	mpMagicManager;
	/// <summary>
	/// World-owned managers cached in Awake. mpCharaManager is only assigned in init, so it is null
	/// before init runs.
	/// </summary>
	private AudioManager	mpAudio;

	protected UIManager mUI; //UIマネージャー

	private Transform	mTransform; //座標トランスフォーム
	private GameObject	mEntity; //エンティティ

	/// <summary>
	/// Child named "character_plane" whose material texture offset selects the sprite cell.
	/// </summary>
	private Transform	mCharaPlane; //画像
	private Material	mCharaMaterial; //画像のマテリアル
	/// <summary>
	/// Index into the 16-column sprite sheet; updateImage turns it into a UV offset.
	/// </summary>
	protected int mImageID; //表示する画像のID
	/// <summary>
	/// Ticks left before updateAnim moves to the next image.
	/// </summary>
	protected int mAnimWaitFrame; //パラパラマンガにかかるフレーム数
	protected bool mIsFlip; //左右反転させるか

	protected CharaUI mCharaUI; //キャラUI
	private	UIInfoBalloon mInfoBalloon; //情報ふきだし

	/// <summary>
	/// Reset to 0 by changeState and incremented at the end of updateBase, so the first tick in a
	/// new state reads 0.
	/// </summary>
	private int mCharaStateFrame = 0; //状態変化からのフレーム数
	private bool mIsInitiated = false; //初期化終了したか
	protected EAnimState mAnimState = EAnimState.Stand; //アニメーションの状態
	/// <summary>
	/// Spell stored by castCharge for a later cast.
	/// </summary>
	protected Magic mCurrentMagic					= null; //現在使用している魔法
	/// <summary>
	/// Spell stored by setCounter.
	/// </summary>
	protected Magic mCounterMagic					= null; //カウンター用魔法
	/// <summary>
	/// Above zero means the character is casting; isCasting reads it, and dealDamage skips turning
	/// toward the attacker while it is set.
	/// </summary>
	protected int mCastingTime						= 0; //詠唱中か
	protected bool mIsAttacked						= false; //攻撃されたか
	/// <summary>
	/// Set to cDamageFrame by showHit.
	/// </summary>
	protected int mDamageTime						= 0; //ダメージ継続時間
	protected int mLastDamage						= 0; //最後に受けたダメージ
	/// <summary>
	/// Non-zero only after a hit from a Multi spell; showHit shows it as a second number.
	/// </summary>
	protected int mLastDamage2						= 0; //最後に受けたダメージ2回目（2回攻撃）
	/// <summary>
	/// Healing computed by healDamage; it is applied and cleared only in showHit, and only if MP is
	/// above zero.
	/// </summary>
	protected int mReservedHeal						= 0; //回復予定値
	/// <summary>
	/// Receives kill credit in die. It is updated only while this character still has MP before the
	/// damage is applied.
	/// </summary>
	protected CharaBase mLastAttackedEnemy			= null; //最後にダメージを受けた敵
	private bool mIsDoubleHit						= false; //2回攻撃かどうか
	/// <summary>
	/// Turn-ending delay counted down by checkMotionWait in updateBeforeWait.
	/// </summary>
	private int mMotionWait							= 0; //動作停止ウェイト
	/// <summary>
	/// Counter that inCurse uses to alternate results while cursed.
	/// </summary>
	private int mSlowWait							= 0; //呪い用の移動速度遅延処理
	protected bool mIsDashed						= false; //ダッシュ中かどうか
	/// <summary>
	/// When set, updateAnim counts frames down twice as fast. endDash keeps it on while Blitz is
	/// active.
	/// </summary>
	protected bool mIsAccelerated					= false; //加速中かどうか
	protected bool mIsDied							= false; //死んだかどうか
	/// <summary>
	/// Recomputed on every updateBuff pass; true if any bad buff had turns left at the start of
	/// that pass.
	/// </summary>
	private bool mIsBadStatus						= false; //状態異常状態か
	/// <summary>
	/// Specials queued by dealDamage and healDamage and executed by showHit, so their effects
	/// follow the hit display.
	/// </summary>
	protected List<ReserveSP> mReservedSpecial		= new List<ReserveSP>(); //遅延かけする特技リスト

	//UI関連//
	public Vector2 cItemUIOffset = new Vector2(30, 0); //UIの位置補正用オフセット

	/// <summary>
	/// データアクセス用
	/// </summary>
	public int getID()
	{
		return mID;
	}

	public EDirec10 getDirec()
	{
		return mDirec;
	}

	public ECharacterType getCharaType()
	{
		return mCharacterType;
	}

	public bool isAkari(){ return mCharacterType == ECharacterType.Akari; }
	public bool isFriend(){ return mCharacterType == ECharacterType.Friend; }
	public bool isEnemy(){ return mCharacterType == ECharacterType.Enemy; }
	public bool isBoss(){ return mCharacterType == ECharacterType.Boss; }

	/// <summary>
	/// True once the character has finished choosing this turn: moving, waiting or countering.
	/// </summary>
	public bool isDoneAction(){ return isState(ECharaState.Move) || isState(ECharaState.Wait) ||  isState(ECharaState.Counter); }
	/// <summary>
	/// Enemy variant: an Attack state also counts as done, and Counter does not.
	/// </summary>
	public bool isDoneActionEnemy(){ return isState(ECharaState.Move) || isState(ECharaState.Wait) ||  isState(ECharaState.Attack); }

	/// <summary>
	/// ステート情報
	/// </summary>
	public ECharaState getState()
	{
		return mCharaState;
	}
	
	public ECharaState getLastState()
	{
		return mLastCharaState;
	}

	protected int getStateFrame()
	{
		return mCharaStateFrame;
	}

	public bool isState( ECharaState state )
	{
		return mCharaState == state;
	}

	protected void changeState( ECharaState state )
	{
		// The previous state is saved before the entry handler runs, so handlers can read
		// getLastState.
		mLastCharaState = mCharaState;
		mCharaState		= state;

		//初回ステート変化
		switch( state )
		{
			case ECharaState.Idle:		onStateIdle(); break;
			case ECharaState.Move:		onStateMove(); break;
			case ECharaState.Attack:	onStateAttack(); break;
			case ECharaState.BeforeWait:onStateBeforeWait(); break;
			case ECharaState.Wait:		onStateWait(); break;
		}

		// Reset comes after the entry handler. beginMove's extra increment for friends happens
		// after changeState returns, so it is kept.
		mCharaStateFrame = 0;
	}

	/// <summary>
	/// 部屋情報
	/// </summary>
	public int getRoomID()
	{
		return mRoomID;
	}

	public void resetRoomID()
	{
		mRoomID = -1;
	}

	public bool isInRoom()
	{
		return mRoomID >= 0;
	}
	
	/// <summary>
	/// 初期化終了したか
	/// </summary>
	public bool isInitialized()
	{
		return mIsInitiated;
	}

	/// <summary>
	/// ステータス
	/// </summary>
	public BasicStatus getStatus()
	{
		return mStatus;
	}

	/// <summary>
	/// アイテム
	/// </summary>
	public Item getItem( int index ) { return mItems[index]; }
	public int getItemNum() { return mItems.Count; }
	public void addItem( Item item ) { mItems.Add( item ); sortItem(); }
	/// <summary>
	/// Ascending by item id, using the difference of the two ids as the comparison.
	/// </summary>
	public void sortItem(){ mItems.Sort( delegate(Item r, Item l){ return (int)r.data.id - (int)l.data.id; } ); }
	public void clearItem() { mItems.Clear(); }
	/// <summary>
	/// Virtual so subclasses can react; useItem, discardItem and throwItem all remove through it.
	/// </summary>
	public virtual void removeItem( int index ) { mItems.RemoveAt( index ); }

	/// <summary>
	/// 魔法
	/// </summary>
	public Magic getMagic( int index ) { return mMagic[index]; }
	public int getMagicNum() { return mMagic.Count; }
	public virtual void addMagic( Magic magic ) { mMagic.Add( magic ); }
	public void clearMagic() { mMagic.Clear(); }

	/// <summary>
	/// 詠唱中か
	/// </summary>
	public int getCastingTime()
	{
		return mCastingTime;
	}

	public bool isCasting()
	{
		return mCastingTime > 0;
	}

	/// <summary>
	/// 装備錬技アイテム
	/// </summary>
	public EItemID getEquipItem()
	{
		return mEquipItem;
	}

	/// <summary>
	/// 最後に受けたダメージ
	/// </summary>
	public int getLastDamage()
	{
		return mLastDamage;
	}

	/// <summary>
	/// 動作停止ウェイト処理
	/// </summary>
	public void addMotionWait( int count )
	{
		mMotionWait += count;
	}

	public void setMotionWait( int count )
	{
		mMotionWait = count;
	}

	public bool checkMotionWait()
	{
		// Pre-decrement: a value of 3 returns true, true, then false on the third call. At 0 the
		// first call already returns false. setMotionWait overwrites the count; addMotionWait adds
		// to whatever value is left.
		return (--mMotionWait) > 0;
	}

	/// <summary>
	/// ダッシュ中か
	/// </summary>
	public bool isDashed()
	{
		return mIsDashed;
	}

	/// <summary>
	/// キャラ状態ごとの初回呼び出し処理
	/// </summary>
	protected virtual void onStateIdle(){}
	protected virtual void onStateMove(){}
	protected virtual void onStateAttack(){}
	/// <summary>
	/// Entering BeforeWait ticks buff durations once per ended turn.
	/// </summary>
	protected virtual void onStateBeforeWait(){ updateBuff(); }
	/// <summary>
	/// Entering Wait refreshes the room ID for the cell the character ended on.
	/// </summary>
	protected virtual void onStateWait(){ adjustRoomID(); }

	/// <summary>
	/// ゲッター：
	/// </summary>
	protected World getWorld()
	{
		return mpWorld;
	}

	protected DungeonManager getDungeonManager()
	{
		return mpDungeonManager;
	}

	protected CharaManager getCharaManager()
	{
		return mpCharaManager;
	}

	protected MagicManager getMagicManager()
	{
		return mpMagicManager;
	}

	protected AudioManager getAudio()
	{
		return mpAudio;
	}

	public Transform getTransform()
	{
		return mTransform;
	}

	protected GameObject getEntity()
	{
		return mEntity;
	}

	protected Transform getCharaPlane()
	{
		return mCharaPlane;
	}

	protected Material getMaterial()
	{
		return mCharaMaterial;
	}

	/// <summary>
	/// 座標
	/// </summary>
	public Point2D getPosition()
	{
		return mPosition;
	}

	public Vector3 getPositionDirect()
	{
		return mPositionDirect;
	}

	/// <summary>
	/// キャラUI
	/// </summary>
	public CharaUI getCharaUI()
	{
		return mCharaUI;
	}

	/// <summary>
	/// 魔法開始座標
	/// </summary>
	public virtual Vector3 getMagicStartPos(EDirec10 direc)
	{
		// 0.6 world units ahead of the character, turned toward direc by GameUtil.
		return (mPositionDirect + GameUtil.RotateOffsetAddDepth( new Vector3( 0.6f, 0.0f, 0.0f ), direc ) );
	}

	/// <summary>
	/// 現在地から指定方向に指定距離たどった座標を返す
	/// </summary>
	public Point2D getFront(int distance)
	{
		// One grid step in the facing direction times distance; distance 2 facing right gives two
		// cells to the right.
		return (mPosition + (GameUtil.GetHVFromEDirec(mDirec) * distance));
	}

	public Point2D getFront(int distance, EDirec10 direc)
	{
		return mPosition + ((GameUtil.GetHVFromEDirec(direc)) * distance);
	}

	/// <summary>
	/// 現在地から指定方向に指定距離たどった座標を返す
	/// </summary>
	public Point2D getSide(int distance, bool is_left = false)
	{
		// Uses the facing rotated twice to the right, or twice to the left when is_left is set.
		return (mPosition + (GameUtil.GetHVFromEDirec(is_left ? GameUtil.RotateLeftTwice(mDirec) : GameUtil.RotateRightTwice(mDirec)) * distance));
	}

	/// <summary>
	/// アニメーションステートの取得
	/// </summary>
	public EAnimState getAnimState()
	{
		return mAnimState;
	}

	/// <summary>
	/// アニメーションの状態を設定
	/// </summary>
	public void setAnimState( EAnimState state )
	{
		mAnimState = state;
	}

	/// <summary>
	/// 被弾中かどうか
	/// </summary>
	public bool isDamaged()
	{
		return mDamageTime > 0;
	}

	protected virtual void setDamageImage()
	{

	}

	/// <summary>
	/// アニメーションの停止
	/// </summary>
	protected void freezeAnimation()
	{
		// Pushes the next frame change 9999 ticks away (about 5000 while accelerated). The next
		// setCurrentAnimFrameData call restores a normal wait.
		mAnimWaitFrame = 9999;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// Requires a "character_plane" child with a Renderer and a scene object named "World".
		// Reading Renderer.material gives this character its own material instance, so later
		// emission changes affect only this character.
		mTransform		= transform;
		mEntity			= gameObject;
		mCharaUI		= GetComponent<CharaUI>();
		mCharaPlane		= mTransform.Find( "character_plane" );
		mCharaMaterial	= mCharaPlane.GetComponent<Renderer>().material;
		
		mpWorld			= GameObject.Find("World").GetComponent<World>();
		mpDungeonManager= mpWorld.getDungeonManager();
		mpMagicManager	= mpWorld.getMagicManager();
		mUI				= mpWorld.getUIManager();
		mpAudio			= mpWorld.getAudio();
	}

	public void init( CharaManager parent, int id, string name, ECharacterType charatype )
	{
		mpCharaManager	= parent;
		mID				= id;
		mName			= name;
		mCharacterType	= charatype;

		// Subclass setup runs before entering Wait, so onStateWait's room lookup sees any position
		// setupImpl has set.
		setupImpl();

		changeState( ECharaState.Wait );

		// Set last, so isInitialized stays false during setupImpl and the first state entry.
		mIsInitiated = true;
	}

	protected virtual void setupImpl(){}

	public void bindUI( Transform uit )
	{
		// The UI needs the resource manager before bind, and bind needs the character type set by
		// init.
		mCharaUI.bindResourceManager( mpWorld.getUIManager().getResourceManager() );
		mCharaUI.bind( uit, getCharaType() );

		bindUIImpl();
	}

	protected virtual void bindUIImpl(){}

	/// <summary>
	/// 親子設定
	/// </summary>
	public void setParent( Transform parent )
	{
		mTransform.SetParent( parent );
	}

	/// <summary>
	/// フレーム処理更新
	/// </summary>
	public void updateBase()
	{
		// Runs every tick before the state handler, whatever the state.
		updateAlways();

		switch( getState() )
		{
			case ECharaState.Idle:	updateIdle();		break;
			case ECharaState.Move:	updateMove();		break;
			case ECharaState.Attack:updateAttack();		break;
			case ECharaState.BeforeWait:updateBeforeWait();break;
			case ECharaState.Wait:	updateWait();		break;
		}

		// Incremented after the handler, so a state entered during this tick starts at 0 and is 1
		// on its first handled tick.
		++mCharaStateFrame;
	}

	/// <summary>
	/// 表示更新
	/// </summary>
	public void updateDraw()
	{
		// Order matters: the frame is advanced first, then the texture offset is set from it, then
		// subclass drawing, then the after-hook. The UI follows the final mPositionDirect.
		updateAnim();
		updateImage();
		updateDrawImpl();

		updateAfter();
		
		mCharaUI.update( mPositionDirect );
	}

	protected virtual void updateDrawImpl(){}

	/// <summary>
	/// フレーム処理以外更新
	/// </summary>
	void Update()
	{
		// Unity's per-frame callback, separate from the updateBase and updateDraw ticks driven by
		// the owner.
		updateNonfixed();
	}

	/// <summary>
	/// 向いている方向を変更
	/// </summary>
	public void changeDirec( int h, int v )
	{
		EDirec10 lastdirec = mDirec;
		mDirec = GameUtil.GetEDirec10FromHV( h, v );
		// The hook runs only on an actual change of direction.
		if( lastdirec != mDirec ){ afterChangeDirec(); }
	}
	
	public void changeDirec( EDirec10 dir )
	{
		EDirec10 lastdirec = mDirec;
		mDirec = dir;
		if( lastdirec != mDirec ){ afterChangeDirec(); }
	}

	protected virtual void afterChangeDirec(){}

	/// <summary>
	/// 破壊処理
	/// </summary>
	public virtual void destroy()
	{
		// Guards against running twice; die and external callers can both reach it.
		if( mIsDied ){ return; }
		mIsDied = true;
		mCharaUI.destroy();
		Destroy( mEntity );
	}

	/// <summary>
	/// プレーンを隠す
	/// </summary>
	public void hideCharaPlane()
	{
		mCharaPlane.gameObject.SetActive( false );
	}

	/// <summary>
	/// フレーム処理の最初に毎度呼ばれる
	/// </summary>
	protected virtual void updateAlways(){}

	/// <summary>
	/// 状態ごとのフレーム処理
	/// </summary>
	protected virtual void updateIdle(){}
	protected virtual void updateAttack(){}
	protected virtual void updateWait(){}
	protected virtual void updateAfter(){}
	protected virtual void updateNonfixed(){}
	protected virtual void updateBeforeWait()
	{
		// Stays in BeforeWait until the motion wait counts out, then enters Wait.
		if( checkMotionWait() ){ return; }
		changeState( ECharaState.Wait );
	}

	/// <summary>
	/// ターン移動処理
	/// </summary>
	protected virtual void updateMove()
	{
		// Util.GetRatio converts the frame count into the lerp factor between the start and target
		// cells. The turn ends once the state frame reaches 5 (dash) or 16.
		int frame = mIsDashed ? 5 : cMoveFrame;
		mPositionDirect = Vector3.Lerp( mLastPosition.ToVec3(), mPosition.ToVec3(), Util.GetRatio( getStateFrame(), frame ) );
		updatePosition();

		if( getStateFrame() >= frame ){ endTurn(); }
	}

	/// <summary>
	/// アニメーション管理更新
	/// </summary>
	protected void updateAnim()
	{
		// Blitz or dash acceleration removes two frames per tick, halving each frame's time on
		// screen.
		mAnimWaitFrame -= mIsAccelerated ? 2 : 1;

		if( mAnimWaitFrame <= 0 )
		{
			// Either the next index in sequence or the jump target stored by the previous frame.
			mImageID = mNextAnim == -1 ? mImageID + 1 : mNextAnim;

			setCurrentAnimFrameData();
		}
	}

	/// <summary>
	/// 表示するアニメーション変更
	/// </summary>
	protected void setCurrentAnimFrameData()
	{
		AnimFrameData data = mAnimData.get( mImageID );
		mAnimWaitFrame = data.Frame;
		// Offsets are in sprite dots. An x_offset of 3 becomes 0.12 world units, or -0.12 while
		// flipped.
		mAnimOffset = new Vector3( data.x_offset * cDotSize * (mIsFlip ? -1 : 1), 0.0f, data.y_offset * cDotSize );
		mNextAnim = data.Jump;

		// Reapplies the transform so the new offset shows this tick.
		updatePosition();
	}

	/// <summary>
	/// 移動開始可能ならする
	/// </summary>
	protected bool beginMove( int h, int v, bool is_force = false )
	{
		mMoveVec.set( h, v );
		Point2D pos = mPosition + mMoveVec;

		// is_force skips the occupancy check below.
		bool can_move = is_force;

		if( isAkari() )
		{
			// Akari may step onto a friend's cell. The friend is sent to Akari's cell, so the two
			// swap and the move is allowed even though the cell is occupied.
			Enemy friend = (getCharaManager().getFriendNum() > 0) ? getCharaManager().findChara( pos ) as Enemy : null;
			if( friend && friend.isFriend() )
			{
				friend.setTempPos( getPosition() );
				can_move = true;
			}
		}
		
		if( can_move == false )
		{
			// Otherwise the move happens only if World reports nothing on the target cell.
			can_move = !mpWorld.isAny( pos );
		}

		if( can_move )
		{
			// Changing state first resets the frame counter before the positions are updated.
			changeState( ECharaState.Move );

			mLastPosition		= mPosition;
			// The slide starts from the current cell's exact position, not from wherever the last
			// interpolation stopped.
			mPositionDirect		= mPosition.ToVec3();
			mPosition			= pos;

			changeDirec( h, v );

			if( isFriend() )
			{
				// Friends start their slide one frame ahead.
				++mCharaStateFrame;
			}

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 画像更新
	/// </summary>
	protected virtual void updateImage()
	{
		//表示しているスプライトをスクロールさせている
		getMaterial().mainTextureOffset = new Vector2( cAnimBaseSize * (mImageID % cImageRow),
													  -cAnimBaseSize * (mImageID / cImageRow) );
	}

	/// <summary>
	/// 座標計算
	/// </summary>
	protected void updatePosition( Vector3 position )
	{
		mPositionDirect = position;
		updatePosition();
	}

	protected void updatePosition()
	{
		// Final transform = logical position + animation frame offset + outer offset.
		getTransform().position = mPositionDirect + mAnimOffset + mOuterOffset;
	}
	
	/// <summary>
	/// 左右反転を設定
	/// </summary>
	protected void setFlip( bool is_flip )
	{
		mIsFlip = is_flip;
		// Mirrors the whole transform with a negative x scale. mAnimOffset picks up the sign at
		// the next frame change.
		getTransform().localScale = mIsFlip ? new Vector3( -1.0f, 1.0f, 1.0f ) : Vector3.one;
	}

	/// <summary>
	/// 詠唱時間つき魔法準備
	/// </summary>
	protected void castCharge( Magic magic )
	{
		// Uses the spell's own cast time.
		castCharge( magic, magic.mCastTime );
	}

	protected void castCharge( Magic magic, int casttime )
	{
		mCurrentMagic	= magic;
		mCastingTime	= casttime;

		// The UI shows the cast time as soon as casting is set.
		getCharaUI().setCastSoul( mCastingTime );
	}

	/// <summary>
	/// ターン終了
	/// </summary>
	public void endTurn()
	{
		// Goes through BeforeWait so buffs tick and motion waits play out before Wait.
		changeState( ECharaState.BeforeWait );
	}

	public void endTurn( int endframe )
	{
		StartCoroutine( seq_endTurn( endframe ) );
	}

	IEnumerator seq_endTurn( int endframe )
	{
		// Pre-decrement: endframe 3 waits two fixed updates. A value of 1 or less ends the turn at
		// once.
		while( (--endframe) > 0 ){ yield return new WaitForFixedUpdate(); }
		endTurn();
	}

	/// <summary>
	/// 行動
	/// </summary>
	public virtual bool action()
	{
		// Base behaviour only checks death; true means the character died and should not act.
		if( checkDie() ){ return true; }
		return false;
	}

	public void setPos( Point2D position )
	{
		// Teleports: the world position snaps to the new cell with no slide, and the move vector
		// is cleared.
		mLastPosition	= mPosition;
		mPosition		= position;
		updatePosition( position.ToVec3() );
		mMoveVec		= new Point2D( 0, 0 );

		onSetPosition();
	}

	protected virtual void onSetPosition() { adjustRoomID(); }

	public void setPush( Point2D position )
	{
		// Moves only when World reports the destination cell empty.
		if( !mpWorld.isAny( position )  ){ setPos( position ); }
	}

	public void adjustRoomID()
	{
		ECellType type = mpDungeonManager.getCellType( getPosition() );
		// A corridor cell clears the room. A room ID already held is kept while the character
		// stays on non-corridor cells.
		if( type == ECellType.PathFloor ){ mRoomID = -1; }
		else if( mRoomID < 0 ) //部屋に入ったら部屋IDを取得
		{
			FloorData floordata = mpDungeonManager.getFloorData();
			mRoomID = floordata.findRoomID( getPosition() );
		}
	}

	/// <summary>
	/// ステータス判定
	/// </summary>
	public virtual bool checkDie()
	{
		// Zero MP means death.
		if( mStatus.MP <= 0 )
		{
			die();
			return true;
		}

		return false;
	}

	protected void die()
	{
		// Entering Dead is the guard, so a second call does nothing.
		if( isState( ECharaState.Dead ) ){ return; }
		changeState( ECharaState.Dead );

		if( mLastAttackedEnemy != null )
		{
			// The last attacker gets the kill. If that attacker is a friend, Akari is credited
			// too.
			mLastAttackedEnemy.killedEnemy( mCharacterType, getStatus().Level );
			if( mLastAttackedEnemy.isFriend() ){ mpWorld.getAkari().killedEnemy( mCharacterType, getStatus().Level ); }
		}
		else if( !isAkari() && GameUtil.GetDistanceSkew( mpWorld.getAkari().getPosition(), getPosition() ) < 6 )
		{
			// With no recorded attacker, Akari is credited only if within a skew distance below 6
			// of the victim.
			mpWorld.getAkari().killedEnemy( mCharacterType, getStatus().Level );
		}

		// Every character except Akari is destroyed before die_impl runs.
		if( !isAkari() ){ destroy(); }

		die_impl();
	}

	protected virtual void die_impl()
	{

	}

	/// <summary>
	/// ダメージ計算・特技発生
	/// </summary>
	public void dealDamage( CharaBase caster, Magic magic )
	{
		// Healing spells become healDamage, unless the caster wears MujihiCross, in which case
		// they deal damage.
		if( magic.hasSpecial( ESpecial.Heal ) && caster.getEquipItem() != EItemID.MujihiCross ){ healDamage( caster, magic ); return; }

		mIsDoubleHit	= magic.hasSpecial( ESpecial.Multi );
		mLastDamage		= 0;
		mLastDamage2	= 0;

		// Specials queued by a previous hit that were not yet run by showHit are dropped.
		mReservedSpecial.Clear();

		// Elemental spells use power times the caster's element bonus; non-elemental spells use
		// the caster's Attack instead. Power 20 with a bonus of 1.5 gives 30.
		float damage = magic.mPower;
		if( magic.mElemental != EElemental.Invalid ){ damage *= caster.getStatus().ElementBonus[GetElementBonus( magic.mElemental )]; }
		else { damage = caster.getStatus().Attack; }
		if( magic.mElemental2 != EElemental.Invalid ){ damage *= caster.getStatus().ElementBonus[GetElementBonus( magic.mElemental2 )]; }
		if( magic.isPowerless() ){ damage = 0.0f; }
		// A Multi spell splits the damage over two hits, so 30 becomes 15 per hit.
		if( mIsDoubleHit ){ damage *= 0.5f; }
		// Flags 1 and 2 halve and double the damage.
		if( magic.hasFlag( 1 ) ){ damage *= 0.5f; }
		if( magic.hasFlag( 2 ) ){ damage *= 2.0f; }

		//アカリのダメージはレベル補正がかかる
		if( caster.isAkari() )
		{
			// Akari's level raises damage by 1 percent per level: level 20 gives ×1.2.
			damage *= getLevelBonus( caster.getStatus().Level );

			// With this badge, non-self spells scale by cast time + 1, so a cast time of 2 gives
			// ×3.
			if( getWorld().getAkari().hasBadgePower( EItemID.CravviaBadge ) && magic.mArea != EArea.SELF ) { damage *= ( magic.mCastTime + 1 ); }
		}

		//狂化
		if( magic.hasSpecial( ESpecial.Madness ) ) { damage *= 1.0f + (0.5f * Mathf.Max( 0, ( 100.0f - caster.getStatus().HP ) / 100.0f )); }

		//十字錬技補正
		if( caster.getEquipItem() != EItemID.Invalid )
		{
			// Applied after the Madness factor, which grows as caster HP falls: HP 60 gives 1 +
			// 0.5 × 0.4 = 1.2.
			if( caster.getEquipItem() == EItemID.InishieCross ) { damage *= 1.4f; }
			else if( caster.getEquipItem() == EItemID.WrathCross ) { damage *= 0.5f; } 
		}

		//ダメージ軽減魔法補正１：聖域
		if( isBuffed( EBuff.HolyField ) ) { damage /= 2.0f; }

		//ダメージ軽減魔法補正２：物理
		if( isBuffed( EBuff.Guard ) && magic.mElemental == EElemental.Invalid )
		{
			// Physical guard divides by 3 and has a 25% chance to queue its own removal, which
			// runs in showHit.
			damage /= 3.0f;
			if( Util.ODDS100( 25 ) ) { mReservedSpecial.Add( new ReserveSP( ESpecial.CureGuard, caster, magic, false ) ); }
		}

		//ダメージ軽減魔法補正３：元素
		if( isBuffed( EBuff.GuardM ) && magic.mElemental != EElemental.Invalid )
		{
			damage /= 3.0f;
			if( Util.ODDS100( 25 ) ) { mReservedSpecial.Add( new ReserveSP( ESpecial.CureGuardM, caster, magic, false ) ); }
		}

		//ダメージ軽減魔法補正４：シールド
		if( isBuffed( EBuff.Shield ) )
		{
			// Shield blocks any damage below its stored value completely. Larger damage passes
			// unreduced and queues the shield's removal.
			if( damage < getStatus().BuffState[(int)EBuff.Shield] ) { damage = 0.0f; }
			else
			{
				mReservedSpecial.Add( new ReserveSP( ESpecial.CureShield, caster, magic, false ) );
			}
		}

		//筋力強化で物理ダメージ軽減
		if( isBuffed( EBuff.Strength ) && magic.mElemental == EElemental.Invalid ) { damage -= ( getStatus().BuffState[(int)EBuff.Strength] / 4 ); }

		//盲目時の物理攻撃は半分外れる
		if( caster.isBuffed( EBuff.Blind ) && magic.mElemental == EElemental.Invalid && Util.ODDS100( 50 ) ) { damage = 0.0f; }

		//防御力分減らす・爆弾は最後に全額加算
		if( magic.hasSpecial( ESpecial.Bomb ) )
		{
			// Bomb: half the damage is reduced by defence and the other half is added back
			// untouched. 40 damage against defence 15 gives (20 − 15) + 20 = 25.
			float plus = damage * 0.5f;

			damage = ( damage * 0.5f ) - getStatus().Defense; if( damage < 0.0f ){ damage = 0.0f; }
			damage += plus;
		}
		else
		{
			//magic.mPowerが0を超えていたらダメージが最低でも１は通るようにしたい//
			float res = damage - getStatus().Defense;
			// Positive damage that defence would bring below 1 deals 1: 10 against defence 12
			// gives 1. Zero or negative input keeps its negative result, which calcRandDamage
			// later turns into 0.
			damage = ( damage > 0.0f && res < 1 ) ? 1.0f : res;
		}

		//ダメージ減少
		damage = dealDamageImpl( magic, damage, caster );

		//最後にダメージを受けた敵
		if( mStatus.MP > 0 ){ mLastAttackedEnemy = caster; }

		// MP before the hit, used by the badge check below.
		int mp = mStatus.MP;

		//ランダムダメージ決定
		mLastDamage = Mathf.RoundToInt( calcRandDamage( magic, damage ) );

		mStatus.MP -= mLastDamage;

		if( mIsDoubleHit )
		{
			mLastDamage2 = Mathf.RoundToInt( calcRandDamage( magic, damage ) );
			// The second hit rolls its own random amount.
			mStatus.MP -= mLastDamage2;
		}

		if( mStatus.MP <= 0 )
		{
			mStatus.MP = 0;
			// This buff saves the character once at 1 MP and is then removed.
			if( isBuffed( EBuff.GuardH ) )//護りの極意
			{
				mStatus.MP = 1;
				cure( EBuff.GuardH );
				openBalloon( 2400, false );
			}
			else if( isAkari()//アカリ
					 && getWorld().getAkari().hasBadgePower( EItemID.FukutsuBadge )//不屈バッジ
					 && mp >= cFukutsuHP )
			{
				mStatus.MP = 1;
				openBalloon( 2423, false );
			}
		}
		//眠っていたら攻撃して起こす
		if( isBuffed( EBuff.Sleep ) ) { cure( EBuff.Sleep ); }

		//特技の発生
		bool set_debuff = magic.hasSpecial( ESpecial.Debuff ) || caster.getEquipItem() == EItemID.EnvyCross;
		// Specials are queued once per hit, so a Multi spell queues each special twice.
		int count = mIsDoubleHit ? 2 : 1;
		for( int c = 0; c < count; ++c )
		{
			for( int i = 0; i < Magic.cSpecialMax; ++i )
			{
				if( magic.mSpecial[i] != ESpecial.Invalid ) { mReservedSpecial.Add( new ReserveSP( magic.mSpecial[i], caster, magic, set_debuff ) ); }
			}
		}

		// A damaged target that is not casting turns to face the caster.
		if( mLastDamage > 0 && magic.mArea != EArea.SELF && !isCasting() )
		{
			Point2D vec = GameUtil.GetHVtoTarget( getPosition(), caster.getPosition() );
			changeDirec( vec.x, vec.y );
		}

		//ダメージ表示
		if( caster.isAkari() )
		{
			// Message 2021 is used when Akari attacks and 2022 when anyone else does; each hit
			// gets its own log line.
			mUI.addLog( mUI.getReplacedMessage2( 2021, mName, mLastDamage.ToString() ), false );
			if( mIsDoubleHit ){ mUI.addLog( mUI.getReplacedMessage2( 2021, mName, mLastDamage2.ToString() ), false ); }
		}
		else
		{
			mUI.addLog( mUI.getReplacedMessage2( 2022, caster.mName, mLastDamage.ToString() ), false );
			if( mIsDoubleHit ){ mUI.addLog( mUI.getReplacedMessage2( 2022, caster.mName, mLastDamage2.ToString() ), false ); }
		}
	}

	/// <summary>
	/// アカリのレベルボーナスによるダメージ量の増減値
	/// </summary>
	private float getLevelBonus( int level )
	{
		// Level 30 gives 1.3.
		return ((float)level / 100.0f) + 1.0f;
	}

	/// <summary>
	/// 特技処理付加部分
	/// </summary>
	protected virtual float dealDamageImpl( Magic magic, float damage, CharaBase caster )
	{
		return damage;
	}

	protected virtual void killedEnemy( ECharacterType type, int level ) {}

	/// <summary>
	/// ダメージを乱数有りで決定
	/// </summary>
	private float calcRandDamage( Magic magic, float damage )
	{
		// Zero or negative damage skips everything below, including the HP loss.
		if( damage <= 0.0f ){ return 0.0f; }
		// The spread is ±10 percent with a floor of ±1: 50 rolls between 45 and 55.
		float randrange = Mathf.Max( damage / 10, cDamageRandMin );
		damage += Random.Range( -randrange, randrange );
		if( damage < 0.0f ){ damage = 0.0f; }

		//３倍魔法
		if( magic.hasSpecial( ESpecial.Eagle ) && Util.ODDS100( 5 ) ) { damage *= 3.0f; }

		//弱点耐性計算
		if( GameUtil.isSameBasicElemental( mStatus.Element, magic.mElemental, magic.mElemental2 ) ){ damage /= Random.Range( 2.0f, 3.0f ); }
		// Resisted basic elements divide by a random 2–3; weak elements multiply by a random
		// 1.2–2.
		if( GameUtil.isSameBasicElemental( mStatus.WeakElement, magic.mElemental, magic.mElemental2 ) ){ damage *= Random.Range( 1.2f, 2.0f ); }
		//闇属性は光に弱い
		if( magic.hasSpecial( ESpecial.Silver ) ){ if( ( mStatus.Element == EElemental.Evil || mStatus.Element == EElemental.Dark ) ){ damage *= 1.1f; } }

		//敵マジックを受けると痛みが増す
		if( mStatus.HP > 0.0f && !magic.isPowerless() )
		{
			// Each call costs 10 HP, so a Multi hit costs 20.
			mStatus.HP -= 10.0f;
			if( isAkari() ){ mUI.showHPBottle(); mUI.fadeHPBottle( true, false ); }
		}

		if( damage < 0.0f ){ return 0.0f; }
		// The result is clamped to 0–999.
		if( damage > 999.0f ){ return 999.0f; }

		return damage;
	}

	/// <summary>
	/// 特技処理
	/// </summary>
	public void dealSpecial( ESpecial sp, CharaBase caster, Magic magic, bool is_pbuff = false )
	{
		// Called from showHit's queue and from setCounter. Bad-status specials only roll a chance;
		// cure specials act only if the buff is present.
		switch( sp )
		{
			case ESpecial.Poison:	checkBuff( EBuff.Poison, is_pbuff ); break;
			case ESpecial.Blind:	checkBuff( EBuff.Blind, is_pbuff ); break;
			case ESpecial.Sleep:	checkBuff( EBuff.Sleep, is_pbuff ); break;
			case ESpecial.Stun:		checkBuff( EBuff.Stun, is_pbuff ); break;
			case ESpecial.Boost:	checkBuff( EBuff.Blitz, is_pbuff ); break;
			case ESpecial.Curse:	checkBuff( EBuff.Curse, is_pbuff ); break;
			case ESpecial.Freeze:	checkBuff( EBuff.Freeze, is_pbuff ); break;
			case ESpecial.Burn:		checkBuff( EBuff.Burned, is_pbuff ); break;
			case ESpecial.Bind:		checkBuff( EBuff.Bind, is_pbuff ); break;
			case ESpecial.Smell:	checkBuff( EBuff.Smell, is_pbuff ); break;
			case ESpecial.Silent:	checkBuff( EBuff.Silence, is_pbuff ); break;

			case ESpecial.Antidote:		checkCure( EBuff.Poison ); break;
			case ESpecial.Antiblind:	checkCure( EBuff.Blind ); break;
			case ESpecial.Antisleep:	checkCure( EBuff.Sleep ); break;
			case ESpecial.Disenchant:	checkCure( EBuff.Curse ); break;
			case ESpecial.Antifreeze:	checkCure( EBuff.Freeze ); break;
			case ESpecial.Antiburn:		checkCure( EBuff.Burned ); break;
			case ESpecial.Antibind:		checkCure( EBuff.Bind ); break;
			case ESpecial.Deodorant:	checkCure( EBuff.Smell ); break;
			case ESpecial.AntiSilent:	checkCure( EBuff.Silence ); break;

			// EBuff.Max makes cure clear every bad buff.
			case ESpecial.Cure:		cure( EBuff.Max ); break;

			case ESpecial.Guard:	addBuff( EBuff.Guard, 0 ); break;
			case ESpecial.GuardM:	addBuff( EBuff.GuardM, 0 ); break;
			case ESpecial.GuardH:	addBuff( EBuff.GuardH, 0 ); break;
			// Shield and Strength store the spell power as their turn value; shield also uses it
			// as its block threshold.
			case ESpecial.Shield:	addBuff( EBuff.Shield, magic.mPower ); break;
			case ESpecial.Strength: addBuff( EBuff.Strength, magic.mPower ); break;
			case ESpecial.Revive:	addBuff( EBuff.Revive, 0 ); break;
			case ESpecial.Appeal:	addBuff( EBuff.Appeal, 0 ); break;
			case ESpecial.Autoheal: addBuff( EBuff.AutoHeal, 0 ); break;

			case ESpecial.CureGuard: cure( EBuff.Guard ); break;
			case ESpecial.CureGuardM: cure( EBuff.GuardM ); break;
			case ESpecial.CureShield: cure( EBuff.Shield ); break;

			case ESpecial.Drain:
				// Only when the hit left the target at 0 MP, with a 33% chance; the caster gains
				// half the last damage.
				if( getStatus().MP <= 0 && Util.ODDS100( 33 ) )
				{
					int drain = mLastDamage / 2; caster.gainMP( drain, false, false );
					openBalloon( 2011, drain.ToString() );
				}
				break;

			case ESpecial.Death:
				if( !isBoss() )
				{
					// Chance rises with the damage share of MaxMP, reaching its top at 40%. 20
					// damage against MaxMP 100 gives 5 + (int)(35 × 0.5) = 22 percent.
					int DeathChance = 5 + (int)( (float)35 * Mathf.Clamp( (float)mLastDamage / (float)getStatus().MaxMP / 0.4f, 0, 1 ) );
					if( Random.Range( 0, 100 ) < DeathChance )
					{
						mLastDamage += getStatus().MP;
						getStatus().MP = 0;
						openBalloon( 2425 );
						mCharaUI.emitEffect( EAkariAlter.Death );
					}
				}
				break;

			case ESpecial.Crazy:
				// On a 10% roll the caster loses a random half to quarter of the last damage.
				// over_mp is set, so this leaves the caster at least 1 MP.
				if( Random.Range( 0, 100 ) < 10 ){ caster.gainMP( (int)((float)-getLastDamage()/Random.Range(2.0f,4.0f)), false, true ); }
				break;

			case ESpecial.Push:
			// Targets with Stun reversal or resistance cannot be pushed.
			if( getStatus().hasReversal( EBuff.Stun ) || getStatus().hasResistance( EBuff.Stun ) ){ break; }
			

			// Area spells push in a random EDirec10 value from 1 to 9; other spells push along the
			// caster's facing. setPush ignores blocked cells.
			if( magic.mArea == EArea.AREA3 ) { setPush( getPosition() + GameUtil.GetHVFromEDirec( (EDirec10)Random.Range( 1, 10 ) ) ); }
				else { setPush( getPosition() + GameUtil.GetHVFromEDirec( caster.mDirec ) ); }
				break;

			case ESpecial.Break:
				// Strips all good buffs.
				cureGoodEffect();
				break;

			case ESpecial.Escape:
				// Smoke appears at the old spot for ordinary characters and at the new spot for
				// Akari and bosses.
				if( !isAkari() ){ mpMagicManager.emitAlterEffect( EAlterEffectID.SmokeWhite, getPositionDirect() ); }
				setPos( mpWorld.getDungeonManager().getEmptyPoint() );
				if( isAkari() || isBoss() ){ mpMagicManager.emitAlterEffect( EAlterEffectID.SmokeWhite, getPositionDirect() ); }
				getAudio().playSE( ESeID.Warp );
				break;

			case ESpecial.Dash:
				Point2D position	= caster.getPosition();
				Point2D vec			= GameUtil.GetHVFromEDirec( caster.getDirec() );
				// Walks up to 3 cells from the caster along its facing and stops before the first
				// occupied cell. This character is then placed on the last free cell, or on the
				// caster's own cell if the first step is blocked.
				for( int i = 0; i < 3; ++i )
				{
					Point2D temp = position; position += vec;
					if( mpWorld.isAny( position ) ){ position = temp; break; }
				}

				mpMagicManager.emitAlterEffect( EAlterEffectID.SmokeWhite, getPositionDirect() );
				setPos( position );
				mpMagicManager.emitAlterEffect( EAlterEffectID.SmokeWhite, getPositionDirect() );
				getAudio().playSE( ESeID.Dash );
				break;

			case ESpecial.Steal:
				// Stealing does nothing in the village.
				if( mpWorld.isVillage() ){ break; }
				Item item = null;
				// 80% gives nothing. Otherwise, 60% gives tier 0, then 80% gives tier 1, else tier
				// 2; overall about 12, 6.4 and 1.6 percent.
				int bonus = Random.Range( 0, 100 ) >= 20 ? -1 :
							Random.Range( 0, 100 ) >= 40 ? 0 :
							Random.Range( 0, 100 ) >= 20 ? 1 : 2;
				// Searches from the rolled tier down to 0 and uses the first slot holding a
				// non-negative item id.
				if( bonus >= 0 ) { for( int s = bonus; s >= 0; --s ) { if( getStatus().DropItem[s] >= 0 ){ item = getWorld().getItemManager().createItem( (EItemID)getStatus().DropItem[s], null, false ); break; } } }

				// Ids from Dummy_Start upward are never handed over.
				if( item != null && item.id < EItemID.Dummy_Start ){ caster.addItem( item ); openBalloon( 2012, item.data.name, false ); }
				break;

			case ESpecial.Mapping:
				if( isAkari() ) { mUI.openMap(); }
				break;

			case ESpecial.Identify:
				if( isAkari() ) { mUI.identifyItem( -1 ); }
				break;

			case ESpecial.Sync:
				// Copies every caster buff in the range from Poison up to GOODBUFF_START onto this
				// character.
				for( EBuff b = EBuff.Poison; b < EBuff.GOODBUFF_START; ++b ) { if( caster.isBuffed( b ) ) { addBuff( b ); } }
				break;

			case ESpecial.World:
				// The parameter 5 gives Freeze 5 turns instead of its default 999.
				addBuff( EBuff.Freeze, 5 );
				break;

			case ESpecial.Heaven:
				// The caster gains Blitz and the target gains Curse. addBuff's rule applies: if
				// the target already has Blitz, it is cured instead.
				if( !caster.isBuffed( EBuff.Blitz ) ) { caster.addBuff( EBuff.Blitz ); }
				addBuff( EBuff.Curse );
				break;
		}
	}

	/// <summary>
	/// 回復処理
	/// </summary>
	void healDamage( CharaBase caster, Magic magic )
	{
		// Power × level bonus × element bonuses. Power 30 at level 10 gives 33, doubled by
		// IyashiCross or tripled by JiaiCross.
		float hpup = magic.mPower * getLevelBonus( caster.getStatus().Level );
		if( magic.mElemental != EElemental.Invalid ){ hpup *= caster.getStatus().ElementBonus[GetElementBonus( magic.mElemental )]; }
		if( magic.mElemental2 != EElemental.Invalid ){ hpup *= caster.getStatus().ElementBonus[GetElementBonus( magic.mElemental2 )]; }

		if( caster.getEquipItem() == EItemID.IyashiCross ){ hpup *= 2.0f; }
		if( caster.getEquipItem() == EItemID.JiaiCross ){ hpup *= 3.0f; }

		// Truncated to int; nothing changes until showHit applies it.
		mReservedHeal	= (int)hpup;
		mReservedSpecial.Clear();

		// Specials ride along with the heal and run in showHit as well.
		bool set_debuff = magic.hasSpecial( ESpecial.Debuff ) || caster.getEquipItem() == EItemID.EnvyCross;
		for( int i = 0; i < Magic.cSpecialMax; ++i )
		{
			if( magic.mSpecial[i] != ESpecial.Invalid ) { mReservedSpecial.Add( new ReserveSP( magic.mSpecial[i], caster, magic, set_debuff ) ); }
		}

		if( isAkari() )
		{
			mUI.updateStatusUI();
		}
	}

	/// <summary>
	/// 状態異常しちゃうかどうか判定
	/// </summary>
	public void checkBuff( EBuff buff, bool is_pbuff = false )
	{
		// Reversal blocks the buff outright. Resistance sets 10, Blitz 100, Sleep 30,
		// Stun/Freeze/Silence 20, anything else 70. is_pbuff adds 20, and checkBuffImpl can force
		// 100.
		int chance = cDebuffChanceEasy;

		if( getStatus().hasReversal( buff ) ){ return; }
		if( getStatus().hasResistance( buff ) ){ chance = cDebuffChanceResist; }
		else if( buff == EBuff.Blitz ) { chance = 100; }
		else if( buff == EBuff.Sleep ){ chance = cDebuffChanceSleep; }
		else if( buff == EBuff.Stun || buff == EBuff.Freeze || buff == EBuff.Silence ) { chance = cDebuffChanceDiff; }
		if( is_pbuff ) { chance += cDebuffAddChance; }

		if( checkBuffImpl( buff ) ) { chance = 100; }

		if( Util.ODDS100( chance ) )
		{
			addBuff( buff );
		}
	}

	/// <summary>
	/// バフを直接消す
	/// </summary>
	private void checkCure( EBuff buff )
	{
		// Clears the buff only when it is present, so absent buffs show no cure message.
		if( isBuffed( buff ) ) { cure( buff ); }
	}

	protected virtual bool checkBuffImpl( EBuff buff )
	{
		return false;
	}

	/// <summary>
	/// 被弾演出
	/// </summary>
	public void showHit( bool has_power = true )
	{
		if( has_power )
		{
			// Only powered hits start the damage time, damage image and numbers.
			mDamageTime = cDamageFrame;

			setDamageImage();

			// -1 tells the UI there is no second hit to show.
			mCharaUI.showDamage( mLastDamage, mLastDamage2 > 0 ? mLastDamage2 : -1 );
			if( !isAkari() ){ mCharaUI.setMPBar( getStatus().MP, getStatus().MaxMP ); }
		}

		showHitImpl( has_power );

		//死ぬ際の白く光るエフェクトはちょっと遅れて出す
		if( mStatus.MP <= 0 ) { mCharaMaterial.EnableKeyword( "_EMISSION" ); mCharaMaterial.SetColor( "_EmissionColor", Color.white ); }
		else if( mReservedHeal > 0 )
		{
			// The queued heal is applied only if the hit did not bring MP to 0.
			gainMP( mReservedHeal ); mReservedHeal = 0;
		}

		if( mReservedSpecial.Count > 0 )
		{
			// The count is taken before the loop starts, and the list is cleared afterwards.
			for( int i = 0, i_end = mReservedSpecial.Count; i < i_end; ++i ) { dealSpecial( mReservedSpecial[i].special, mReservedSpecial[i].caster, mReservedSpecial[i].magic, mReservedSpecial[i].is_pbuff); }
		}
		mReservedSpecial.Clear();

		if( isAkari() ){ mUI.updateStatusUI(); }
	}

	protected void setNormalColor()
	{
		// Undoes the white emission showHit sets on a lethal hit.
		mCharaMaterial.SetColor( "_EmissionColor", Color.black ); 
	}

	protected virtual void showHitImpl( bool has_power )
	{

	}

	/// <summary>
	/// HP・MPを上げる
	/// </summary>
	public void gainHP( int hp, bool no_sound = false )
	{
		// HP is kept at 100× scale: gainHP(5) adds 500 and the balloon shows 5.
		hp *= 100;

		mStatus.HP += hp;
		if( mStatus.HP > mStatus.MaxHP ){ mStatus.HP = mStatus.MaxHP; }

		// Zero or negative amounts play the hit animation instead of the heal effect.
		if( hp > 0 )
		{
			mpWorld.getMagicManager().emitAlterEffect( EAlterEffectID.GoodStatus, mPositionDirect );
			openBalloon( 2005, (hp/100.0f).ToString("G1"), false );
			if( !no_sound ){ getAudio().playSE( ESeID.MPCure ); }
		}
		else { showHit(); }

		if( isAkari() ){ mUI.updateStatusUI(); }
	}

	public void gainMP( int mp, bool over_mp = false, bool show_balloon = true, bool no_sound = false )
	{
		// A character already at 0 MP cannot be healed or damaged here.
		if( mStatus.MP <= 0 ){ return; }
	
		int oldmp	= mStatus.MP;
		mStatus.MP += mp;
		// over_mp lets MP exceed MaxMP, and also keeps MP at 1 or above when it drops.
		if( !over_mp && mStatus.MP > mStatus.MaxMP ){ mStatus.MP = mStatus.MaxMP; }
	
		if( mStatus.MP <= 0 )
		{
			if( over_mp ){ mStatus.MP = 1; }
			else
			{
				mStatus.MP = 0;
				// Same last-chance saves as in dealDamage, using MP before this change for the
				// badge threshold.
				if( isBuffed( EBuff.GuardH ) )//護りの極意
				{
					mStatus.MP = 1;
					cure( EBuff.GuardH );
					openBalloon( 2400, false );
				}
				else if( isAkari()//アカリ
						 && getWorld().getAkari().hasBadgePower( EItemID.FukutsuBadge )//不屈バッジ
						 && oldmp >= cFukutsuHP )
				{
					mStatus.MP = 1;
					openBalloon( 2423, false );
				}
			}
		}
	
		// Negative amounts store their size in mLastDamage and call showHit, which also runs any
		// queued specials and heal.
		if( mp > 0 )
		{
			mpWorld.getMagicManager().emitAlterEffect( EAlterEffectID.GoodStatus, mPositionDirect );
			if( show_balloon ){ openBalloon( 2004, mp.ToString(), false ); }
			if( !isAkari() ){ mCharaUI.setMPBar( getStatus().MP, getStatus().MaxMP ); }
			if( !no_sound ){ getAudio().playSE( ESeID.MPCure ); }
		}
		else { mLastDamage = -mp; showHit(); }

		if( isAkari() ){ mUI.updateStatusUI(); }
		// The hook receives the requested amount, not the change after clamping.
		afterHealImpl( mp );
	}

	protected virtual void afterHealImpl( int healmp ){}

	/// <summary>
	/// ダッシュ開始
	/// </summary>
	public void beginDash(){ mIsDashed = mIsAccelerated = true; }
	/// <summary>
	/// Acceleration stays on after a dash while Blitz is active.
	/// </summary>
	public void endDash(){ mIsDashed = false; mIsAccelerated = isBuffed( EBuff.Blitz ); }

	/// <summary>
	/// 罠踏んだ時の処理
	/// </summary>
	protected void checkFloorTrap( FloorObj floor_obj )
	{
		// A mine deals its spell power, or 10 with no spell, and is removed.
		if( floor_obj.getType() == EObjType.Mine )
		{
			getMagicManager().emitAlterEffect( EAlterEffectID.HitGround, getPosition().ToVec3( 0.8f ) );
			gainMP( floor_obj.getMagic() != null ? -floor_obj.getMagic().mPower : -10, false, true );
			addMotionWait( cMineDamageFrame );
			getWorld().getFloorObjManager().removeFloorObj( getPosition() );
		}
		else if( floor_obj.getType() == EObjType.Wall )
		{
			getMagicManager().emitAlterEffect( EAlterEffectID.HitFire, getPosition().ToVec3( 0.8f ) );
			// A wall deals its power, or 4, and is removed once its count runs out, or at once
			// when a boss steps on it.
			gainMP( floor_obj.getMagic() != null ? -floor_obj.getMagic().mPower : -4, false, true );
			addMotionWait( cMineDamageFrame );
			if( floor_obj.subCount() <= 0 || isBoss() ){ getWorld().getFloorObjManager().removeFloorObj( getPosition() ); }
		}
		else if( floor_obj.getType() == EObjType.HolyField && !isBuffed( EBuff.HolyField ) ){ addBuff( EBuff.HolyField ); }
	}

	/// <summary>
	/// 魔法を跳ね返し準備
	/// </summary>
	public void setCounter( Magic magic )
	{
		// The buff is set first. The spell's specials are then applied to this character, with it
		// as its own caster.
		addBuff( EBuff.Counter );
		mCounterMagic			= magic;

		bool set_debuff = magic.hasSpecial( ESpecial.Debuff );
		for( int i = 0; i < magic.mSpecialNum; ++i )
		{
			dealSpecial( magic.mSpecial[i], this, magic, set_debuff );
		}
	}

	/// <summary>
	/// ダメージ追加処理
	/// </summary>
	private int throughDamage( int damage )
	{
		return damage;
	}

	/// <summary>
	/// レベルアップ処理
	/// </summary>
	public virtual void levelUp() { }

	/// <summary>
	/// ふきだし
	/// </summary>
	public string openBalloon( int message_id, bool reset_balloon = false )
	{
		return openBalloonInner( mUI.getMessage( message_id ), reset_balloon );
	}

	public string openBalloon( int message_id, string buf, bool reset_balloon = false )
	{
		return openBalloonInner( mUI.getReplacedMessage( message_id, buf ), reset_balloon );
	}

	private string openBalloonInner( string msg, bool reset_balloon )
	{
		// Text is added to the open balloon unless a reset is asked for or none is open.
		if( mInfoBalloon != null && !reset_balloon ){ mInfoBalloon.addText( msg, 2 ); }
		else { mInfoBalloon = mUI.openFollowBalloon( msg, getTransform(), cItemUIOffset, 2 ); }
		return msg;
	}

	/// <summary>
	/// 状態異常追加・削除
	/// </summary>
	public void addBuff( EBuff buff, int param = 0, bool is_silent = false )
	{
		// An active buff is not refreshed; its remaining turns stay the same.
		if( isBuffed(buff) ){ return; }
		// Blitz and Curse cancel: applying one while the other is active only cures the other.
		if( buff == EBuff.Blitz && isBuffed( EBuff.Curse )){ cure( EBuff.Curse ); return; }
		if( buff == EBuff.Curse && isBuffed( EBuff.Blitz )){ cure( EBuff.Blitz ); return; }

		// Buffs without a case below last 999 turns. Random.Range with ints excludes the top, so
		// (4, 8) gives 4–7.
		int turn = 999;
		switch( buff )
		{
			case EBuff.Poison:	turn = Random.Range( 4, 8 ); break;
			case EBuff.Sleep:	turn = 7; break;
			case EBuff.Blind:	turn = Random.Range(10, 21); break;
			case EBuff.Curse:   turn = Random.Range(10, 21); break;
			case EBuff.Blitz:	turn = 6; break;
			case EBuff.Stun:	turn = 1; break;
			case EBuff.Bind:	turn = isAkari() ? Random.Range( 4, 8 ) : Random.Range( 7, 11 ); break;
			case EBuff.Smell:	turn = Random.Range( 4, 8 ); break;
			case EBuff.Silence:	turn = Random.Range( 10, 21 ); break;
			case EBuff.Burned:	turn = 12; break;
			// A non-zero parameter sets the Freeze length; 0 gives 999, which updateBuff may clear
			// early.
			case EBuff.Freeze:  turn = param == 0 ? 999 : param; break;

			//敵のマジックガード効果は短い
			case EBuff.GuardM: if( isEnemy() ) { turn = 7; } break;

			case EBuff.Strength: turn = param; break;
			case EBuff.Shield: turn = param; break;
		}

		mStatus.BuffState[(int)buff] = turn;
		// Enum order decides the branch: values from GOODBUFF_START up are good buffs.
		if( (int)buff >= (int)EBuff.GOODBUFF_START )
		{
			//キャラが持つ良い状態異常によっては特殊処理
			mCharaUI.showBuff( buff );

			// Silent adds still show the buff icon but skip the effect, balloon and sound.
			if( is_silent ){ return; }

			mCharaUI.emitEffect( EAkariAlter.Flash );

			switch( buff )
			{
				case EBuff.Guard:	openBalloon( 2401, false ); break;
				case EBuff.GuardM:	openBalloon( 2402, false ); break;
				case EBuff.GuardH:	openBalloon( 2403, false ); break;
				case EBuff.Shield:	openBalloon( 2404, false ); break;
				case EBuff.Counter:	openBalloon( 2410, false ); break;
				case EBuff.Strength:openBalloon( 2405, false ); break;
				case EBuff.Revive:	openBalloon( 2406, false ); break;
				case EBuff.Appeal:	openBalloon( 2407, false ); break;
				case EBuff.MPOff:	openBalloon( 2408, false ); break;
			}
			mpAudio.playSE( ESeID.Cure2 );
		}
		else
		{
			mCharaUI.showBuff( buff );

			if( is_silent ){ return; }

			openBalloon( 2007, mUI.getMessage( GetBuffMessageID( buff ) ), false );
			if( IsGoodBuff( buff ) ) { mCharaUI.emitEffect( EAkariAlter.GoodStatus ); mpAudio.playSE( ESeID.Cure2 ); }
			else
			{
				mCharaUI.emitEffect( EAkariAlter.BadStatus ); mpAudio.playSE( ESeID.BadStatus );
				if( isAkari() && buff == EBuff.Blind ){ mUI.openBlindScreen(); }
				// With this badge, any bad status also grants Akari Blitz. If Curse is active,
				// that cures Curse instead.
				if( isAkari() && getWorld().getAkari().hasBadgePower( EItemID.SoumatoBadge ) )
				{
					addBuff( EBuff.Blitz, 0, false );
					openBalloon( 2424 );
				}
			}

			// A progress bit is checked and set so this hint appears only once.
			if( isAkari() && !getWorld().checkProgress( 1ul << 37 ) ) //まだ状態異常ヒントが出ていなない
			{
				getWorld().doneProgress( 1ul << 37 );
				mUI.getScenarioManager().beginHint( 8012, 7 );
			}
		}

	}

	public void cure( EBuff buff )
	{
		// Max clears only the bad-buff range, because cureAllImpl is called without plusbuff.
		if( buff == EBuff.Max ) { openBalloon( 2009, false ); cureAllImpl(); }
		else
		{
			mStatus.BuffState[(int)buff] = 0;
			mCharaUI.deleteBuff( buff );
			// Good buffs are removed quietly, with no balloon, cure effect or sound.
			if( (int)buff >= (int)EBuff.GOODBUFF_START ){ return; }
			openBalloon( 2008, mUI.getMessage( GetBuffMessageID( buff ) ), false );
			if( isAkari() && buff == EBuff.Blind ){ mUI.closeBlindScreen(); }
		}
		mCharaUI.emitEffect( EAkariAlter.Cure );
		mpAudio.playSE( ESeID.Cure2 );
	}

	protected void cureAllImpl( bool plusbuff = false )
	{
		// plusbuff extends clearing to the good range as well.
		int end = plusbuff ? (int)EBuff.MAX : (int)EBuff.GOODBUFF_START;
		for( int i = 0; i < end; ++i )
		{
			mStatus.BuffState[i] = 0; mCharaUI.deleteBuff( (EBuff)i );
		}
		if( isAkari() ) { mUI.closeBlindScreen(); }
	}

	protected void cureGoodEffect()
	{
		// Blitz goes through cure so its removal shows; the good range is then zeroed with no
		// effects.
		if( isBuffed( EBuff.Blitz ) ){ cure( EBuff.Blitz ); }

		for( int i = (int)EBuff.GOODBUFF_START; i < (int)EBuff.MAX; ++i )
		{
			mStatus.BuffState[i] = 0; mCharaUI.deleteBuff( (EBuff)i );
		}
	}

	/// <summary>
	/// 状態異常ガリガリ減らしていくよ
	/// </summary>
	protected virtual void updateBuff()
	{
		mIsBadStatus = false;
		// Each bad buff loses one turn per ended turn and is cured when it reaches 0.
		for( int i = 0; i < (int)EBuff.GOODBUFF_START; ++i )
		{
			if( getStatus().BuffState[i] > 0 )
			{
				--getStatus().BuffState[i];
				if( getStatus().BuffState[i] <= 0 ){ cure( (EBuff)i ); }
				mIsBadStatus = true;
			}
		}

		if( isBuffed( EBuff.GuardM ) )
		{
			// Among good buffs, only GuardM is counted down here.
			getStatus().BuffState[(int)EBuff.GuardM]--;
			if( getStatus().BuffState[(int)EBuff.GuardM] <= 0 ){ cure( EBuff.GuardM ); }
		}

		// MP before damage over time, used to decide whether to add the pause.
		int mp = getStatus().MP; //ダメージ停止フレーム用

		// Poison takes an eighth of current MP (80 → 10), Smell a sixteenth of MaxMP, Burn 1.
		// over_mp keeps these from taking MP below 1.
		if( isBuffed( EBuff.Poison ) ){ gainMP( -(int)((float)getStatus().MP / 8), true, true ); } //毒はダメージがでかい
		if( isBuffed( EBuff.Smell ) ){ gainMP( -getStatus().MaxMP / 16, true, true ); }
		if( isBuffed( EBuff.Burned ) ){ gainMP( -1, true, true ); }
		// The pause is added only if MP actually dropped.
		if( mp > getStatus().MP ) { addMotionWait( cBuffDamageFrame ); }

		// Heals 10 MP with no balloon or sound.
		if( isBuffed( EBuff.AutoHeal ) ) { gainMP( 10, false, true, true );  }//自動回復

		//長期の凍結は確率で解除される
		if( isBuffed( EBuff.Freeze ) && getStatus().BuffState[(int)EBuff.Freeze] >= 900 && Random.Range( 0, 4 ) == 0 ){ cure( EBuff.Freeze ); }

		//聖域状態：聖域効果が無くなったら
		if( isBuffed( EBuff.HolyField ) )
		{
			// Holy field ends once the character stands on a cell without a holy field object.
			FloorObj floor = getWorld().getFloorObjManager().getFloorObj( getPosition() );
			if( floor == null || floor.getType() != EObjType.HolyField ){ cure( EBuff.HolyField ); }
		}
	}

	/// <summary>
	/// 状態異常確認
	/// </summary>
	public bool isBuffed( EBuff buff )
	{
		return mStatus.BuffState[(int)buff] > 0;
	}

	/// <summary>
	/// デバフ状態判定（状態異常回復する壺で回復する対象）
	/// </summary>
	public bool isBadStatus()
	{
		return mIsBadStatus;
	}

	public static int GetBuffMessageID( EBuff buff )
	{
		// Buff name messages sit at consecutive ids from 1100, in EBuff order.
		return ( 1100 + (int)buff );
	}

	public static bool IsGoodBuff( EBuff buff )
	{
		// Lists the buffs that addBuff's bad-range branch shows with the good effect and sound.
		if( buff == EBuff.Blitz ||
			buff == EBuff.Equip || buff == EBuff.EquipB ||
			buff == EBuff.Guard || buff == EBuff.GuardM || buff == EBuff.GuardH ||
			buff == EBuff.Shield
		)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 呪い判定
	/// </summary>
	public bool inCurse()
	{
		if( isBuffed( EBuff.Curse ) )
		{
			// While cursed, calls alternate between false and true (starting with false from 0),
			// so a cursed character is slowed on every other check.
			if( --mSlowWait <= 0 ) { mSlowWait = 2; return false; }
			return true;
		}

		return false;
	}

	/// <summary>
	/// 祝福判定
	/// </summary>
	public virtual bool inBlitz()
	{
		return isBuffed( EBuff.Blitz );
	}

	/// <summary>
	/// 行動不能判定
	/// </summary>
	public bool inStun()
	{
		// Any of these three buffs stops the character from acting.
		return isBuffed( EBuff.Freeze ) || isBuffed( EBuff.Sleep ) || isBuffed( EBuff.Stun );
	}

	/// <summary>
	/// アイテム使用
	/// </summary>
	public void useItem( int index )
	{
		Item item	= getItem( index );
		// ItemManager returns a result code. 0 ends the turn here; other codes leave the turn to
		// the caller or the subclass hook.
		int result	= mpWorld.getItemManager().useItem( item, this, index );
		useItemImpl( item, result );

		switch( result )
		{
			case 0:	endTurn(); break;
		}

		// Found again by reference, because using the item may have changed the list. It is
		// removed unless the code is 4 or it is already gone.
		int at = mItems.IndexOf( item );
		if( result != 4 && at >= 0 ){ removeItem( at ); }
	}

	public void useItem( Item item )
	{
		// This overload does not end the turn or remove anything from the inventory.
		mpWorld.getItemManager().useItem( item, this, 0 );
	}

	protected virtual void useItemImpl( Item item, int result ) { }

	/// <summary>
	/// アイテム捨てる
	/// </summary>
	public void discardItem( int index )
	{
		Item item = getItem( index );
		removeItem( index );
		// Dropped on the character's own cell, and the turn ends.
		mpWorld.getItemManager().dropItem( item, getPosition() );
		openBalloon( 2010, item.data.name, false );
		endTurn();
	}

	/// <summary>
	/// アイテムを投げる
	/// </summary>
	public void throwItem( int index )
	{
		Item item = getItem( index );
		removeItem( index );
		mpWorld.getItemManager().throwItem( item, getPosition(), GameUtil.GetHVFromEDirec( mDirec ) );
		// Throwing also sets a 30-tick attack wait on the character manager before the turn ends.
		getCharaManager().setAttackWait( 30 );
		endTurn();
	}

	/// <summary>
	/// 持ってるアイテム確認
	/// </summary>
	public bool hasItem( EItemID id )
	{
		for( int i = 0, i_end = mItems.Count; i < i_end; ++i )
		{
			if( mItems[i].id == id ){ return true; }
		}
		return false;
	}

	public int findItem( EItemID id )
	{
		for( int i = 0, i_end = mItems.Count; i < i_end; ++i )
		{
			if( mItems[i].id == id ){ return i; }
		}
		return -1;
	}

	public static int GetElementBonus( EElemental e )
	{
		EBasicElemental basic_element = MagicGenerator.GetBasicElemental( e );

		// Maps a spell element to its basic element's slot in ElementBonus: Fire 0, Water 1, Wind
		// 2, Earth 3, anything else 4.
		return ( basic_element == EBasicElemental.Fire )	? 0 :
			   ( basic_element == EBasicElemental.Water )	? 1 :
			   ( basic_element == EBasicElemental.Wind )	? 2 :
			   ( basic_element == EBasicElemental.Earth )	? 3 : 4;
	}
}
