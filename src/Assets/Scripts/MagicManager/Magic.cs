/*
 * Holds one spell's stats and up to cSpecialMax special types, with query helpers. setup fills
 * base values and sets level 1 of 10. addSpecial appends specials and mSpecialNum counts them;
 * adjustSpecial compacts the array so count-based queries see every non-None entry. mMagicFlag is
 * a bit set built from the cFlag constants.
 */
using UnityEngine;

public class Magic {

	public string mName = string.Empty;
	public int mLevel;
	public int mMaxLevel = -1;
	public EArea mArea = EArea.Invalid;
	public int mPower;
	public int mBasePower;
	public int mHPower;
	public EGraphicType mGraphic = EGraphicType.Invalid;
	public int mUseMP;
	public int mBaseUseMP;
	public EElemental mElemental;
	public EElemental mElemental2;
	public ESpecial[] mSpecial = new ESpecial[cSpecialMax];
	public int mSpecialNum;
	public int mCastTime;
	public int mEXP;
	public int mMagicFlag;
	public string mPrefixName = string.Empty;
	public float mRandBonus;

	public const int cSpecialMax = 5;
	public const int cRangeLINE = 6;
	public const int cRangeSkewLINE = 4;
	public const int cRangeFAN = 2;
	public const int cRangeLFAN = 3;

	public const int cFlagCospaBadge = (1 << 0);
	public const int cFlagKoikoiBadge = (1 << 1);

	public Magic setup(string name, int power, int mp, EArea area, EGraphicType graphic, EElemental element = EElemental.None, int casttime = 0)
	{
		mName = name;
		mLevel = 1;
		mMaxLevel = 10;
		// Current, base and mHPower all start from the same power, and MP is set the same way.
		mPower = mBasePower = mHPower = power;
		mUseMP = mBaseUseMP = mp;
		mArea = area;
		mGraphic = graphic;
		mElemental = element;
		mCastTime = casttime;
		return this;
	}

	public bool hasSpecial(ESpecial sp)
	{
		// Checks only the first mSpecialNum slots, so specials written straight into mSpecial are
		// missed until adjustSpecial runs.
		for (int i = 0; i < mSpecialNum; ++i)
		{
			if (mSpecial[i] == sp)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool hasSpecial(ESpecial sp_min, ESpecial sp_max)
	{
		for (int i = 0; i < mSpecialNum; ++i)
		{
			// Both bounds are inclusive and depend on the ESpecial declaration order.
			if (mSpecial[i] >= sp_min && mSpecial[i] <= sp_max)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsStatic(string name)
	{
		return name.Contains("★") || name.Contains("#");
	}

	public void adjustSpecial()
	{
		int c = 0;
		// Keeps order, e.g. [A, None, B, None, None] starts with A, B and gives mSpecialNum 2.
		ESpecial[] copy = new ESpecial[cSpecialMax];
		for (int i = 0; i < cSpecialMax; ++i)
		{
			if (mSpecial[i] != ESpecial.None)
			{
				copy[c++] = mSpecial[i];
			}
		}
		mSpecial = copy;
		mSpecialNum = c;
	}

	public bool isPowerless()
	{
		// Scans all cSpecialMax slots rather than mSpecialNum, and relies on ESpecial enum ranges,
		// as isSummon does.
		for (int i = 0; i < cSpecialMax; ++i)
		{
			if ((mSpecial[i] >= ESpecial.PoisonLine && mSpecial[i] <= ESpecial.Acolen) ||
				mSpecial[i] == ESpecial.Boost)
			{
				return true;
			}
		}
		return false;
	}

	public bool isSummon()
	{
		for (int i = 0; i < cSpecialMax; ++i)
		{
			if ((mSpecial[i] >= ESpecial.S_airi && mSpecial[i] <= ESpecial.S_nemu) ||
					mSpecial[i] == ESpecial.S_kotarou)
			{
				return true;
			}
		}
		return false;
	}

	public void setElement(EElemental element, EElemental element2 = EElemental.None)
	{
		mElemental = element;
		mElemental2 = element2;
	}

	public bool hasElement(EElemental element)
	{
		return (mElemental == element || mElemental2 == element);
	}

	public bool hasBasicElement(EBasicElemental e)
	{
		return (MagicGenerator.GetBasicElemental(mElemental) == e || MagicGenerator.GetBasicElemental(mElemental2) == e);
	}

	public void addSpecial(ESpecial special)
	{
		// Specials past cSpecialMax are dropped without notice.
		if (mSpecialNum < cSpecialMax)
		{
			mSpecial[mSpecialNum] = special;
			mSpecialNum +=1;
		}
	}

	public void setFlag(int flag)
	{
		mMagicFlag |= flag;
	}

	public bool hasFlag(int flag)
	{
		// True if any bit of flag is set, so a combined mask matches either badge.
		return (mMagicFlag & flag) != 0x00;
	}
}
