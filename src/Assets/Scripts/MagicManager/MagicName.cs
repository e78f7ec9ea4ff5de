/// <summary>
/// Translates three game enums into integer codes through static switch lookups: elementals map
/// into the 100 block, area shapes into the 200 block and special effects into the 300 block.
/// Several enum values share a code, so a code cannot be turned back into one enum value. Values
/// without a code fall back to 9999 in the area and special lookups, while the elemental lookup
/// falls back to 108 instead.
/// </summary>
public class MagicName
{
	/// <summary>
	/// The class keeps no state, and every lookup is static, so an instance is never needed to call
	/// them.
	/// </summary>
	public MagicName()
	{
	}

	/// <summary>
	/// Elementals pair onto shared codes: Fire and Weapon give 100, Water and Ice give 101, Earth
	/// and Metal give 102, and Wind and Thunder give 103. Light, Holy, Dark and Evil each get their
	/// own code, from 104 to 107.
	/// </summary>
	public static int GetElementalName(EElemental elemental)
	{
		switch (elemental)
		{
		case EElemental.Fire:
			return 100;
		// Only Fire has its own case, and every other value runs down this if chain. Any value not
		// tested here returns 108 rather than 9999.
		default:
			if (elemental == EElemental.Weapon)
			{
				return 100;
			}
			if (elemental == EElemental.Water)
			{
				return 101;
			}
			if (elemental == EElemental.Ice)
			{
				return 101;
			}
			if (elemental == EElemental.Earth)
			{
				return 102;
			}
			if (elemental == EElemental.Metal)
			{
				return 102;
			}
			if (elemental == EElemental.Wind)
			{
				return 103;
			}
			if (elemental == EElemental.Thunder)
			{
				return 103;
			}
			if (elemental == EElemental.Light)
			{
				return 104;
			}
			if (elemental == EElemental.Holy)
			{
				return 105;
			}
			if (elemental == EElemental.Dark)
			{
				return 106;
			}
			if (elemental == EElemental.Evil)
			{
				return 107;
			}
			return 108;
		}
	}

	public static int GetAreaName(EArea area)
	{
		// Each listed area shape has a distinct code from 200 to 213 in case order, and any other
		// value returns 9999.
		switch (area)
		{
		case EArea.LINE:
			return 200;
		case EArea.WLINE:
			return 201;
		case EArea.FBLINE:
			return 202;
		case EArea.CROSS:
			return 203;
		case EArea.WAY3:
			return 204;
		case EArea.FAN:
			return 205;
		case EArea.LFAN:
			return 206;
		case EArea.FORWARD:
			return 207;
		case EArea.THROW:
			return 208;
		case EArea.SELF:
			return 209;
		case EArea.AREA1:
			return 210;
		case EArea.AREA2:
			return 211;
		case EArea.AREA3:
			return 212;
		case EArea.ROCKON:
			return 213;
		default:
			return 9999;
		}
	}

	public static int GetSpecialName(ESpecial special)
	{
		// Codes mostly run upward from 300 in case order. Equip and EquipB share 342, Creation and
		// Tarai share 360, every S_ value shares 363, and Suicide takes 365 out of sequence.
		switch (special)
		{
		case ESpecial.None:
			return 300;
		case ESpecial.Poison:
			return 301;
		case ESpecial.Blind:
			return 302;
		case ESpecial.Sleep:
			return 303;
		case ESpecial.Stun:
			return 304;
		case ESpecial.Boost:
			return 305;
		case ESpecial.Curse:
			return 306;
		case ESpecial.Freeze:
			return 307;
		case ESpecial.Burn:
			return 308;
		case ESpecial.Bind:
			return 309;
		case ESpecial.Smell:
			return 310;
		case ESpecial.Silent:
			return 311;
		case ESpecial.Antidote:
			return 312;
		case ESpecial.Antiblind:
			return 313;
		case ESpecial.Antisleep:
			return 314;
		case ESpecial.Disenchant:
			return 315;
		case ESpecial.Antifreeze:
			return 316;
		case ESpecial.Antiburn:
			return 317;
		case ESpecial.Antibind:
			return 318;
		case ESpecial.Deodorant:
			return 319;
		case ESpecial.AntiSilent:
			return 320;
		case ESpecial.Cure:
			return 321;
		// Super, Hyper, Small, Triple, Wide, Cross, Quick, AlwaysZero, NoPrefix and Primary all
		// return 9999, the same value as an unlisted input, so callers cannot tell them apart from
		// an unknown value.
		case ESpecial.Super:
			return 9999;
		case ESpecial.Hyper:
			return 9999;
		case ESpecial.Small:
			return 9999;
		case ESpecial.Double:
			return 322;
		case ESpecial.Triple:
			return 9999;
		case ESpecial.Multi:
			return 324;
		case ESpecial.Wide:
			return 9999;
		case ESpecial.Cross:
			return 9999;
		case ESpecial.Drain:
			return 325;
		case ESpecial.Madness:
			return 326;
		case ESpecial.Death:
			return 327;
		case ESpecial.Eagle:
			return 328;
		case ESpecial.Heal:
			return 329;
		case ESpecial.FullHeal:
			return 330;
		case ESpecial.Quick:
			return 9999;
		case ESpecial.Crazy:
			return 331;
		case ESpecial.Suicide:
			return 365;
		case ESpecial.World:
			return 332;
		case ESpecial.Heaven:
			return 333;
		case ESpecial.Gate:
			return 334;
		case ESpecial.Pierce:
			return 335;
		case ESpecial.Counter:
			return 336;
		case ESpecial.Bomb:
			return 337;
		case ESpecial.Mine:
			return 338;
		case ESpecial.Long:
			return 339;
		case ESpecial.Wall:
			return 340;
		case ESpecial.Homing:
			return 341;
		case ESpecial.Equip:
			return 342;
		case ESpecial.EquipB:
			return 342;
		case ESpecial.Guard:
			return 343;
		case ESpecial.GuardM:
			return 344;
		case ESpecial.GuardH:
			return 345;
		case ESpecial.Shield:
			return 346;
		case ESpecial.Random:
			return 347;
		case ESpecial.RandomW:
			return 348;
		case ESpecial.Push:
			return 349;
		case ESpecial.Debuff:
			return 350;
		case ESpecial.Break:
			return 351;
		case ESpecial.Escape:
			return 352;
		case ESpecial.Mapping:
			return 353;
		case ESpecial.Identify:
			return 354;
		case ESpecial.Dash:
			return 355;
		case ESpecial.Strength:
			return 356;
		case ESpecial.Silver:
			return 357;
		case ESpecial.HolyField:
			return 358;
		case ESpecial.Revive:
			return 359;
		case ESpecial.Creation:
			return 360;
		case ESpecial.Tarai:
			return 360;
		case ESpecial.Steal:
			return 361;
		case ESpecial.Sync:
			return 362;
		case ESpecial.S_angora:
			return 363;
		case ESpecial.S_golem:
			return 363;
		case ESpecial.S_skelton:
			return 363;
		case ESpecial.S_slime:
			return 363;
		case ESpecial.S_paradin:
			return 363;
		case ESpecial.S_spirit:
			return 363;
		case ESpecial.S_shikigami:
			return 363;
		case ESpecial.S_kotarou:
			return 363;
		case ESpecial.Appeal:
			return 364;
		case ESpecial.AlwaysZero:
			return 9999;
		case ESpecial.NoPrefix:
			return 9999;
		case ESpecial.Primary:
			return 9999;
		default:
			return 9999;
		}
	}
}
