/*
 * Sets up a skeleton enemy family whose attack plays its own animation block instead of moving the
 * sprite, and whose position is refreshed after every draw. When setParam flags it, its first drop
 * slot is cleared and its death also drops a Niboshi item.
 */
using UnityEngine;

public class EnemySkelton : Enemy
{	
	const int cAttackChargeFrame = 13;
	
	bool mIsNiboshiSkelton;
	
	/// <summary>
	/// First image index of the attack animation; startAttack adds 4 when the facing is a top
	/// direction.
	/// </summary>
	int cAnimAttack = 56;
	
	public EnemySkelton() : base()
	{
	}
	
	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.Skelton) {
			cAnimWalk = 40;
			cAnimAttack = 56;
		} else if (mEnemyID == EEnemyID.RedSkelton) {
			cAnimWalk = 184;
			cAnimAttack = 192;
		} else if (mEnemyID == EEnemyID.DarkSkelton) {
			cAnimWalk = 200;
			cAnimAttack = 208;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 6;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}
	
	protected override void updateDrawImpl()
	{
		base.updateDrawImpl();
		
		// 吹雪を投げるときに座標がずれるから
		updatePosition();
	}
	
	protected override void startAttack()
	{
		// Example: a Skelton facing top shows image 60, otherwise 56; a RedSkelton shows 196 or
		// 192.
		mImageID = cAnimAttack + (GameUtil.isTop(mDirec) ? 4 : 0);
		setCurrentAnimFrameData();
	}
	
	protected override void updateAttackMove()
	{
		// 吹雪は移動しない
	}
	
	protected override void die_impl()
	{
		base.die_impl();
		// The base death runs first, and the Niboshi drop is added after it.
		if (mIsNiboshiSkelton) {
			getWorld().getItemManager().dropItem(getWorld().getItemManager().createItem(EItemID.Niboshi), getPosition());
		}
	}
	
	public override void setParam(int param0, int param1 = 0, int param2 = 0)
	{
		// The parameters are ignored. The flag and the cleared first drop slot together swap the
		// usual drop for the Niboshi drop in die_impl.
		mIsNiboshiSkelton = true;
		// 光携スケルはアイテムドロップしない
		getStatus().DropItem[0] = -1;
	}
}
