/*
 * Holds a combatant's battle stats: setup fills them from base values, copyFrom duplicates another
 * instance, and two bitmask tests read buff flags.
 */
using UnityEngine;

/// <summary>
/// Basic Data shared in whole battle.
/// </summary>
public class BasicStatus
{
	public string Name;

	public int Level;
	public int EXP;

	public int MP;
	public float HP;
	public int MaxMP;
	public int MaxHP;

	public int Attack;
	public int Defense;
	/// <summary>
	/// Resistance and Reversal are bitmasks: bit n is set when the EBuff with value n applies.
	/// </summary>
	public uint Resistance;
	public uint Reversal;	// == Buff number = [EBuff]

	public EElemental Element;
	public EElemental WeakElement;

	public ECharaObjID ObjID;

	public EEnemyID Evolusion;

	/// <summary>
	/// setup fills every slot with -1.
	/// </summary>
	public int[] DropItem = new int[3];
	public int[] BuffState = new int[(int)EBuff.MAX];
	public float[] ElementBonus = new float[(int)EElemental.NumOf];

	public BasicStatus()
	{ }

	/// <summary>
	/// Resets to level 1, EXP 0, MP and HP at their maxima, buffs at 0 and element bonuses at 1.0;
	/// Name is left unchanged.
	/// </summary>
	public void setup(int _mp, int _hp, int _attack, int _defense, uint _resistance, uint _reversal, EElemental _element, EElemental _weak_elem, ECharaObjID _objid = ECharaObjID.Invalid)
	{
		Level = 1;
		EXP = 0;
		MP = MaxMP = _mp;
		HP = MaxHP = _hp;
		Attack = _attack;
		Defense = _defense;
		Resistance = _resistance;
		Reversal = _reversal;
		Element = _element;
		WeakElement = _weak_elem;
		ObjID = _objid;
		for (int i = 0; i < 3; ++i)
			DropItem[i] = -1;
		Evolusion = EEnemyID.Invalid;
		for (int i = 0; i < (int)EBuff.MAX; ++i)
			BuffState[i] = 0;
		for (int i = 0; i < (int)EElemental.NumOf; ++i)
			ElementBonus[i] = 1.0f;
	}
	/// <summary>
	/// Copies array elements into this instance's own arrays, so both objects keep separate arrays.
	/// </summary>
	public void copyFrom(BasicStatus src)
	{
		Name = src.Name;
		Level = src.Level;
		EXP = src.EXP;
		MP = src.MP;
		HP = src.HP;
		MaxMP = src.MaxMP;
		MaxHP = src.MaxHP;
		Attack = src.Attack;
		Defense = src.Defense;
		Resistance = src.Resistance;
		Reversal = src.Reversal;
		Element = src.Element;
		WeakElement = src.WeakElement;
		ObjID = src.ObjID;
		for (int i = 0; i < 3; ++i)
			DropItem[i] = src.DropItem[i];
		Evolusion = src.Evolusion;
		for (int i = 0; i < (int)EBuff.MAX; ++i)
			BuffState[i] = src.BuffState[i];
		for (int i = 0; i < (int)EElemental.NumOf; ++i)
			ElementBonus[i] = src.ElementBonus[i];
	}

	public bool hasReversal(EBuff buff)
	{
		// Example: buff value 3 gives mask 8, so Reversal 10 (binary 1010) returns true.
		return (Reversal & (uint)(1 << (int)buff)) > 0;
	}
	public bool hasResistance(EBuff buff)
	{
		return (Resistance & (uint)(1 << (int)buff)) > 0;
	}
}
