/*
 * Golem, GolemFury and SatanGolem share this class. A step into a wall on one axis drops that axis
 * from the move. Attacks lunge with an eased offset. GolemFury counts as blitzing during its own
 * attack, and SatanGolem's attack adds the Multi special.
 */
using UnityEngine;

public class EnemyGolem : Enemy
{
	public EnemyGolem ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Golem) {
			cAnimWalk = 94;
		} else if (mEnemyID == EEnemyID.GolemFury) {
			cAnimWalk = 102;
		} else if (mEnemyID == EEnemyID.SatanGolem) {
			cAnimWalk = 114;
		}
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;

		cMPBarYOffset = 140;
	}

	protected override Point2D calcMoveTarget (out CharaBase target)
	{
		Point2D direction = base.calcMoveTarget (out target);
		//障害物がある方には移動を禁止する
		if (getWorld().isWall (getPosition ().offset (direction.x, 0))) {
			direction.x = 0;
		} else if (getWorld().isWall (getPosition ().offset (0, direction.y))) {
			direction.y = 0;
		}
		return direction;
	}

	protected override void updateAttackMove ()
	{
		// This uses a quadratic ease from 0 to 15 dots along the facing direction, driven by
		// TurnBack01 of the state frame.
		float now = Ease.InQuad (0f, 15f, Util.TurnBack01 (getStateFrame (), cAttackFrame));
		Point2D delta = GameUtil.GetHVFromEDirec (mDirec);
		mOuterOffset = new Vector3 (delta.x * now * cDotSize, 0, delta.y * now * cDotSize);
	}

	public override bool inBlitz ()
	{
		if (mEnemyID == EEnemyID.GolemFury && getState () == ECharaState.Attack) {
			return true;
		}
		return isBuffed (EBuff.Blitz);
	}

	protected override Magic castEnemyAttack ()
	{
		if (mEnemyID == EEnemyID.SatanGolem) {
			Magic attack = new Magic ();
			attack.setup ("GolemPunch", getStatus ().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
			attack.addSpecial (ESpecial.Multi);
			return attack;
		}
		return base.castEnemyAttack ();
	}
}
