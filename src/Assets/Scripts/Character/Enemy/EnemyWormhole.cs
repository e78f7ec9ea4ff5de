/*
 * Defines a summoner that spawns enemies beside and in front of itself and turns adjacent friends
 * into enemies. mAttackMode runs 0 (two side summons pending), 1 (waiting) and 2 (charging a front
 * summon shown through mUI), and castEnemyAttack finishes each charged step. mSummonPoint carries
 * the chosen tile from moveUnique to summon and to the panel redrawn in moveCasting.
 */
using UnityEngine;

public class EnemyWormhole : Enemy
{
	const int cAttackChargeFrame = 13;
	
	bool mIsBossWormhole;
	
	Point2D mSummonPoint;
	
	public EnemyWormhole() : base()
	{
	}
	
	protected override void afterSetupImpl()
	{
		cMaxSearchDistance = 8;
		mAttackMode = 0;
		// Level follows mpAkari's level plus one, so level 5 becomes 6.
		getStatus().Level = mpAkari.getStatus().Level + 1;
	}
	
	protected override void startAttack()
	{
	}
	
	protected override void updateImage()
	{
	}
	
	protected override void updateAttackMove()
	{
	}
	
	void summon(Point2D pos)
	{
		// Stored first because the parameterless summon reads mSummonPoint.
		mSummonPoint = pos;
		summon();
	}
	
	void summon()
	{
		// Normal wormholes spawn any random enemy; the boss version picks evenly from the five
		// listed IDs.
		if (!mIsBossWormhole) {
			getCharaManager().tryCreateEnemy(getCharaManager().createRandomEnemy(), mSummonPoint);
		} else {
			EEnemyID[] candidate = new EEnemyID[] {
				EEnemyID.Siberia, EEnemyID.GluttonySlug, EEnemyID.MajinTank, EEnemyID.Golem, EEnemyID.Guardian
			};
			getCharaManager().tryCreateEnemy(candidate[Random.Range(0, candidate.Length)], mSummonPoint);
		}
	}

	protected override bool moveUnique()
	{
		if (mAttackMode == 0) {
			// In mode 0, when isCastReady(6) holds, the side summons wait for the charge and
			// happen in castEnemyAttack; otherwise they happen at once.
			if (isCastReady(6)) {
				castCharge(null, 2);
			} else {
				summon(getSide(1, false));
				summon(getSide(1, true));
				mAttackMode = 1;
			}
		}
		
		if (mAttackMode == 1 && isCastReady(8)) {
			mAttackMode = 2;
			castCharge(null, 3);
			// The boss version always aims at the tile below; others use a random direction.
			mSummonPoint = getFront(1, mIsBossWormhole ? EDirec10.Bottom : GameUtil.GetRandomDirec(false));
			mUI.setPanel(mSummonPoint, false);
		}
		
		checkNearFriend();
		
		// Returns true on every call, whatever mode it is in.
		return true;
	}
	
	protected override void moveCasting()
	{
		// Redraws the target panel on each casting update and keeps converting adjacent friends.
		mUI.clearPanel();
		mUI.setPanel(mSummonPoint, false);
		checkNearFriend();		
	}
	
	void checkNearFriend()
	{
		int num = getCharaManager().getFriendNum();
		if (num > 0) {
			for (int i = 0; i < num; i++) {
				Enemy friend = getCharaManager().getFriend(i);
				// Each friend within skew distance 1 is hidden and its MP zeroed. An enemy of the
				// same ID is then created on its tile, with black smoke and a sound.
				if (GameUtil.GetDistanceSkew(friend.getPosition(), getPosition()) <= 1) {
					friend.hideCharaPlane();
					friend.getStatus().MP = 0;
					getCharaManager().createEnemy(friend.getEnemyID(), friend.getPosition());
					getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, friend.getPositionDirect());
					getAudio().playSE(ESeID.Smoke);
				}
			}
		}
	}
	
	protected override Magic castEnemyAttack()
	{
		if (mAttackMode == 0) {
			summon(getSide(1, false));
			summon(getSide(1, true));
			mAttackMode = 1;
		}
		if (mAttackMode == 2) {
			summon();
			getAudio().playSE(ESeID.Smoke);
			mAttackMode = 1;
			mUI.clearPanel();
		}
		return null;
	}
	
	protected override void die_impl()
	{
		// Does not call the base death; it only clears the panel.
		mUI.clearPanel();
	}
	
	public override void setParam(int param0, int param1 = 0, int param2 = 0)
	{
		mIsBossWormhole = true;
	}
}
