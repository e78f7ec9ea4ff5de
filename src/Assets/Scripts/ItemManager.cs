/*
 * Loads item definitions from a CSV resource and builds spawn tables from them. setupNewFloor
 * rebuilds the tables only when the floor's item group changes. It then rolls a drop list with
 * createDropList and places each item through createItem and dropItem. Placed items live in
 * mFloorItems, which the position queries, throwItem, pickFloorItem and deleteCurrentFloor read or
 * change. useItem runs an item's three effect slots through effectItem and ORs their flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ItemManager : MonoBehaviour 
{
	/// <summary>
	/// Instantiated for every dropped or thrown item, so it must carry a FloorItem component.
	/// </summary>
	public GameObject pfItemEntity;

	private World mpWorld;
	/// <summary>
	/// Items lying on the floor; a thrown item that hits a character is never added.
	/// </summary>
	private List<FloorItem> mFloorItems = new List<FloorItem>();

	/// <summary>
	/// Definitions indexed by EItemID, filled by load in CSV row order.
	/// </summary>
	private ItemData[] mItemData = new ItemData[(int)EItemID.Max];
	/// <summary>
	/// One candidate list per ESpawnTableParam table, refilled by setupNewFloor.
	/// </summary>
	private List<ItemData>[] mSpawnItemList = new List<ItemData>[(int)ESpawnTableParam.Max];

	/// <summary>
	/// The item group the tables were last built for; -1 forces a build on the first floor.
	/// </summary>
	private int mLastItemSpawnGroup = -1;

	private const int cSometimeRange = 15;
	private const int cMilkRange = 15;
	private const int cRareRange = 5;
	/// <summary>
	/// Percent chance for each treasure roll and for choosing an artifact over a bless item.
	/// </summary>
	private const int cTreasureRange = 30;

	//public

	public int getFloorItemNum()
	{
		return mFloorItems.Count;
	}
	public FloorItem getFloorItemUnSafe(int index)
	{
		// The index must lie in 0 to getFloorItemNum() - 1, or List throws
		// ArgumentOutOfRangeException.
		return mFloorItems[index];
	}

	//private

	private void Awake()
	{
		mpWorld = GetComponent<World>();

		// The lists must exist before setupNewFloor clears them.
		for (int i = 0; i < (int)ESpawnTableParam.Max; ++i)
			mSpawnItemList[i] = new List<ItemData>();

		load();
	}
	private void load()
	{
		TickTime time = new TickTime();

		Dictionary<string, EItemType> typeMap = new Dictionary<string, EItemType>();
		Dictionary<string, EItemEffect> effectMap = new Dictionary<string, EItemEffect>();

		// An empty cell maps to Invalid, so unused effect slots still parse. The type map has no
		// such entry, so an empty or unknown type name throws KeyNotFoundException.
		effectMap.Add("",  EItemEffect.Invalid);
		for (EItemType type = EItemType.Invalid; type < EItemType.Max; ++type)
			typeMap.Add(type.ToString(), type);
		for (EItemEffect eff = EItemEffect.Invalid; eff < EItemEffect.Max; ++eff)
			effectMap.Add(eff.ToString(), eff);

		// Japanese names come from column 2. Other languages read column 11 plus the language's
		// enum value, so a value of 1 reads column 12.
		int nameCellNum = (mpWorld.getLang() == ELanguage.JP ? 2 : (11+(int)mpWorld.getLang()));

		TextAsset item_data_csv = Resources.Load("GameData/ItemData") as TextAsset;
		// Splits on the newline character, then drops the two header rows.
		List<string> csv = item_data_csv.text.Split("\n"[0]).ToList();
		csv.RemoveAt(0);
		csv.RemoveAt(0);

		int count = 0;
		foreach(var csvLine in csv)
		{
			List<string> values = csvLine.Split(',').ToList();
			// Skipped rows use no ID, so the kept rows must appear in EItemID order.
			if(values.Count >= 12 && values[0] != string.Empty)
			{
				mItemData[count].id          = (EItemID)count;
				mItemData[count].name        = values[nameCellNum];
				mItemData[count].type        = typeMap[values[3]];
				mItemData[count].effect00    = effectMap[values[4]];
				mItemData[count].effect01    = effectMap[values[5]];
				mItemData[count].effect02    = effectMap[values[6]];
				mItemData[count].value       = Util.SmartParse(values[7]);
				mItemData[count].descriptionID = Util.SmartParse(values[8]);
				mItemData[count].rarity      = (EItemRarity)Util.SmartParse(values[9]);
				mItemData[count].groupID     = Util.SmartParse(values[10]);
				mItemData[count].price       = Util.SmartParse(values[11]);
				++count;
			}
		}
	}

	public void setupNewFloor(FloorInfo info)
	{
		// Rebuilding only on a group change keeps the same tables across floors that share a
		// group.
		if(info.ItemGroupID != mLastItemSpawnGroup)
		{
			for(int i = 0; i < (int)ESpawnTableParam.Max; ++i)
				mSpawnItemList[i].Clear();

			for(int index = 0, end = mItemData.Length; index < end; ++index)
			{
				// Common-rarity items never enter these tables, and an item qualifies once the
				// floor's group reaches its groupID. Rare goes to Bless and Treasure to Artifact
				// before type is checked. Of the rest, types up to ShootingWeapon go to Magic and
				// types after Milk go to Gem. Badge is left out, and the others map to Common plus
				// their distance from EItemType.Gem.
				if(mItemData[index].rarity > EItemRarity.Common && mItemData[index].groupID <= info.ItemGroupID)
				{
					if(mItemData[index].rarity == EItemRarity.Rare)
						mSpawnItemList[(int)ESpawnTableParam.Bless]   .Add(mItemData[index]);
					else if(mItemData[index].rarity == EItemRarity.Treasure)
						mSpawnItemList[(int)ESpawnTableParam.Artifact].Add(mItemData[index]);
					else if(                       mItemData[index].type <= EItemType.ShootingWeapon)
						mSpawnItemList[(int)ESpawnTableParam.Magic]   .Add(mItemData[index]);
					else if(mItemData[index].type > EItemType.Milk)
						mSpawnItemList[(int)ESpawnTableParam.Gem]     .Add(mItemData[index]);
					else if(mItemData[index].type != EItemType.Badge)
						mSpawnItemList[(int)ESpawnTableParam.Common + ((int)mItemData[index].type - (int)EItemType.Gem)].Add(mItemData[index]);
				}
			}
			mLastItemSpawnGroup = info.ItemGroupID;
		}

		List<EItemID> drop = createDropList(info);
		// Dungeon 1 from floor 20 on, and any dungeon above 1, give generated magicite a half
		// chance of super magic.
		bool isSuperMagic = ((info.DungeonID == 1 && info.Floor >= 20) || (info.DungeonID > 1));

		for(int index = 0, end = drop.Count; index < end; ++index) 
		{
			if(drop[index] == EItemID.Invalid) continue;

			Point2D pos = mpWorld.getDungeonManager().getFreeRoomPoint();
			// Up to 100 rerolls look for a room point with no item. If all fail, the last point is
			// used, and dropItem either moves it to a free neighbour or drops nothing.
			for(int i = 0; i < 100; ++i) 
			{
				//フロアアイテム重複は考慮なし
				if(isOnItem(pos) == false)
					break;

				pos = mpWorld.getDungeonManager().getFreeRoomPoint();
			}	

			dropItem(createItem(drop[index], null, Util.ODDS100(50) && isSuperMagic), pos);
		}
	}

	public List<EItemID> createDropList(FloorInfo info)
	{
		List<EItemID> ret = new List<EItemID>();
		// Counts items toward limitNum; the magicite entries, the perfume and the zero-HP milk are
		// not counted.
		int itemNum       = 0;
		// The integer Random.Range excludes its upper bound, so the cap is 4 to 6.
		int limitNum      = UnityEngine.Random.Range(4, 7);
		float attrAyaka   = 0f;
		float maxMP       = mpWorld.getAkari().getStatus().MaxMP*1.5f;
		// Attrition credit per filler item: with MaxMP 20, maxMP is 30 and each filler adds 1.0.
		float miutenAyaka = 30.0f/maxMP;
		float miutenAkari = 1.0f;
		bool isDungeon0   = info.DungeonID == 0;
		bool isCave       = info.DungeonID >= (int)EMySubDungeonList.DiamondCrevasse && info.DungeonID <= (int)EMySubDungeonList.OneShotKitchen;

		//挑戦状
		if(isDungeon0 == false && info.Floor == 1)
			limitNum = 10;

		//マジサイ
		if(isDungeon0){
			if(info.Floor > 1) 
			{
				ret.Add(EItemID.NonameMagicite);
				ret.Add(getRandomItem((int)ESpawnTableParam.Magic));
			}
		}
		else if(isCave)
		{
			if(Util.ODDS100(80))
				ret.Add(EItemID.NonameMagicite);
			else
				ret.Add(getRandomItem((int)ESpawnTableParam.Magic));
		}
		else 
		{
			if(Util.ODDS100(10))
				ret.Add(EItemID.NonameMagicite);
			else
				ret.Add(getRandomItem((int)ESpawnTableParam.Magic));
		}

		//いろいろ
		for(int i = 0; i < 2; ++i) {
			if(Util.ODDS100(cTreasureRange)) {
				ret.Add(getRandomItem((int)ESpawnTableParam.Treasure));
				++itemNum;
			}
		}

		// Offered on every fourth floor outside dungeon 0, only while getAkari() holds none.
		if(mpWorld.getDungeonManager().getDungeonID() > 0 &&
		   info.Floor % 4 == 0 && 
		   mpWorld.getAkari().hasItem(EItemID.WitchsPerfume) == false && 
		   Util.ODDS100(50)) {
			ret.Add(EItemID.WitchsPerfume);
		}
		//宝石発見
		if(Util.ODDS100(35)) {
			ret.Add(getRandomItem((int)ESpawnTableParam.Gem));
			++itemNum;
		}
		//反射の鏡、千歳の鐘
		if(Util.ODDS100(20)) {
			// Outside dungeon 0, a passed 20% roll gives an artifact with cTreasureRange percent
			// chance and otherwise a bless item. Dungeon 0 always gets the bless item.
			if(isDungeon0 == false && Util.ODDS100(cTreasureRange)) {
				ret.Add(getRandomItem((int)ESpawnTableParam.Artifact));
				++itemNum;
			}
			else
			{
				ret.Add(getRandomItem((int)ESpawnTableParam.Bless));
				++itemNum;
			}
		}

		//ミルク
		if(mpWorld.getAkari().getStatus().HP == 0 && isDungeon0) {
			ret.Add(getRandomItem((int)ESpawnTableParam.Milk));
		}

		if(Util.ODDS100(50)) {
			ret.Add(getRandomItem((int)ESpawnTableParam.Milk));
			++itemNum;
			attrAyaka += miutenAkari;
		}

		// Adds Pure (36%) or Common items until the credit reaches info.Attrition or the cap is
		// hit. For example, Attrition 3 with 1 credit from milk and 1.0 per filler adds two
		// fillers if the cap allows.
		while(attrAyaka < info.Attrition && itemNum < limitNum) 
		{
			ret.Add(getRandomItem(Util.ODDS100(36) ? (int)ESpawnTableParam.Pure : (int)ESpawnTableParam.Common));
			++itemNum;
			attrAyaka += miutenAyaka;
		}

		return ret;
	}

	private EItemID getRandomItem(int table_num) 
	{
		int itemNum = mSpawnItemList[table_num].Count;
		// An empty table yields Invalid, which setupNewFloor skips.
		if(itemNum == 0) return EItemID.Invalid;

		return mSpawnItemList[table_num][UnityEngine.Random.Range(0, itemNum)].id;
	}

	public void deleteCurrentFloor()
	{
		// Destroys every placed entity before emptying the list.
		foreach(FloorItem item in mFloorItems)
			item.destroy();

		mFloorItems.Clear();
	}

	public Item createItem(EItemID id, Magic magic = null, bool is_supermagic = false) 
	{
		Item item = new Item();
		// A passed magic wins. Otherwise a coloured magicite gets random magic of its element, and
		// other items keep none.
		item.setup(id, ref mItemData[(int)id]);

		if(magic != null) {
			item.magic = magic;
		}
		else if(IsMagicMagicite(id)) {
			EBasicElemental elemental = GetBasicElementalFromMagicite(id);
			item.magic = mpWorld.getMagicManager().getGenerator().generateRandom(is_supermagic, elemental);
		}

		return item;
	}

	public void dropItem(Item item, Point2D pos)
	{
		// If pos and its eight neighbours are all taken, the item is discarded and no entity is
		// made.
		if(getEmptyAround(ref pos) == false)
			return;

		GameObject go        = Instantiate(pfItemEntity);
		FloorItem  floorItem = go.GetComponent<FloorItem>();
		floorItem.setup(item, pos, mpWorld.getRootField(), mpWorld.getDungeonManager().getFloorData().findRoomID(pos));
		mFloorItems.Add(floorItem);
	}

	public void throwItem(Item item, Point2D pos, Point2D vec) 
	{
		Point2D startPos = pos;
		bool isHit = false;

		//ターン制投擲
		for(int i = 0; i < 6; ++i) 
		{
			Point2D targetPos = pos + vec;

			EHitType hitResult = mpWorld.hitAny(targetPos);
			if(hitResult == EHitType.HitWall)
				break;
			else if(hitResult == EHitType.HitChara) 
			{
				pos = targetPos;
				isHit = true;
				break;
			}
			pos = targetPos;
		}

		GameObject go        = Instantiate(pfItemEntity);
		FloorItem  floorItem = go.GetComponent<FloorItem>();
		floorItem.setup(item, pos, mpWorld.getRootField(), mpWorld.getDungeonManager().getFloorData().findRoomID(pos));

		// A hit item goes to the struck character and is not added to the floor list.
		if(isHit)
		{
			CharaBase chara = mpWorld.getCharaManager().findChara(pos);
			floorItem.setThrow(startPos.ToVec3(), pos, chara);
		}
		else
		{
			// The landing cell is shifted to a free neighbour before setThrow, so the flight ends
			// where the item will lie. With no free cell, the entity is destroyed after its
			// flight.
			bool enableDrop = getEmptyAround(ref pos);
			floorItem.setThrow(startPos.ToVec3(), pos, null);
			if(enableDrop)
				mFloorItems.Add(floorItem);
			else
				floorItem.destroyOnEnd();
		}
	}

	//そのポイントがすでに埋まっていたら空いてる場所を探す。
	//でなければそのポイントを設定。falseのときは全部埋まっている。
	public bool getEmptyAround(ref Point2D pos)
	{
		// Tries pos, then left, right and the two y neighbours, then the four diagonals, and
		// writes the first free cell into pos. On false, pos is unchanged. Only items and walls
		// are checked, not characters.
		if(isFree(pos)) 
			return true;

		if(isFree(pos.offset(-1,  0)))
		{ pos = pos.offset(-1,  0); return true;}
		if(isFree(pos.offset( 1,  0)))
		{ pos = pos.offset( 1,  0); return true;}
		if(isFree(pos.offset( 0, -1)))
		{ pos = pos.offset( 0, -1); return true;}
		if(isFree(pos.offset( 0,  1)))
		{ pos = pos.offset( 0,  1); return true;}

		if(isFree(pos.offset(-1,  1)))
		{ pos = pos.offset(-1,  1); return true;}
		if(isFree(pos.offset( 1,  1)))
		{ pos = pos.offset( 1,  1); return true;}
		if(isFree(pos.offset(-1, -1)))
		{ pos = pos.offset(-1, -1); return true;}
		if(isFree(pos.offset( 1, -1)))
		{ pos = pos.offset( 1, -1); return true;}

		return false;
	}
	
	public Item pickFloorItem(int index) 
	{
		// Destroys the entity and removes the entry; later items shift down one index.
		Item item = mFloorItems[index].getItem();
		mFloorItems[index].destroy();
		mFloorItems.RemoveAt(index);

		return item;
	}
	
	public Item pickFloorItem(Point2D point) 
	{		
		Item item;
		// Takes the first item at the point, or returns null.
		int ret = checkFloorItem(point, out item);
		if(ret >= 0)
			return pickFloorItem(ret);

		return null;
	}
	
	public int checkFloorItem(Point2D point, out Item item) 
	{
		// Returns the first matching index with its item, or -1 with item null.
		for(int i = 0, count = mFloorItems.Count; i < count; ++i) 
		{
			if(mFloorItems[i].isSamePos(ref point)) 
			{
				item = mFloorItems[i].getItem();
				return i;
			}
		}
		item = null;
		return -1;
	}
	
	public bool isOnItem(Point2D point)
	{
		for(int i = 0, count = mFloorItems.Count; i < count; ++i) 
		{
			if(mFloorItems[i].isSamePos(ref point)) {
				return true;
			}
		}
		return false;
	}

	public bool isFree(Point2D point)
	{
		return (isOnItem(point) == false && mpWorld.isWall(point) == false);
	}

	public static EItemID GetMagiciteFromElemental(EElemental elemental)
	{
		// Each colour covers two elements; any other element yields EmptyMagicite.
		switch(elemental)
		{
			case EElemental.Fire:	return EItemID.RedMagicite;
			case EElemental.Weapon:	return EItemID.RedMagicite;
			case EElemental.Water:	return EItemID.BlueMagicite;
			case EElemental.Ice:	return EItemID.BlueMagicite;
			case EElemental.Wind:	return EItemID.GreenMagicite;
			case EElemental.Thunder:return EItemID.GreenMagicite;
			case EElemental.Earth:	return EItemID.YellowMagicite;
			case EElemental.Metal:	return EItemID.YellowMagicite;
			case EElemental.Light:	return EItemID.LightMagicite;
			case EElemental.Holy:	return EItemID.LightMagicite;
			case EElemental.Dark:	return EItemID.DarkMagicite;
			case EElemental.Evil:	return EItemID.DarkMagicite;
		}
		return EItemID.EmptyMagicite;
	}

	public static EBasicElemental GetBasicElementalFromMagicite(EItemID id)
	{
		// Maps back for the six coloured magicites only; every other ID yields None.
		switch(id)
		{
			case EItemID.RedMagicite:	return EBasicElemental.Fire;
			case EItemID.BlueMagicite:	return EBasicElemental.Water;
			case EItemID.GreenMagicite:	return EBasicElemental.Wind;
			case EItemID.YellowMagicite:return EBasicElemental.Earth;
			case EItemID.LightMagicite:	return EBasicElemental.Light;
			case EItemID.DarkMagicite:	return EBasicElemental.Dark;
		}
		return EBasicElemental.None;
	}

	public int useItem(Item item, CharaBase chara, int index)
	{
		// The flags 1, 2 and 4 are distinct bits, so the OR keeps each flag reported by any slot.
		int ret = 0;
		ret |= effectItem(item.data.effect00, item, chara, index);
		ret |= effectItem(item.data.effect01, item, chara, index);
		ret |= effectItem(item.data.effect02, item, chara, index);

		return ret;
	}

	private int effectItem(EItemEffect effect, Item item, CharaBase chara, int index)
	{
        if (effect == EItemEffect.Invalid)
            return 0;

		switch(effect)
		{
		case EItemEffect.Coin:
			// Only the getAkari() character gains money; other users get nothing.
			if(chara.isAkari()) {
				mpWorld.getAkari().gainMoney(item.data.value);
			}
			break;
			
		case EItemEffect.Magicite:
			if(chara.isAkari()) {
				// Casts the stored magic and keeps it unless Magic.IsStatic reports its name as
				// static. Other users fall through with no effect.
				mpWorld.getAkari().useMagic(item.magic, true, true);
				if(Magic.IsStatic(item.magic.mName) == false)
					mpWorld.getAkari().addMagic(item.magic);
				return 1;
			}
			break;
			
		case EItemEffect.MPHeal:
            if (chara.isAkari() && mpWorld.getAkari().getEquipItem() == EItemID.JiaiCross)
            {
                // 慈愛のクロスはMP回復無し
            }
            else
            {
                chara.gainMP(item.data.value, false, true, chara.isAkari());
            }
			break;
		// Restores a fixed 30 rather than the item's value.
		case EItemEffect.MPHealS:
            if (chara.isAkari() && mpWorld.getAkari().getEquipItem() == EItemID.JiaiCross)
            {
                // 慈愛のクロスはMP回復無し
            }
            else
            {
                chara.gainMP(30, false, true, chara.isAkari());
            }
			break;

		case EItemEffect.HPHeal:
			chara.gainHP(item.data.value, chara.isAkari());
			break;

		case EItemEffect.HPDamage:
			chara.gainHP(-1);
			break;

		case EItemEffect.MPDamage:
			chara.gainMP(-chara.getStatus().MP / 4, false);
			break;

		case EItemEffect.DamageHalf:
			chara.gainMP(-chara.getStatus().MP / 2, false);
			// Takes half of HP divided by 100, so 400 HP loses 2.
			chara.gainHP(-(int)(chara.getStatus().HP / 2)/100, false);
			mpWorld.getUIManager().addLog(chara.openBalloon(2014, false), false);
			break;

		case EItemEffect.Cross:
			// No action here; it only reports flag 4.
			return 4;

		case EItemEffect.Poison:
			// The getAkari() character receives the status directly, while others go through
			// checkBuff; each status case below works the same way.
			if(chara.isAkari())	chara.addBuff(EBuff.Poison);
			else				chara.checkBuff(EBuff.Poison);
			break;
			
		case EItemEffect.Sleep:
			if(chara.isAkari())	chara.addBuff(EBuff.Sleep);
			else				chara.checkBuff(EBuff.Sleep);
			break;
			
		case EItemEffect.Blind:
			if(chara.isAkari())	chara.addBuff(EBuff.Blind);
			else				chara.checkBuff(EBuff.Blind);
			break;
			
		case EItemEffect.Curse:
			if(chara.isAkari())	chara.addBuff(EBuff.Curse);
			else				chara.checkBuff(EBuff.Curse);
			break;
			
		case EItemEffect.Blitz:
			if(chara.isAkari())	chara.addBuff(EBuff.Blitz);
			else				chara.checkBuff(EBuff.Blitz);
			break;
			
		case EItemEffect.Stun:
			if(chara.isAkari())	chara.addBuff(EBuff.Stun);
			else				chara.checkBuff(EBuff.Stun);
			break;
			
		case EItemEffect.Bind:
			if(chara.isAkari())	chara.addBuff(EBuff.Bind);
			else				chara.checkBuff(EBuff.Bind);
			break;
			
		case EItemEffect.Smell:
			if(chara.isAkari())	chara.addBuff(EBuff.Smell);
			else				chara.checkBuff(EBuff.Smell);
			break;
			
		case EItemEffect.Silence:
			if(chara.isAkari())	chara.addBuff(EBuff.Silence);
			else				chara.checkBuff(EBuff.Silence);
			break;
			
		case EItemEffect.Freeze:
			if(chara.isAkari())	chara.addBuff(EBuff.Freeze);
			else				chara.checkBuff(EBuff.Freeze);
			break;
			
		case EItemEffect.Burned:
			if(chara.isAkari())	chara.addBuff(EBuff.Burned);
			else				chara.checkBuff(EBuff.Burned);
			break;
			
		case EItemEffect.Antidote:
			chara.cure(EBuff.Poison);
			break;

		case EItemEffect.Antisleep:
			chara.cure(EBuff.Sleep);
			break;
		
		case EItemEffect.Antiblind:
			chara.cure(EBuff.Blind);
			break;
		
		case EItemEffect.Disenchant:
			chara.cure(EBuff.Curse);
			break;
		
		case EItemEffect.Antibind:
			chara.cure(EBuff.Bind);
			break;
		
		case EItemEffect.Deodorant:
			chara.cure(EBuff.Smell);
			break;
		
		case EItemEffect.AntiSilence:
			chara.cure(EBuff.Silence);
			break;
		
		case EItemEffect.Antifreeze:
			chara.cure(EBuff.Freeze);
			break;
		
		case EItemEffect.Antiburn:
			chara.cure(EBuff.Burned);
			break;
			
		case EItemEffect.CureAll:
			chara.cure(EBuff.Max);
			break;
			
		case EItemEffect.Strong:
			chara.addBuff(EBuff.Strength);
			break;
			
		case EItemEffect.UseMPDown:
			chara.addBuff(EBuff.MPOff);
			break;
			
		case EItemEffect.Barrior:
			chara.addBuff(EBuff.Guard);
			break;
			
		case EItemEffect.NickName:
			if(chara.isAkari())
				mpWorld.getAkari().magicCreation();
			return 2;
			
		case EItemEffect.Judge:
			if(chara.isAkari())	mpWorld.getUIManager().identifyItem(index);
			else				chara.openBalloon(2017, chara.getStatus().MP.ToString(), false);
			return 4;
			
		case EItemEffect.MagicUp:
			if(chara.isAkari())	mpWorld.getUIManager().enhanceMagic(index);
			else				chara.levelUp();
			return 4;
			
		case EItemEffect.Random:
			// The returned magic is cast by getAkari() whoever used the item, and a null result
			// reports 0.
			Magic m = mpWorld.getMagicManager().castRandomEffect(ERandomType.Magic, chara);
			if(m != null)
			{
				mpWorld.getAkari().useMagic(m, true, true);
				return 1;
			}
			return 0;//ブレスローブの場合はスルー
			
		case EItemEffect.RandomLucky:
			mpWorld.getMagicManager().castRandomEffect(ERandomType.Lucky, chara); 
			break;
			
		case EItemEffect.RandomUnlucky:
			mpWorld.getMagicManager().castRandomEffect(ERandomType.Unlucky, chara); 
			break;
			
		case EItemEffect.Escape:
			if(chara.isAkari()) 
			{
				// Refused in dungeon 0 or below and in the village. Sub-dungeons merge their data
				// and restart dungeon 3. Dungeon 3 jumps to floor 11 only if the saved max floor
				// is at least 11, and other dungeons re-enter at floor 3.
				if(mpWorld.getDungeonManager().getDungeonID() <= 0 || mpWorld.isVillage())
				{
					chara.openBalloon(2429, true);
					return 4;
				}
				else if(mpWorld.getDungeonManager().getDungeonID() >= (int)EMySubDungeonList.DiamondCrevasse && mpWorld.getDungeonManager().getDungeonID() <= (int)EMySubDungeonList.OneShotKitchen)
				{
					mpWorld.mergeSubData();
					mpWorld.getDungeonManager().setupDungeon(3, 1, 1);
					mpWorld.getDungeonManager().restartDungeon(false, false);
				}
				else if(mpWorld.getDungeonManager().getDungeonID() == 3) 
				{
					if(SaveDataManager.score_data.mMaxFloor < 11)
					{
						chara.openBalloon(2429, true);
						return 4;
					}

					mpWorld.getDungeonManager().setupDungeon(mpWorld.getDungeonManager().getDungeonID(), 1, 1);
					mpWorld.getDungeonManager().enterNextFloor(11, true);
				}
				else
				{
					mpWorld.getDungeonManager().setupDungeon(mpWorld.getDungeonManager().getDungeonID(), 1, 1);
					mpWorld.getDungeonManager().enterNextFloor(3, true);
				}

				mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.EscapeWait);
			}
			else 
			{
				// Other users escape unless they are a boss, and report 0.
				if(chara.isBoss() == false)
					chara.dealSpecial(ESpecial.Escape, null, null);
				return 0;
			}

			return 2;
		case EItemEffect.Warp:
			if(chara.isBoss() == false)
				chara.dealSpecial(ESpecial.Escape, null, null);
			break;
			
		case EItemEffect.Mapping:
			if(chara.isAkari())
				chara.dealSpecial(ESpecial.Mapping, null, null);
			break;

		case EItemEffect.LevelUp:
			if(chara.isAkari())	mpWorld.getAkari().levelUp();
			else				chara.levelUp();
			break;

		case EItemEffect.LevelDown:
			break;
						
		case EItemEffect.ForgetAll:
			if(chara.isAkari())	{
				mpWorld.getAkari().forgetAll();
				mpWorld.getUIManager().addLog(chara.openBalloon(2428, false), false);
			}
			else				chara.addBuff(EBuff.Blind);
			break;

		case EItemEffect.MonsterHouse:
			mpWorld.getCharaManager().createMonsterHouse();
			return 2;
			
		case EItemEffect.SummonDeath:
			// Refused in the village. Elsewhere a Revenger is tried at getAkari().getFront(-1) and
			// a smoke sound plays.
			if(mpWorld.isVillage()) 
			{
				chara.openBalloon(2429, true);
				return 4;
			}
			mpWorld.getCharaManager().tryCreateEnemy(EEnemyID.Revenger, mpWorld.getAkari().getFront(-1));
			mpWorld.getAudio().playSE(ESeID.Smoke);
		break;

		case EItemEffect.Badge:
			break;
		}
		return 0;
	}

	public static bool IsMagicMagicite(EItemID id)
	{
		// Relies on the coloured magicites lying in one run from RedMagicite to DarkMagicite in
		// EItemID.
		return (id >= EItemID.RedMagicite && id <= EItemID.DarkMagicite);
	}

	public static bool IsCross(EItemID id)
	{
		// WhiteCross is included and LimitCross is excluded.
		return (id >= EItemID.WhiteCross && id < EItemID.LimitCross);
	}
}
