/*
 * Holds one score or save snapshot: progress, time and turns, dungeon position, character stats,
 * counters, identified-item flags, and item and magic lists. Copying the struct copies the
 * scalars, but copies of its arrays and lists still point to the same objects.
 */
using UnityEngine;
using System.Collections.Generic;

public struct ScoreData {
	public int							mVersion;
	public ulong						mProgress;
	public ulong						mProgress2;
	public float						mTotalTime;
	public int							mTotalTurn;
	public int							mDungeonID;
	public int							mFloor;
	public int							mMaxFloor;
	public int							mDungeonTurn;
	public int							mMoney;
	public int							mAkariLevel;
	public int							mAkariEXP;
	public float						mAkariHP;
	public int							mAkariMP;
	public int							mAkariEquipItem;
	/// <summary>
	/// In a default ScoreData, every array and list field is null until assigned.
	/// </summary>
	public bool[]						mItemIdentified;
	public int							mHash;
	public int[]						mReputation;
	public int							mReservedGoods;
	public int							mThrowMagics;
	public int							mDepositItem;
	public int							mGreedSeed;
	public int							mGreedBought;
	public int							mDefeatedEnemy;
	public int							mUsedMagics;
	public int							mUsedItems;
	public int[]						mUnknownReserved;
	public List<ItemScore>				mItems;
	public List<Magic>					mMagics;

	/// <summary>
	/// These are compile-time constants, so their values are copied into the code that uses them.
	/// </summary>
	public const int cProgressMax	= 8;
	public const int cCharacterMax	= 10;
	public const int cReserveMax	= 123;
};
