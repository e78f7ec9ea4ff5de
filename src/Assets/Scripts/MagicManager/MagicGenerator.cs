/*
 * Builds spell objects (Magic) from two CSV tables of name parts: prefixes carry an element and
 * one special, and suffixes carry an element, a graphic, an area and two specials. init must run
 * first, because the CSV readers look up each column through string-to-enum tables that
 * createEnumTable fills. generateFromName matches a typed name against suffixes and then prefixes,
 * settles element conflicts and hands the pieces to generateMagic, while generateRandom draws
 * auto-flagged pieces instead. generateMagic and combineMagic reseed UnityEngine.Random's global
 * state from a hash of the spell name, so the same name rolls the same stats. They share
 * specialOverload, calcMagicSpecial, calcUseMP and adjustHPower to settle specials, power and MP
 * cost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class MagicGenerator
{

	/// <summary>
	/// Every prefix row in file order. The super and auto lists below hold the same instances as
	/// these full lists, not copies.
	/// </summary>
	public List<prefixInfo> mPrefixInfos = new List<prefixInfo>();
	/// <summary>
	/// Prefixes whose element is None. generateRandom draws its extra leading words only from this
	/// list.
	/// </summary>
	public List<prefixInfo> mSuperPrefixInfos = new List<prefixInfo>();
	public List<suffixInfo> mSuffixInfos = new List<suffixInfo>();
	/// <summary>
	/// Suffixes flagged auto. The retry loops in generateFromName and generateRandom draw only from
	/// here, so they end only if a matching entry exists.
	/// </summary>
	public List<suffixInfo> mAutoSuffixInfos = new List<suffixInfo>();
	/// <summary>
	/// Chooses, in generateRandom, between joining name parts directly and title-casing them with
	/// spaces.
	/// </summary>
	private ELanguage mLang = ELanguage.EN;
	/// <summary>
	/// Maps each enum member's ToString text to its value, so CSV cells must spell the member names
	/// exactly. An unknown cell makes the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, EElemental> mElementalTable = new Dictionary<string, EElemental>();
	private Dictionary<string, ESpecial> mSpecialTable = new Dictionary<string, ESpecial>();
	private Dictionary<string, EGraphicType> mGraphicTypeTable = new Dictionary<string, EGraphicType>();
	private Dictionary<string, EArea> mAreaTable = new Dictionary<string, EArea>();

	public MagicGenerator()
	{
	}

	/// <summary>
	/// The table build must come before both readers. A second call on the same instance throws
	/// ArgumentException from Dictionary.Add, because the tables already hold every name.
	/// </summary>
	public void init(ELanguage lang)
	{
		mLang = lang;

		TickTime TimeTest = new TickTime();
		createEnumTable();
		TimeTest.printNow("createEnumTable");

		TimeTest.update();
		readPrefix(lang);
		TimeTest.printNow("prefix");

		TimeTest.update();
		readSuffix(lang);
		TimeTest.printNow("suffix");
	}
	private void createEnumTable()
	{
		// Each integer from the first member up to Max, exclusive, is cast and keyed by its
		// ToString text. A value in that range with no named member would be keyed by its digits.
		for (int i = (int)EElemental.None; i < (int)EElemental.Max; ++i)
		{
			mElementalTable.Add(((EElemental)i).ToString(), (EElemental)i);
		}
		for (int i = (int)ESpecial.None; i < (int)ESpecial.Max; ++i)
		{
			mSpecialTable.Add(((ESpecial)i).ToString(), (ESpecial)i);
		}
		for (int i = (int)EGraphicType.Invalid; i < (int)EGraphicType.Max; ++i)
		{
			mGraphicTypeTable.Add(((EGraphicType)i).ToString(), (EGraphicType)i);
		}
		for (int i = (int)EArea.Invalid; i < (int)EArea.Max; ++i)
		{
			mAreaTable.Add(((EArea)i).ToString(), (EArea)i);
		}
	}

	/// <summary>
	/// Splits a typed name into one suffix at its end and any prefixes before it, then resolves
	/// which element and pieces win. The random picks are seeded from the name, so the same text
	/// always yields the same spell.
	/// </summary>
	public Magic generateFromName(string input)
	{

		// The original casing is kept for the spell's name, because input is lowercased and
		// trimmed below.
		string backup_input = input;
		int max_length = input.Length;
		List<prefixInfo> findPrefixInfo = new List<prefixInfo>();
		List<suffixInfo> findSuffixInfo = new List<suffixInfo>();
		List<prefixInfo> findRemainPrefixInfo = new List<prefixInfo>();
		suffixInfo finalSuffix = null;
		EElemental finalElemental = EElemental.None;

		TickTime TimeTest = new TickTime();
		input = input.ToLower();

		// findLength is the longest suffix matched so far. Shorter suffixes are skipped, and
		// equal-length matches pile up as ties.
		int findLength = 0;
		for (int i = 0; i < mSuffixInfos.Count; ++i)
		{
			int cmp_len = mSuffixInfos[i].name.Length;
			// Starting the search at pos leaves exactly cmp_len characters, so a hit means the
			// name ends with that suffix. Example: "fireball" (8) and "ball" (4) give pos 4, found
			// at 4.
			int pos = max_length - cmp_len;
			if (pos < 0 || findLength > cmp_len)
			{
				continue;
			}

			int found = input.IndexOf(mSuffixInfos[i].name, pos, StringComparison.CurrentCultureIgnoreCase);
			if (found >= 0)
			{
				// A strictly longer match discards the shorter ties collected before it.
				if (cmp_len > findLength)
				{
					findSuffixInfo.Clear();
				}
				findSuffixInfo.Add(mSuffixInfos[i]);
				findLength = cmp_len;
			}
		}
		TimeTest.printNow("findSuffix");
		if (findSuffixInfo.Count >= 0)
		{
			// The matched suffix is cut off so prefixes are searched only in what precedes it.
			// Example: "fireball" becomes "fire". If the whole name is the suffix, nothing is cut.
			// With no match findLength is 0, so the string is unchanged.
			if (input.Length > findLength)
			{
				input = input.Substring(0, input.Length - findLength);
				max_length = input.Length;
			}
		}

		TimeTest.update();
		// A prefix may sit anywhere in the remainder. The pos test only drops prefixes longer than
		// the remainder. Every hit is kept, in table order.
		for (int i = 0; i < mPrefixInfos.Count; ++i)
		{
			int cmp_len = mPrefixInfos[i].name.Length;
			int pos = max_length - cmp_len;
			if (pos < 0)
			{
				continue;
			}

			int found = input.IndexOf(mPrefixInfos[i].name, StringComparison.CurrentCultureIgnoreCase);
			if (found >= 0)
			{
				findPrefixInfo.Add(mPrefixInfos[i]);
			}
		}

		TimeTest.printNow("findPrefix");

		// Seeding from the stripped lowercase text makes all the picks below repeatable for that
		// name, whatever its casing.
		UnityEngine.Random.InitState(GetNameSeed(input));
		if (findSuffixInfo.Count == 0)
		{
			// With nothing matched, any auto suffix with a non-None specialA is taken. The loop
			// ends only if at least one such suffix exists.
			if (findPrefixInfo.Count == 0)
			{
				suffixInfo tmp;
				while (true)
				{
					tmp = mAutoSuffixInfos[UnityEngine.Random.Range(0, mAutoSuffixInfos.Count)];

					if (tmp.specialA != ESpecial.None)
					{
						findSuffixInfo.Add(tmp);
						break;
					}
				}
			}
			else
			{
				List<prefixInfo> tmpPInfo = new List<prefixInfo>();
				foreach (prefixInfo tmppre in findPrefixInfo)
				{
					// The element comes from a matched prefix that has an element outside Holy,
					// Light, Dark and Evil. Failing that, an int Range of 1 to 9 gives a value
					// from 1 to 8.
					if (tmppre.elemental != EElemental.None && !isGodElemental(tmppre.elemental))
						tmpPInfo.Add(tmppre);
				}
				if (tmpPInfo.Count > 0)
				{
					finalElemental = tmpPInfo[UnityEngine.Random.Range(0, tmpPInfo.Count)].elemental;
				}
				else
				{
					finalElemental = (EElemental)UnityEngine.Random.Range(1, 9);
				}

				suffixInfo tmp;
				// The retry loop needs an auto suffix with exactly this element to exist.
				while (true)
				{
					tmp = mAutoSuffixInfos[UnityEngine.Random.Range(0, mAutoSuffixInfos.Count)];
					if (tmp.elemental == finalElemental)
					{
						findSuffixInfo.Add(tmp);
						break;
					}
				}
			}
		}

		// Both masks OR together EBasicElemental values as bit flags. prefix_special keeps the
		// last Holy, Light, Dark or Evil element seen, and suffixes are scanned after prefixes, so
		// a suffix's overrides a prefix's.
		int prefix_element = 0;
		int suffix_element = 0;
		EElemental prefix_special = EElemental.None;
		for (int i = 0; i < findPrefixInfo.Count; ++i)
		{
			if (findPrefixInfo[i].elemental != EElemental.None)
			{
				prefix_element |= (int)GetBasicElemental(findPrefixInfo[i].elemental);
				if (isGodElemental(findPrefixInfo[i].elemental))
				{
					prefix_special = findPrefixInfo[i].elemental;
				}
			}
		}
		for (int i = 0; i < findSuffixInfo.Count; ++i)
		{
			suffix_element |= (int)GetBasicElemental(findSuffixInfo[i].elemental);
			if (isGodElemental(findSuffixInfo[i].elemental))
			{
				prefix_special = findSuffixInfo[i].elemental;
			}
		}

		// With no elemental prefix, or both masks equal, a tied suffix is picked at random. Only
		// prefixes with its exact element or no element stay.
		if (prefix_element == 0 || prefix_element == suffix_element)
		{
			finalSuffix = findSuffixInfo[UnityEngine.Random.Range(0, findSuffixInfo.Count)];
			for (int i = 0; i < findPrefixInfo.Count; ++i)
			{
				if (findPrefixInfo[i].elemental == finalSuffix.elemental || findPrefixInfo[i].elemental == EElemental.None)
				{
					findRemainPrefixInfo.Add(findPrefixInfo[i]);
				}
			}
			finalElemental = finalSuffix.elemental;
		}
		else if (prefix_special != EElemental.None)
		{
			// A Holy, Light, Dark or Evil element wins outright. The first suffix with that exact
			// element is preferred, otherwise a random tie.
			finalElemental = prefix_special;
			for (int i = 0; i < findSuffixInfo.Count; ++i)
			{
				if (findSuffixInfo[i].elemental == prefix_special)
				{
					finalSuffix = findSuffixInfo[i];
					break;
				}
			}
			if (finalSuffix == null)
			{
				finalSuffix = findSuffixInfo[UnityEngine.Random.Range(0, findSuffixInfo.Count)];
			}
		}
		else if ((prefix_element & suffix_element) > 0)
		{
			// Prefixes and suffixes share some basic element. comb_elem holds the shared bits.
			EBasicElemental basic_elem = EBasicElemental.None;
			int comb_elem = prefix_element & suffix_element;
			// basic_elem takes comb_elem's value only when that value lies between 0 and 63.
			// Example: masks 3 and 1 give comb 1, so basic_elem becomes value 1.
			for (int i = 0; i < 64; ++i)
			{
				if ((EBasicElemental)comb_elem == (EBasicElemental)i)
				{
					basic_elem = (EBasicElemental)i;
				}
			}
			if (basic_elem == EBasicElemental.None)
			{
				finalSuffix = findSuffixInfo[UnityEngine.Random.Range(0, findSuffixInfo.Count)];
			}
			else
			{
				// Takes the first suffix whose basic element equals the combined value exactly; if
				// none does, a random tie is used.
				for (int i = 0; i < findSuffixInfo.Count; ++i)
				{
					if (GetBasicElemental(findSuffixInfo[i].elemental) == basic_elem)
					{
						finalSuffix = findSuffixInfo[i];
						break;
					}
				}
				if (finalSuffix == null)
				{
					finalSuffix = findSuffixInfo[UnityEngine.Random.Range(0, findSuffixInfo.Count)];
				}
			}

			finalElemental = finalSuffix.elemental;
		}
		else
		{
			// Masks share no bits. prefix_element is non-zero here, so at least one prefix has an
			// element and the list is never empty.
			List<prefixInfo> tmpPInfo = new List<prefixInfo>();
			foreach (prefixInfo tmppre in findPrefixInfo)
			{
				if (tmppre.elemental != EElemental.None)
				{
					tmpPInfo.Add(tmppre);
				}
			}
			finalElemental = tmpPInfo[UnityEngine.Random.Range(0, tmpPInfo.Count)].elemental;
			finalSuffix = findSuffixInfo[UnityEngine.Random.Range(0, findSuffixInfo.Count)];
		}
		// When no branch above kept prefixes, keep those sharing finalElemental's basic element
		// plus element-less ones.
		if (findRemainPrefixInfo.Count == 0)
		{
			for (int i = 0; i < findPrefixInfo.Count; ++i)
			{
				if (GetBasicElemental(findPrefixInfo[i].elemental) == GetBasicElemental(finalElemental) || findPrefixInfo[i].elemental == EElemental.None)
				{
					findRemainPrefixInfo.Add(findPrefixInfo[i]);
				}
			}
		}

		if (finalSuffix == null)
		{
			for (int i = 0; i < findSuffixInfo.Count; ++i)
			{
				if (GetBasicElemental(findSuffixInfo[i].elemental) == GetBasicElemental(finalElemental))
				{
					finalSuffix = findSuffixInfo[i];
					break;
				}
			}
		}

		// The first kept prefix becomes the main prefix only if its element value is above zero.
		// Otherwise it and up to two more become super prefixes in list order, and any further
		// prefixes are dropped.
		int remain_pos = 0;
		prefixInfo final_prefix = (findRemainPrefixInfo.Count > 0 && (int)findRemainPrefixInfo[remain_pos].elemental > 0 ? findRemainPrefixInfo[remain_pos++] : null);
		suffixInfo final_suffix = finalSuffix;
		prefixInfo final_super_prefix1 = (findRemainPrefixInfo.Count > remain_pos ? findRemainPrefixInfo[remain_pos++] : null);
		prefixInfo final_super_prefix2 = (findRemainPrefixInfo.Count > remain_pos ? findRemainPrefixInfo[remain_pos++] : null);
		prefixInfo final_super_prefix3 = (findRemainPrefixInfo.Count > remain_pos ? findRemainPrefixInfo[remain_pos++] : null);

		return generateMagic(backup_input, final_prefix, final_suffix, final_super_prefix1, final_super_prefix2, final_super_prefix3);
	}

	/// <summary>
	/// A negative seed reseeds from the time since startup, scaled by 70 and truncated, so results
	/// vary. A given seed reproduces the same picks.
	/// </summary>
	public Magic generateRandom(bool is_super = false, EBasicElemental element = EBasicElemental.None, int seed = -1)
	{
		if (seed < 0)
		{
			UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 70.0f));
		}
		else
		{
			UnityEngine.Random.InitState(seed);
		}
		suffixInfo finalSuffix = null;
		// Only values 1 to 15 filter the suffix. The loop retries until an auto suffix with that
		// basic element turns up.
		if ((int)element > 0 && (int)element < 16)
		{
			while (true)
			{
				finalSuffix = mAutoSuffixInfos[UnityEngine.Random.Range(0, mAutoSuffixInfos.Count)];
				if (GetBasicElemental(finalSuffix.elemental) == element)
				{
					break;
				}
			}
		}
		else
		{
			finalSuffix = mAutoSuffixInfos[UnityEngine.Random.Range(0, mAutoSuffixInfos.Count)];
		}
		prefixInfo final_prefix = null;
		// A NoPrefix suffix suppresses both the main prefix and the super prefixes.
		if (!finalSuffix.isSpecial(ESpecial.NoPrefix))
		{
			while (true)
			{
				final_prefix = mPrefixInfos[UnityEngine.Random.Range(0, mPrefixInfos.Count)];
				// Accepts an auto prefix with the suffix's exact element. Range(0, 20) == 0 also
				// lets any auto prefix through one time in 20.
				if (final_prefix.is_auto == true && (final_prefix.elemental == finalSuffix.elemental || UnityEngine.Random.Range(0, 20) == 0))
				{
					break;
				}
			}
		}
		prefixInfo final_super_prefix1 = null;
		prefixInfo final_super_prefix2 = null;
		if (!finalSuffix.isSpecial(ESpecial.NoPrefix))
		{
			// One auto super prefix is drawn. One time in 4 a second one with a different id is
			// added.
			if (is_super == true)
			{
				while (true)
				{
					final_super_prefix1 = mSuperPrefixInfos[UnityEngine.Random.Range(0, mSuperPrefixInfos.Count)];
					if (final_super_prefix1.is_auto == true)
					{
						if (UnityEngine.Random.Range(0, 4) == 0)
						{
							while (true)
							{
								final_super_prefix2 = mSuperPrefixInfos[UnityEngine.Random.Range(0, mSuperPrefixInfos.Count)];
								if (final_super_prefix2.is_auto == true && final_super_prefix1.id != final_super_prefix2.id)
								{
									break;
								}
							}
						}
						break;
					}
				}
			}
		}

		string final_name;
		// Two-byte languages join parts with no spaces. Others title-case each part with en-US
		// rules and join them with spaces. The order is super2, super1, prefix, suffix, e.g.
		// "fire" + "ball" gives "Fire Ball".
		if (Enums.Is2byte(mLang))
		{
			final_name = (final_super_prefix2 != null) ? final_super_prefix2.name : string.Empty;
			final_name += (final_super_prefix1 != null) ? final_super_prefix1.name : string.Empty;
			final_name += (final_prefix != null) ? final_prefix.name : string.Empty;
			final_name += finalSuffix.name;
		}
		else
		{
			System.Globalization.TextInfo ti = new System.Globalization.CultureInfo("en-US", false).TextInfo;
			final_name = (final_super_prefix2 != null) ? ti.ToTitleCase(final_super_prefix2.name) + " " : string.Empty;
			final_name += (final_super_prefix1 != null) ? ti.ToTitleCase(final_super_prefix1.name) + " " : string.Empty;
			final_name += (final_prefix != null) ? ti.ToTitleCase(final_prefix.name) + " " : string.Empty;
			final_name += ti.ToTitleCase(finalSuffix.name);
		}
		DebugEngine.SYS_REPORT("[Generator] Done Random. create... ");
		// A random spell never gets a third super prefix.
		return generateMagic(final_name, final_prefix, finalSuffix, final_super_prefix1, final_super_prefix2, null);
	}

	/// <summary>
	/// Turns chosen name parts into a level-1 Magic. Reseeding from the name ties max level, power,
	/// the MP bonus and the cast-time rolls to the name, replacing any seeding the caller did.
	/// </summary>
	public Magic generateMagic(string name, prefixInfo prefix, suffixInfo suffix, prefixInfo super_prefix = null, prefixInfo super_prefix2 = null, prefixInfo super_prefix3 = null)
	{
		Magic magic = new Magic();
		magic.mName = name;
		int name_seed = GetNameSeed(magic.mName);

		UnityEngine.Random.InitState(name_seed);
		// The int Range excludes its upper bound, so max level is 5 to 29.
		magic.mMaxLevel = UnityEngine.Random.Range(5, 30);
		if (magic.mMaxLevel == 100) magic.mMaxLevel--;
		magic.mGraphic = suffix.graphic_type;

		// With no prefix, or a Primary suffix, the suffix element wins. A Holy, Light, Dark or
		// Evil prefix replaces it. Otherwise the prefix element becomes mElemental2, but only when
		// its basic element differs from the suffix's.
		if (prefix == null || suffix.isSpecial(ESpecial.Primary))
		{
			magic.mElemental = suffix.elemental;
		}
		else if (isGodElemental(prefix.elemental) == true)
		{
			magic.mElemental = prefix.elemental;
		}
		else
		{
			magic.mElemental = suffix.elemental;
			magic.mElemental2 = (GetBasicElemental(prefix.elemental) != GetBasicElemental(suffix.elemental) ? prefix.elemental : EElemental.None);
		}
		magic.mArea = suffix.area;

		// Each super prefix is prepended unless its text is already inside, so the result reads
		// super3 super2 super1 prefix. Example: "great" before "fire" gives "greatfire".
		string final_prefixname = (prefix != null ? prefix.name : string.Empty);
		if (super_prefix != null && final_prefixname.Contains(super_prefix.name) == false) final_prefixname = final_prefixname.Insert(0, super_prefix.name);
		if (super_prefix2 != null && final_prefixname.Contains(super_prefix2.name) == false) final_prefixname = final_prefixname.Insert(0, super_prefix2.name);
		if (super_prefix3 != null && final_prefixname.Contains(super_prefix3.name) == false) final_prefixname = final_prefixname.Insert(0, super_prefix3.name);
		magic.mPrefixName = final_prefixname;

		// spno counts filled special slots, filled in the order prefix, suffix A, suffix B, then
		// super prefixes. addNewSpecial drops None, duplicates and anything past the cap.
		int spno = 0;
		if (prefix != null)
			addNewSpecial(magic, ref spno, prefix.special);
		addNewSpecial(magic, ref spno, suffix.specialA);
		addNewSpecial(magic, ref spno, suffix.specialB);
		if (super_prefix != null)
			addNewSpecial(magic, ref spno, super_prefix.special);
		if (super_prefix2 != null)
			addNewSpecial(magic, ref spno, super_prefix2.special);
		if (super_prefix3 != null)
			addNewSpecial(magic, ref spno, super_prefix3.special);
		magic.mSpecialNum = spno;
		specialOverload(magic);

		// -1 marks "no fixed cost". calcMagicSpecial may set a fixed cost, and calcUseMP derives
		// one from power only while this stays negative.
		magic.mUseMP = -1;

		int power_base = 0;
		float sp_bonus = 1.0f;
		calcMagicSpecial(magic, ref power_base, ref sp_bonus);
		// Power tier from calcMagicSpecial, with upper bounds exclusive. Example: tier 0 with a
		// name of 10 or more characters rolls 12 to 24, otherwise 9 to 18. Tier 4 means no power,
		// and it lifts sp_bonus to at least 1.
		switch (power_base)
		{
			case 0: magic.mPower = (magic.mName.Length >= 10 ? UnityEngine.Random.Range(12, 25) : UnityEngine.Random.Range(9, 19)); break;
			case -1: magic.mPower = UnityEngine.Random.Range(1, 11); break;
			case 1: magic.mPower = UnityEngine.Random.Range(22, 33); break;
			case 2: magic.mPower = UnityEngine.Random.Range(30, 46); break;
			case 3: magic.mPower = UnityEngine.Random.Range(1, 6); break;
			case 4: magic.mPower = 0; if (sp_bonus < 1.0f) sp_bonus = 1.0f; break;
		}
		if (magic.hasSpecial(ESpecial.Heal))
		{
			magic.mPower += 20;
		}
		// Bonus is a tenth of power, rounded, with a floor of 4. Example: 30 gives 3, raised to 4,
		// so 34; 60 gives 66.
		if (isGodElemental(magic.mElemental))
		{
			int bonus = Mathf.RoundToInt((float)magic.mPower / 10.0f);
			if (bonus < 4) bonus = 4;
			magic.mPower += bonus;
		}

		magic.mUseMP = calcUseMP(magic, power_base, sp_bonus);
		// Costly spells trade MP for cast time: always at 30 or more, or one time in 3 at 18 or
		// more. That is -5 MP and +1 cast time, then one time in 4 a further -8 and +1.
		// combineMagic later reapplies 5 or 13 from mCastTime.
		if (magic.mUseMP >= 30 || (magic.mUseMP >= 18 && UnityEngine.Random.Range(0, 3) == 0))
		{
			magic.mUseMP -= 5;
			magic.mCastTime += 1;
			if (UnityEngine.Random.Range(0, 4) == 0)
			{
				magic.mUseMP -= 8;
				magic.mCastTime += 1;
			}
		}
		else if (magic.hasSpecial(ESpecial.Heal) && magic.mPower >= 60)
		{
			magic.mCastTime += 1;
		}

		magic.mLevel = 1;
		// These base values are what growMagic scales from at every level.
		magic.mBasePower = magic.mPower;
		magic.mBaseUseMP = magic.mUseMP;

		adjustHPower(magic);
		return magic;
	}
	/// <summary>
	/// Holy, Light, Dark and Evil get extra power and override element mixing in the code above.
	/// </summary>
	private bool isGodElemental(EElemental elemental)
	{
		return (elemental == EElemental.Holy || elemental == EElemental.Light || elemental == EElemental.Dark || elemental == EElemental.Evil);
	}
	/// <summary>
	/// The duplicate scan stops at the first None slot, so specials must stay packed from index 0.
	/// </summary>
	private void addNewSpecial(Magic magic, ref int spno, ESpecial sp)
	{
		if (spno >= (int)EMagic.MagicSPMax)
		{
			return;
		}
		if (sp == ESpecial.None)
		{
			return;
		}
		for (int i = 0; i < (int)EMagic.MagicSPMax; ++i)
		{
			if (magic.mSpecial[i] == ESpecial.None)
			{
				break;
			}
			if (sp == magic.mSpecial[i])
			{
				return;
			}
		}
		magic.mSpecial[spno++] = sp;
	}

	/// <summary>
	/// Precedence runs in this order. The highest-valued special above ForceOne replaces all
	/// others. Otherwise Push clears every special valued at or below Expel. Otherwise Anti or Heal
	/// turns ailments into their cures and makes the spell target self.
	/// </summary>
	private void specialOverload(Magic magic)
	{
		ESpecial godSp = ESpecial.None;
		bool hasAnti = false, hasPush = false;

		for (int i = 0; i < magic.mSpecialNum; ++i)
		{
			if ((int)magic.mSpecial[i] > (int)ESpecial.ForceOne && (int)magic.mSpecial[i] > (int)godSp)
			{
				godSp = magic.mSpecial[i];
			}
			else if (magic.mSpecial[i] == ESpecial.Anti || magic.mSpecial[i] == ESpecial.Heal)
			{
				hasAnti = true;
			}
			else if (magic.mSpecial[i] == ESpecial.Push)
			{
				hasPush = true;
			}
		}

		if (godSp != ESpecial.None)
		{
			for (int i = 0; i < magic.mSpecialNum; ++i) magic.mSpecial[i] = ESpecial.None;
			magic.mSpecial[0] = godSp;
			magic.mSpecialNum = 1;
		}
		else if (hasPush == true)
		{
			// adjustSpecial is called after clearing, so the remaining specials can be rearranged
			// around the emptied slots.
			for (int i = 0; i < magic.mSpecialNum; ++i) if (magic.mSpecial[i] <= ESpecial.Expel) magic.mSpecial[i] = ESpecial.None;
			magic.adjustSpecial();
		}
		else if (hasAnti == true)
		{
			for (int i = 0; i < magic.mSpecialNum; ++i)
			{
				if (magic.mSpecial[i] <= ESpecial.Expel)
				{
					switch (magic.mSpecial[i])
					{
						case ESpecial.Poison: magic.mSpecial[i] = ESpecial.Antidote; break;
						case ESpecial.Blind: magic.mSpecial[i] = ESpecial.Antiblind; break;
						case ESpecial.Sleep: magic.mSpecial[i] = ESpecial.Antisleep; break;
						case ESpecial.Curse: magic.mSpecial[i] = ESpecial.Disenchant; break;
						case ESpecial.Freeze: magic.mSpecial[i] = ESpecial.Antifreeze; break;
						case ESpecial.Burn: magic.mSpecial[i] = ESpecial.Antiburn; break;
						case ESpecial.Bind: magic.mSpecial[i] = ESpecial.Antibind; break;
						case ESpecial.Smell: magic.mSpecial[i] = ESpecial.Deodorant; break;
						case ESpecial.Silent: magic.mSpecial[i] = ESpecial.AntiSilent; break;
					}
				}
			}
			magic.mArea = EArea.SELF;
		}
	}
	/// <summary>
	/// Walks specials in slot order, so later ones can override the power tier and cost set by
	/// earlier ones. Tiers: -1 weak, 0 normal, 1 and 2 stronger, 3 quick, 4 no power. Example:
	/// Super then Super gives 1 then 2; Small then Super gives -1 then 1.
	/// </summary>
	private void calcMagicSpecial(Magic magic, ref int power_base, ref float sp_bonus)
	{
		for (int i = 0; i < magic.mSpecialNum; ++i)
		{
			ESpecial sp = magic.mSpecial[i];
			if (sp == ESpecial.Super)
			{
				if (power_base == 1)
				{
					power_base = 2;
				}
				else if (power_base < 1)
				{
					power_base = 1;
				}
			}
			else if (sp == ESpecial.Hyper)
			{
				if (power_base < 2)
				{
					power_base = 2;
				}
			}
			else if (sp == ESpecial.Small)
			{
				if (power_base < 1)
				{
					power_base = -1;
				}
			}
			else if (sp == ESpecial.Wide)
			{
				// The shape specials only reshape the area from the shapes listed in each test.
				// Other areas are left as they were.
				if (magic.mArea == EArea.SELF)
				{
					magic.mArea = EArea.WLINE;
				}
			}
			else if (sp == ESpecial.Triple)
			{
				if (magic.mArea == EArea.SELF || magic.mArea == EArea.WLINE || magic.mArea == EArea.CROSS ||
					magic.mArea == EArea.FBLINE || magic.mArea == EArea.AREA2 || magic.mArea == EArea.ROCKON ||
					magic.mArea == EArea.FORWARD)
				{
					magic.mArea = EArea.WAY3;
				}
			}
			else if (sp == ESpecial.Cross)
			{
				if (magic.mArea == EArea.SELF || magic.mArea == EArea.WLINE || magic.mArea == EArea.WAY3 ||
					magic.mArea == EArea.FBLINE || magic.mArea == EArea.AREA2 || magic.mArea == EArea.ROCKON ||
					magic.mArea == EArea.FORWARD)
				{
					magic.mArea = EArea.CROSS;
				}
			}
			else if (sp == ESpecial.Area)
			{
				if (magic.mArea == EArea.SELF || magic.mArea == EArea.WLINE || magic.mArea == EArea.WAY3 ||
					magic.mArea == EArea.FBLINE || magic.mArea == EArea.CROSS || magic.mArea == EArea.ROCKON ||
					magic.mArea == EArea.FORWARD)
				{
					magic.mArea = EArea.AREA2;
				}
			}
			else if (sp == ESpecial.Self)
			{
				magic.mArea = EArea.SELF;
			}
			else if (sp == ESpecial.Long)
			{
				if (magic.mArea == EArea.FAN)
				{
					magic.mArea = EArea.LFAN;
				}
			}
			else if (sp == ESpecial.Homing)
			{
				if (magic.mArea == EArea.SELF || magic.mArea == EArea.WLINE || magic.mArea == EArea.WAY3 ||
				magic.mArea == EArea.FBLINE || magic.mArea == EArea.CROSS || magic.mArea == EArea.AREA2 ||
				magic.mArea == EArea.FORWARD)
				{
					magic.mArea = EArea.ROCKON;
				}
			}
			else if (sp == ESpecial.Quick)
			{
				// Quick fixes max level at 1 and zeroes sp_bonus. calcUseMP multiplies by sp_bonus
				// last, so the cost rounds to 0.
				if (power_base < 3)
				{
					power_base = 3;
					magic.mMaxLevel = 1;
					sp_bonus = 0.0f;
				}
			}
			else if (sp == ESpecial.Mine)
			{
				if (power_base < 3)
				{
					power_base = 2;
				}
				// Mine halves the final cost multiplier, and Shield below multiplies it by 6.
				sp_bonus = sp_bonus * 0.5f;
			}
			else if (sp == ESpecial.GuardH || sp == ESpecial.HolyField || sp == ESpecial.Revive)
			{
				// These add 20 to whatever mUseMP holds. Starting from the -1 marker that gives
				// 19.
				power_base = 4;
				magic.mUseMP += 20;
			}
			else if (sp == ESpecial.Shield)
			{
				if (power_base < 3)
				{
					power_base = -1;
				}
				sp_bonus = sp_bonus * 6.0f;
			}
			else if (sp == ESpecial.Heal)
			{
				if (power_base < 1)
				{
					power_base = 1;
				}
			}
			else if (sp == ESpecial.Anti || sp == ESpecial.Antidote)
			{
				// The fixed-cost utility specials switch to tier 4 only from tier 0 or above, so a
				// -1 from Small or Shield survives. Each one overwrites the cost set by any
				// earlier special.
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 5;
			}
			else if (sp == ESpecial.Cure)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 30;
			}
			else if (sp == ESpecial.Escape)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 12;
			}
			else if (sp == ESpecial.Mapping)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 50;
			}
			else if (sp == ESpecial.Identify)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 5;
			}
			else if (sp == ESpecial.Dash)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 5;
			}
			else if (sp == ESpecial.Boost)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 12;
			}
			else if (sp == ESpecial.AlwaysZero)
			{
				if (power_base >= 0) power_base = 4;
				magic.mUseMP = 1;
			}
			else if (sp == ESpecial.World)
			{
				// World and Heaven also widen the area to AREA3, after any earlier shape special.
				power_base = 4;
				magic.mUseMP = 20;
				magic.mArea = EArea.AREA3;
			}
			else if (sp == ESpecial.Heaven)
			{
				power_base = 4;
				magic.mUseMP = 20;
				magic.mArea = EArea.AREA3;
			}
			else if (sp == ESpecial.Gate)
			{
				if (power_base < 2) power_base = 2;
				magic.mUseMP = 20;
			}
			else if (sp == ESpecial.Sync)
			{
				power_base = 4;
				magic.mUseMP = 20;
			}
			else if (sp == ESpecial.S_angora)
			{
				power_base = 4;
				magic.mUseMP = 5;
			}
			else if (sp == ESpecial.S_skelton)
			{
				power_base = 4;
				magic.mUseMP = 20;
			}
			else if (sp == ESpecial.S_slime)
			{
				power_base = 4;
				magic.mUseMP = 10;
			}
			else if (sp == ESpecial.S_spirit)
			{
				power_base = 4;
				magic.mUseMP = 40;
			}
			else if (sp == ESpecial.S_paradin)
			{
				power_base = 4;
				magic.mUseMP = 55;
			}
			else if (sp == ESpecial.S_shikigami)
			{
				power_base = 4;
				magic.mUseMP = 8;
			}
			else if (sp == ESpecial.S_golem)
			{
				power_base = 4;
				magic.mUseMP = 75;
			}
			else if (sp == ESpecial.S_tank)
			{
				power_base = 4;
				magic.mUseMP = 100;
			}
			else if (sp == ESpecial.S_kotarou)
			{
				power_base = 4;
				magic.mUseMP = 5;
			}
		}
	}
	/// <summary>
	/// Heal skips the formula, returning 2 when hasSpecial(Antidote, Cure) holds and 1 otherwise.
	/// </summary>
	private int calcUseMP(Magic magic, int power_base, float sp_bonus)
	{
		float base_mp = 0.0f;
		float temp_mp = 0.0f;
		if (magic.hasSpecial(ESpecial.Heal))
		{
			return (magic.hasSpecial(ESpecial.Antidote, ESpecial.Cure) ? 2 : 1);
		}
		// With no fixed cost the base is power / 2.5, at least 1. Example: power 20 gives 8.
		if (magic.mUseMP < 0)
		{
			base_mp = (float)magic.mPower / 2.5f;
			if (base_mp < 1.0f) base_mp = 1.0f;
		}
		else
		{
			base_mp = magic.mUseMP;
		}
		temp_mp = temp_mp + base_mp;
		// Area multiplier. Example: 8 with CROSS gives 14.4. Areas not listed keep the base.
		switch (magic.mArea)
		{
			case EArea.SELF: case EArea.AREA1: break;
			case EArea.LINE: temp_mp = temp_mp * 1.1f; break;
			case EArea.WLINE: temp_mp = temp_mp * 2.0f; break;
			case EArea.FBLINE: temp_mp = temp_mp * 1.5f; break;
			case EArea.CROSS: temp_mp = temp_mp * 1.8f; break;
			case EArea.WAY3: temp_mp = temp_mp * 1.5f; break;
			case EArea.FAN: temp_mp = temp_mp * 1.5f; break;
			case EArea.LFAN: temp_mp = temp_mp * 1.8f; break;
			case EArea.FORWARD: temp_mp = temp_mp * 1.8f; break;
			case EArea.THROW: temp_mp = temp_mp * 1.8f; break;
			case EArea.AREA2: temp_mp = temp_mp * 2.0f; break;
			case EArea.AREA3: temp_mp = temp_mp * 3.0f; break;
			case EArea.ROCKON: temp_mp = temp_mp * 1.7f; break;
		}

		// Each special adds a quarter of the base, at least 1, except shape specials and Equip,
		// which cost nothing. Example: base 8 with three specials including Wide adds 2 × 2 = 4.
		float unit_mp = base_mp / 4.0f;
		var spcount = magic.mSpecialNum;
		if (unit_mp < 1.0f) unit_mp = 1.0f;
		for (int i = 0; i < magic.mSpecialNum; ++i)
		{
			ESpecial sp = magic.mSpecial[i];
			if (sp == ESpecial.Area || sp == ESpecial.Wide || sp == ESpecial.Triple || sp == ESpecial.Small || sp == ESpecial.Cross || sp == ESpecial.Self || sp == ESpecial.Long || sp == ESpecial.Homing || sp == ESpecial.Equip) spcount--;
		}
		temp_mp = temp_mp + ((float)spcount * unit_mp);
		// A secondary element adds 40% of the base. Example: base 8 adds 3.2.
		if (magic.mElemental2 != EElemental.None)
		{
			temp_mp = temp_mp + (base_mp * 0.4f);
		}
		// The bonus is rolled once and stored, and a stored value of exactly 0 counts as unrolled.
		// The float Range includes both ends, so it falls within ±clamp(cost / 7, 2, 4).
		if (magic.mRandBonus == 0.0f)
		{
			float max_bonus = Mathf.Clamp(temp_mp / 7.0f, 2, 4.0f);
			magic.mRandBonus = UnityEngine.Random.Range(-max_bonus, max_bonus);
		}
		temp_mp += magic.mRandBonus;
		// The floor of 1 applies before sp_bonus, so Quick's 0 still yields 0 and Shield yields at
		// least 6.
		if (temp_mp < 1.0f) temp_mp = 1.0f;
		temp_mp *= sp_bonus;
		return Mathf.RoundToInt(temp_mp);
	}
	/// <summary>
	/// The power used for H is halved, with integer division, once per Multi special. It never
	/// drops to 0 while power is positive. Example: power 1 with Multi gives 0, raised to 1.
	/// </summary>
	private void adjustHPower(Magic magic)
	{
		magic.mHPower = magic.mPower;
		for (int i = 0; i < magic.mSpecialNum; ++i)
		{
			ESpecial sp = magic.mSpecial[i];
			if (sp == ESpecial.Multi)
			{
				magic.mHPower /= 2;
			}
		}
		if (magic.mHPower <= 0 && magic.mPower > 0)
		{
			magic.mHPower = 1;
		}
	}

	public Magic growMagic(Magic magic, int level = -1)
	{
		if (magic == null) return null;
		// A positive level is set directly; otherwise the level goes up by one. Either way it is
		// capped at mMaxLevel.
		magic.mLevel = (level > 0 ? level : magic.mLevel + 1);
		if (magic.mLevel > magic.mMaxLevel) magic.mLevel = magic.mMaxLevel;

		// lv_ratio is 0 at level 1 and 1 at LEVEL_MAX.
		float lv_ratio = (float)(magic.mLevel - 1) / (MagicComposer.LEVEL_MAX - 1);

		if (magic.mPower > 0)
		{
			// Power moves from base toward max(50, 3 × base). MP divides power by an efficiency
			// that improves to 4/3 of the base. Example: base 20 power at 8 MP is 2.5 per MP. At
			// ratio 1 that gives power 60 and MP 60 / 3.33 = 18.
			float power_per_mp = (float)magic.mBasePower / (float)magic.mBaseUseMP;
			float max_power = Mathf.Max(50, magic.mBasePower * 3);
			float target_power = Mathf.Lerp((float)magic.mBasePower, max_power, lv_ratio);
			magic.mPower = Mathf.RoundToInt(target_power);

			float target_mp = (float)magic.mPower / Mathf.Lerp(power_per_mp, power_per_mp * (4.0f / 3.0f), lv_ratio);
			magic.mUseMP = Mathf.RoundToInt(target_mp);

			adjustHPower(magic);
		}
		else
		{
			// Spells with no power only get cheaper, down to half the base MP at the top level.
			magic.mUseMP = Mathf.RoundToInt(Mathf.Lerp((float)magic.mBaseUseMP, (float)magic.mBaseUseMP * 0.5f, lv_ratio));
		}
		return magic;
	}

	/// <summary>
	/// Merges two spells into a new one. Catalyst items change the name, level, power, element,
	/// area, special or MP rules at the marked steps.
	/// </summary>
	public Magic combineMagic(Magic magic_base, Magic magic_append, EItemID catalyst = EItemID.Invalid)
	{
		Magic magic = new Magic();
		bool is_max = (magic_base.mLevel == magic_base.mMaxLevel);

		if (catalyst == EItemID.MergeName)
		{
			magic.mName = magic_append.mName;
		}
		else if (magic_append.mPrefixName != string.Empty)
		{
			string name = magic_base.mName;
			if (magic_base.mPrefixName.Length > 0 && magic_base.mPrefixName != magic_base.mName)
			{
				// Cuts the base's prefix off its name so the appended spell's prefix replaces it.
				// The pos test requires the prefix to be found with text left after it. Example:
				// "firebolt" with prefix "fire" and appended prefix "ice" gives "icebolt".
				int pos = name.LastIndexOf(magic_base.mPrefixName, StringComparison.CurrentCultureIgnoreCase) + magic_base.mPrefixName.Length;
				if (pos >= magic_base.mPrefixName.Length && pos < name.Length)
				{
					name = name.Substring(pos);
				}
			}
			magic.mName = magic_append.mPrefixName + name;
			magic.mPrefixName = magic_append.mPrefixName;
		}
		else
		{
			magic.mName = magic_base.mName;
		}
		// The new name seeds the rolls that follow, such as the MP bonus in calcUseMP.
		int name_seed = GetNameSeed(magic.mName);
		UnityEngine.Random.InitState(name_seed);

		// Levels add up. Max level grows by 1, plus 5 if the base was at max. Both are then
		// capped.
		magic.mLevel = magic_base.mLevel + magic_append.mLevel;
		magic.mMaxLevel = magic_base.mMaxLevel + 1 + (is_max ? 5 : 0);
		if (catalyst == EItemID.MergeLevel) magic.mMaxLevel += 1;
		if (catalyst == EItemID.MergeMature) magic.mLevel += 1;
		if (magic.mMaxLevel > MagicComposer.LEVEL_MAX) magic.mMaxLevel = MagicComposer.LEVEL_MAX;
		if (magic.mLevel > magic.mMaxLevel) magic.mLevel = magic.mMaxLevel;

		// Power step is ceil(append / base power), clamped to 1 to 10, +1 if the base was maxed,
		// +1 with MergePower. Example: 45 over 20 gives 3, so base power 20 becomes 23. A base of
		// 0 gives step 1.
		int power_advance_base = (magic_base.mPower == 0 ? 0 :
			Mathf.CeilToInt((float)magic_append.mPower / (float)magic_base.mPower));
		if (power_advance_base < 1) power_advance_base = 1;
		else if (power_advance_base > 10) power_advance_base = 10;
		if (is_max) power_advance_base++;
		if (catalyst == EItemID.MergePower) power_advance_base += 1;
		magic.mPower = magic_base.mBasePower + power_advance_base;
		if (magic.mPower > MagicComposer.POWER_MAX) magic.mPower = MagicComposer.POWER_MAX;
		magic.mBasePower = magic.mPower;

		magic.mElemental = magic_append.mElemental;
		// The appended spell's element leads. MergeAntinomy keeps the base element as secondary
		// when their basic elements differ.
		if (catalyst == EItemID.MergeAntinomy && GetBasicElemental(magic_base.mElemental) != GetBasicElemental(magic_append.mElemental))
		{
			magic.mElemental2 = magic_base.mElemental;
		}
		else
		{
			magic.mElemental2 = magic_base.mElemental2;
		}

		magic.mGraphic = magic_base.mGraphic;
		magic.mArea = magic_base.mArea;
		if (catalyst == EItemID.MergeSelf) magic.mArea = EArea.SELF;

		List<ESpecial> tmp_special = new List<ESpecial>();
		// MergeWill drops the base spell's specials entirely.
		if (catalyst != EItemID.MergeWill)
		{
			for (int i = 0; i < magic_base.mSpecialNum; ++i)
			{
				tmp_special.Add(magic_base.mSpecial[i]);
			}
		}
		for (int i = 0; i < magic_append.mSpecialNum; ++i)
		{
			tmp_special.Add(magic_append.mSpecial[i]);
		}

		// Duplicates go first, then the power-tier specials Quick, Super, Hyper and AlwaysZero, so
		// merging cannot inherit them. Push clears values above None up to one past Expel.
		List<ESpecial> finalSpecials = new List<ESpecial>(tmp_special.Distinct().ToArray());
		finalSpecials.Remove(ESpecial.Quick);
		finalSpecials.Remove(ESpecial.Super);
		finalSpecials.Remove(ESpecial.Hyper);
		finalSpecials.Remove(ESpecial.AlwaysZero);
		if (finalSpecials.Contains(ESpecial.Push))
		{
			finalSpecials.RemoveAll(s => s > ESpecial.None && s <= ESpecial.Expel + 1);
		}
		if (finalSpecials.Contains(ESpecial.Tarai))
		{
			finalSpecials.Remove(ESpecial.Creation);
		}
		if (catalyst == EItemID.MergePierce)
		{
			if (!finalSpecials.Contains(ESpecial.Pierce)) finalSpecials.Add(ESpecial.Pierce);
		}
		// Shuffled with Guid keys rather than UnityEngine.Random, so the name seed does not fix
		// this order. When more than cSpecialMax remain, which ones are kept varies per call.
		var finalSpecialsNewList = finalSpecials.OrderBy(i => Guid.NewGuid()).ToArray();

		magic.mSpecialNum = (finalSpecialsNewList.Count() < Magic.cSpecialMax ? finalSpecialsNewList.Count() : Magic.cSpecialMax);
		for (int i = 0; i < magic.mSpecialNum; ++i)
		{
			magic.mSpecial[i] = finalSpecialsNewList[i];
		}

		specialOverload(magic);

		// Inheriting the bonus stops calcUseMP rerolling it. MergeEco lowers it by 1, down to -4,
		// and turns an exact 0 into -0.01 so it still counts as rolled.
		magic.mRandBonus = magic_base.mRandBonus;
		if (catalyst == EItemID.MergeEco)
		{
			magic.mRandBonus--;
			if (magic.mRandBonus == 0.0f) magic.mRandBonus = -0.01f;
			if (magic.mRandBonus < -4.0f) magic.mRandBonus = -4.0f;
		}
		magic.mUseMP = -1;

		int power_base = 0;
		float sp_bonus = 1.0f;
		calcMagicSpecial(magic, ref power_base, ref sp_bonus);
		// Only tier 4 changes power here, zeroing it. Other tiers keep the power from the merge
		// step.
		if (power_base == 4)
		{
			magic.mBasePower = magic.mPower = 0;
			if (sp_bonus < 1.0f)
				sp_bonus = 1.0f;
		}
		magic.mUseMP = calcUseMP(magic, power_base, sp_bonus);
		// Cast time carries over with its MP discount: 13 for cast time 2, otherwise 5, never
		// below 1. These match generateMagic's 5 and 5 + 8 cuts.
		magic.mCastTime = magic_base.mCastTime;
		if (magic.mCastTime > 0)
		{
			magic.mUseMP = Mathf.Max(1, magic.mUseMP - (magic.mCastTime == 2 ? 13 : 5));
		}
		magic.mBaseUseMP = magic.mUseMP;

		// growMagic then rescales power and MP from these base values to the merged level.
		growMagic(magic, magic.mLevel);

		adjustHPower(magic);
		return magic;
	}

	private void readPrefix(ELanguage lang)
	{
		// Column layout: 0 is the JP name, 1 element, 2 auto flag (1 means auto), 3 special. Other
		// languages read their name from column 3 + language value.
		TextAsset txt = Resources.Load("GameData/MagicPrefix") as TextAsset;
		StringReader reader = new StringReader(txt.text);

		int loaded = 0;
		int name_pos = (lang == ELanguage.JP ? 0 : 3 + (int)lang);

		while (reader.Peek() >= 0)
		{
			string allread = reader.ReadLine(); //一列取得
			string[] read = allread.Split(','); //.csvなので「,」で区切る
			// The first two lines are skipped. id = line number - 2, so ids follow file rows and
			// skipped rows leave gaps in the numbering.
			if (++loaded <= 2) continue; // comment skip

			if (read.Length < 3) continue; // invalid data skip
			if (read[0] == string.Empty) continue; // ignore Prefix

			prefixInfo info = new prefixInfo();
			info.id = loaded - 2;
			info.name = read[name_pos];
			info.elemental = getElemental(read[1]);

			info.is_auto = (int.Parse(read[2]) == 1);
			info.special = getSpecial(read[3]);
			mPrefixInfos.Add(info);
			// Element-less prefixes are listed twice, in both the full and the super lists.
			if (info.elemental == EElemental.None)
			{
				mSuperPrefixInfos.Add(info);
			}
		}
	}
	private void readSuffix(ELanguage lang)
	{
		// Columns: 1 element, 2 auto flag, 3 graphic, 4 area, 5 and 6 specials. Non-JP names come
		// from column 6 + language value.
		TextAsset txt = Resources.Load("GameData/MagicSuffix") as TextAsset;
		StringReader reader = new StringReader(txt.text);

		int loaded = 0;
		int name_pos = (lang == ELanguage.JP ? 0 : 6 + (int)lang);
		while (reader.Peek() >= 0)
		{
			string allread = reader.ReadLine(); //一列取得
			string[] read = allread.Split(','); //.csvなので「,」で区切る
			if (++loaded <= 2) continue; // comment skip

			if (read.Length < 3) continue; // invalid data skip
			if (read[0] == string.Empty) continue; // ignore Prefix

			suffixInfo info = new suffixInfo();
			info.id = loaded - 2;
			info.name = read[name_pos];
			info.elemental = getElemental(read[1]);

			info.is_auto = (int.Parse(read[2]) == 1);
			info.graphic_type = getGraphicType(read[3]);
			info.area = getArea(read[4]);
			info.specialA = getSpecial(read[5]);
			info.specialB = getSpecial(read[6]);
			mSuffixInfos.Add(info);
			if (info.is_auto)
			{
				mAutoSuffixInfos.Add(info);
			}
		}
	}

	private EElemental getElemental(string elementname)
	{
		return mElementalTable[elementname];
	}
	private EGraphicType getGraphicType(string graphicname)
	{
		return mGraphicTypeTable[graphicname];
	}
	private EArea getArea(string areaname)
	{
		return mAreaTable[areaname];
	}
	/// <summary>
	/// An empty cell means no special. Other names must exist in the table or the indexer throws.
	/// </summary>
	private ESpecial getSpecial(string specialname)
	{
		if (specialname == string.Empty) return ESpecial.None;
		return mSpecialTable[specialname];
	}

	/// <summary>
	/// Folds each pair of elements onto one basic element. None and any unlisted element map to
	/// None.
	/// </summary>
	public static EBasicElemental GetBasicElemental(EElemental element)
	{
		if (element == EElemental.None) return EBasicElemental.None;

		if (element == EElemental.Fire || element == EElemental.Weapon) return EBasicElemental.Fire;
		if (element == EElemental.Water || element == EElemental.Ice) return EBasicElemental.Water;
		if (element == EElemental.Earth || element == EElemental.Metal) return EBasicElemental.Earth;
		if (element == EElemental.Wind || element == EElemental.Thunder) return EBasicElemental.Wind;
		if (element == EElemental.Light || element == EElemental.Holy) return EBasicElemental.Light;
		if (element == EElemental.Dark || element == EElemental.Evil) return EBasicElemental.Dark;

		return EBasicElemental.None;

	}
	/// <summary>
	/// Folds only the four base pairs onto their first member. Light, Dark and every other element
	/// come back unchanged.
	/// </summary>
	public static EElemental GetBasicElemental2(EElemental element)
	{
		if (element == EElemental.Fire || element == EElemental.Weapon) return EElemental.Fire;
		if (element == EElemental.Water || element == EElemental.Ice) return EElemental.Water;
		if (element == EElemental.Earth || element == EElemental.Metal) return EElemental.Earth;
		if (element == EElemental.Wind || element == EElemental.Thunder) return EElemental.Wind;

		return element;
	}

	// 名前の種はどの実行でも同じ (string.GetHashCode は実行ごとに変わる)
	public static int GetNameSeed(string name)
	{
		// Polynomial hash: seed × 31 + character code for each character, wrapping on overflow in
		// C#'s default unchecked context. Example: "ab" gives 97 × 31 + 98 = 3105.
		int seed = 0;
		foreach (char c in name) seed = seed * 31 + c;
		return seed;
	}

	/// <summary>
	/// Calls to this method are removed at compile time unless ENABLE_CREATION_LOG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_CREATION_LOG")]
	private void LOG_OUTPUT(string buf)
	{
		DebugEngine.SYS_REPORT(buf);
	}
}
