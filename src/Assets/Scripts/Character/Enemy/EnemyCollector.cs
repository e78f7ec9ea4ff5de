/*
 * Runs three support enemies, Collector, Joker and DevilSummoner, told apart by mEnemyID. Each
 * turn moveUnique may start an action for that type. Collector buffs a random nearby enemy, Joker
 * charges a warp of a nearby ally to the tile in front of Akari, and DevilSummoner charges a
 * summon with a cooldown. When no action starts and Akari is closer than 6, it steps away. A
 * charged action is stored in mAttackMode; moveCasting marks the landing tile from it, and
 * castEnemyAttack carries out the action and resets the mode to 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class EnemyCollector : Enemy
{
	private const int cAttackAnimOffset = 5;
	private const int cAttackChargeFrame = 13;
	private int mCoolTime;
	/// <summary>
	/// Set by any setParam call; it raises Collector's Cure from 20 to 80.
	/// </summary>
	private bool mSuperHealer;

	public EnemyCollector ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Collector) {
			cAnimWalk = 224;	
		} else if (mEnemyID == EEnemyID.Joker) {
			cAnimWalk = 240;	
		} else if (mEnemyID == EEnemyID.DevilSummoner) {
			cAnimWalk = 32;	
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 6;
		cAttackFrame = 26;
		cAttackPingFrame = 20;

		cMPBarYOffset = 85;
	}

	protected override void updateAttackMove ()
	{
		// The lunge distance eases in cubically from 0 to 15 dots, driven by TurnBack01 of the
		// state frame over cAttackFrame, and is applied along the facing direction.
		float now = Ease.InCube (0f, 15f, Util.TurnBack01 (getStateFrame (), cAttackFrame));
		Point2D delta = GameUtil.GetHVFromEDirec (mDirec);
		mOuterOffset = new Vector3 (delta.x * now * cDotSize, 0, delta.y * now * cDotSize);
	}

	protected override void setDirecAnim (int base_frame, int loop_frame)
	{
		mImageID = base_frame;
		setFlip (GameUtil.isLeft (mDirec));
		setCurrentAnimFrameData ();
	}

	protected override void startAttack ()
	{
		// The attack pose is a fixed offset past each type's walk frames, so one constant serves
		// all three types.
		mImageID = cAnimWalk + cAttackAnimOffset;
		setCurrentAnimFrameData ();
	}

	protected override bool moveUnique ()
	{
		// Enemies within distance 2 are the candidates for Collector's buffs and the trigger for
		// Joker's warp.
		List<Enemy> friend = getCharaManager().findNearEnemyList (getPosition (), 2, getID ());
		if (mEnemyID == EEnemyID.Collector) {
			// Casting needs a nearby enemy, isCastReady(6) and an 80% roll. Within a cast, 80% are
			// Cure and 20% are Strength.
			if (friend.Count > 0 && isCastReady (6) && Util.ODDS100 (80)) {
				Enemy target = friend [UnityEngine.Random.Range (0, friend.Count)];
				Point2D direction = GameUtil.GetHVtoTarget (getPosition (), target.getPosition ());
				changeDirec (direction.x, direction.y);

				Magic attack = new Magic ();
				if (Util.ODDS100 (80)) {
					attack.setup ("Cure", mSuperHealer ? 80 : 20, 0, EArea.ROCKON, EGraphicType.Potion, EElemental.Light, 2);
					attack.addSpecial (ESpecial.Heal);
				} else {
					attack.setup ("Strength", 12, 0, EArea.ROCKON, EGraphicType.Potion, EElemental.Light, 2);
					attack.addSpecial (ESpecial.Strength);
				}
				attackSpell (attack, target);
				return true;
			}
		} else if (mEnemyID == EEnemyID.Joker) {
			if (friend.Count > 0 && isCastReady (6) && Util.ODDS100 (80)) {
				mAttackMode = 1;
				castCharge (null, 1);
				return true;
			}
		} else if (mEnemyID == EEnemyID.DevilSummoner) {
			// mCoolTime is set to 6 when a summon starts, so the next six calls only count it down
			// before another summon can be tried.
			if (mCoolTime > 0) {
				mCoolTime--;
			} else if (isCastReady (6) && Util.ODDS100 (80)) {
				mAttackMode = 2;
				castCharge (null, 2);
				mCoolTime = 6;
				return true;
			}
		}

		// This is the fallback when no special action started. Moving by the negated direction
		// toward Akari puts distance between them.
		if (getAkariDistance() < 6) {
			Point2D runaway = GameUtil.GetHVtoTarget(getPosition(), getWorld().getAkari().getPosition());
			tryMove(-runaway.x, -runaway.y, null, false);
			return true;
		}
		return false;
	}

	protected override void moveCasting ()
	{
		// Both the warp and the summon land on the tile in front of Akari, so that tile is marked
		// while charging.
		if (mAttackMode > 0) {
			mUI.clearPanel (true);
			mUI.setPanel (mpAkari.getFront (1), false, true);		
		}
	}

	protected override Magic castEnemyAttack ()
	{
		// Mode 0 is the ordinary attack. Modes 1 and 2 act directly and return null.
		if (mAttackMode == 0) {
			return base.castEnemyAttack ();
		} else if (mAttackMode == 1) {
			// The ally is looked up again when the charge resolves. If none is near, or
			// getEmptyAround reports no usable tile, the warp does nothing. pos is passed by ref
			// so the call can replace it.
			Enemy target = getCharaManager().findNearEnemy (getPosition (), 2, getID ());
			if (target != null) {
				Point2D pos = mpAkari.getFront (1);
				if (getCharaManager().getEmptyAround (ref pos)) {
					lookAkari ();				
					getMagicManager().emitAlterEffect (EAlterEffectID.SmokeWhite, target.getPositionDirect ());
					target.setPos (pos);
					getMagicManager().emitAlterEffect (EAlterEffectID.SmokeWhite, target.getPositionDirect ());
					getAudio ().playSE (ESeID.Smoke);
				}
			}
		} else if (mAttackMode == 2) {
			lookAkari ();
			EEnemyID[] slist = new EEnemyID[] {
				EEnemyID.Angora,
				EEnemyID.MajinTank,
				EEnemyID.PanzerFaust,
				EEnemyID.BigMaus,
				EEnemyID.Siberia,
				EEnemyID.Golem,
				EEnemyID.GolemFury,
				EEnemyID.Bugaboo,
				EEnemyID.HahadoragoraS,
				EEnemyID.TeenAge,
				EEnemyID.KaenTori
			};
			getCharaManager().tryCreateEnemy (slist [UnityEngine.Random.Range (0, slist.Length)], mpAkari.getFront (1));
			getAudio ().playSE (ESeID.Smoke);
			mUI.clearPanel (true);
		}
		// The mode is reset after every cast so the next charge starts from a plain attack.
		mAttackMode = 0;
		return null;
	}

	public override void setParam (int param0, int param1 = 0, int param2 = 0)
	{
		// Any call turns the flag on; the parameter values are ignored.
		mSuperHealer = true;
	}

	protected override void die_impl ()
	{
		base.die_impl ();
		mUI.clearPanel (true);
	}
}
