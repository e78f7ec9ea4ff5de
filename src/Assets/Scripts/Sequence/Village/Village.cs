/*
 * Runs the village hub between dungeon runs: it builds the village scene and its talkable
 * characters, generates a seeded shop stock, and drives each character's conversation as a
 * coroutine. setupVillage prepares state when the village is entered and unsetVillage tears it
 * down. Between those two calls, checkVillageAction and checkVillageWalk take the player's grid
 * position and facing and start the matching seq_act coroutine or the exit dialog. Conversations
 * share waitTalk and waitScenario for pacing, read and raise per-character reputation in
 * SaveDataManager, and set story flags through World. A conversation can reserve a secret dungeon
 * through askSecretDungeon, and the reservation is acted on only after that conversation has
 * closed its dialogue and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Needs a scene object named "World" before Awake runs. mpAkari and mpItemManager are filled only
/// by setupVillage (actDungeonWanderer also refreshes mpAkari), so the action, walk and
/// conversation methods assume one of those has run first.
/// </summary>
public class Village : MonoBehaviour {
    /// <summary>
    /// Prefab for the village scene. It is instantiated once by setupVillage and must contain
    /// children named "Reactor" and "Tragedy", which are looked up by name.
    /// </summary>
    public GameObject pfVillageBase;

    private World mpWorld;
    private Akari mpAkari;
    private ItemManager mpItemManager;
    private UIManager mUI;
    private UITalkDialogue mpTalkDialogue;
    /// <summary>
    /// Instance of pfVillageBase. It is kept across visits and only hidden by disableVillage, so
    /// every later setupVillage reuses it instead of instantiating again.
    /// </summary>
    private GameObject mVillageBase;
    /// <summary>
    /// Effect object that is kept hidden and toggled off and on during the Reactor's combine and
    /// item-change sequences.
    /// </summary>
    private GameObject mVillageReactor;
    /// <summary>
    /// Shown only while the GodChoice story flag is set, as re-evaluated on each setupVillage.
    /// </summary>
    private GameObject mVillageTragedy;
    /// <summary>
    /// Talkable characters, each with a grid tile and the facing the player must roughly match.
    /// checkVillageAction scans the list in order and runs the first entry that matches. It holds
    /// the ten fixed entries, plus one Tragedy entry once GodChoice is set.
    /// </summary>
    private List<VillageObject> mVillageObj = new List<VillageObject>();
    /// <summary>
    /// Exit tile, triggered by walking onto it rather than by an action. It stays null until the
    /// first setupVillage, which also uses it as the marker that mVillageObj has already been
    /// filled.
    /// </summary>
    private VillageObject mExit;
    /// <summary>
    /// Full shop stock for this visit, kept in generation order. Entry i corresponds to bit i of
    /// SaveDataManager.score_data.mGreedBought, so the order must stay identical whenever the stock
    /// is regenerated from the same seed.
    /// </summary>
    private List<Item> mGreedBag = new List<Item>();
    /// <summary>
    /// Items still for sale: mGreedBag minus the entries already bought, sorted by item data id.
    /// The buy and reserve menus are opened on this list, so a selected menu index is used directly
    /// as an index into it.
    /// </summary>
    private List<Item> mGreedPocket = new List<Item>();
    /// <summary>
    /// Number of Gossip talks this visit, reset to 0 by setupVillage. A value of 0 selects the
    /// opening line, and a value of 1 forces the dungeon-specific chat on the next general talk.
    /// </summary>
    private int mGossipTalked = 0;
    /// <summary>
    /// 0 until the in-dungeon Wanderer has handed out the deposit and the three daily items. It is
    /// reset only by resetDungeonWanderer, so later meetings in between only give a random line.
    /// </summary>
    private int mDungeonWandererFlag = 0;
    /// <summary>
    /// Affinity talks left with Nickname on this visit. Each talk consumes one, and setupVillage
    /// restores the value to 3.
    /// </summary>
    private int mNickNameMP = 3;
    /// <summary>
    /// Sub-dungeon id chosen in askSecretDungeon, where 0 means none. The Greed, Reactor, Nickname
    /// and Wanderer conversations check it after saving and then start enterSecretDungeon.
    /// checkVillageAction clears it at the start of every new conversation.
    /// </summary>
    private int mReservedSecret = 0;
    /// <summary>
    /// Set before each hint dialog and cleared by callBackHint, so askSecretDungeon can wait until
    /// the dialog has been dismissed before it opens the next hint.
    /// </summary>
    private bool mWaitFlag = false;
    /// <summary>
    /// Pending Greed badge reward. setupVillage sets it when Badge21 is not yet done and Greed
    /// reputation is at least 10. The next Greed talk consumes it and marks Badge21 done, so the
    /// reward is given once.
    /// </summary>
    private bool mIsBadgeReleased = false;

    // Use this for initialization
    void Awake () {
        // World is located and the UI manager cached in Awake. Unity runs every Awake before any
        // Start, so Start can safely fetch the talk dialogue from mUI.
        mpWorld = Util.GetComponentSafe<World>("World");
        mUI = mpWorld.getUIManager();
    }

    // Use this for initialization
    void Start () {
        mpTalkDialogue = mUI.getTalkDialogue();
    }

    /// <summary>
    /// Entry point when the player arrives in the village. It builds or reactivates the scene,
    /// registers the characters once, regenerates the shop, resets the per-visit counters, records
    /// dungeon progress and finally refills HP/MP. unsetVillage is the matching teardown and must
    /// run before the next setupVillage, because setupGreedBag appends to mGreedBag without
    /// clearing it.
    /// </summary>
    public void setupVillage() {
        // Akari and the item manager are fetched first because setupGreedBag, further down,
        // creates items and queries badge powers through both of them.
        mpAkari = mpWorld.getAkari();
        mpAkari.setCameraProjection(true);
        mpItemManager = mpWorld.getItemManager();

        if (mVillageBase == null) {
            mVillageBase = Instantiate(pfVillageBase);
            mVillageBase.transform.SetParent(mpWorld.getRootField());
        }
        mVillageBase.SetActive(true);

        // Both children are found by name every visit. Transform.Find returns null when a name is
        // missing, so a prefab without "Reactor" or "Tragedy" makes the .gameObject access throw
        // here.
        mVillageReactor = mVillageBase.transform.Find("Reactor").gameObject;
        mVillageReactor.SetActive(false);

        mVillageTragedy = mVillageBase.transform.Find("Tragedy").gameObject;
        mVillageTragedy.SetActive(mpWorld.checkProgress(EStoryFlag.GodChoice));

        // Runs only on the first visit, while mExit is still null, so the ten base characters are
        // registered exactly once. Their tiles and required facings are fixed grid data used by
        // checkVillageAction.
        if (mExit == null) {
            mVillageObj.Add(new VillageObject(EVillagePeople.Wanderer, new Point2D(6, 4), EDirec10.Left));
            mVillageObj.Add(new VillageObject(EVillagePeople.Nickname, new Point2D(6, 6), EDirec10.Left));
            mVillageObj.Add(new VillageObject(EVillagePeople.Nickname, new Point2D(6, 5), EDirec10.TopLeft));
            mVillageObj.Add(new VillageObject(EVillagePeople.Greed, new Point2D(6, 8), EDirec10.TopLeft));
            mVillageObj.Add(new VillageObject(EVillagePeople.Gossip, new Point2D(9, 8), EDirec10.TopRight));
            mVillageObj.Add(new VillageObject(EVillagePeople.Gossip, new Point2D(10, 7), EDirec10.TopRight));
            mVillageObj.Add(new VillageObject(EVillagePeople.Reactor, new Point2D(13, 6), EDirec10.Top));
            mVillageObj.Add(new VillageObject(EVillagePeople.Reactor, new Point2D(12, 6), EDirec10.TopRight));
            mVillageObj.Add(new VillageObject(EVillagePeople.Reactor, new Point2D(11, 6), EDirec10.TopRight));
            mVillageObj.Add(new VillageObject(EVillagePeople.Reactor, new Point2D(11, 7), EDirec10.Right));
            mExit = new VillageObject(EVillagePeople.Exit, new Point2D(8, 1), EDirec10.Bottom);
        }
        // A count of exactly 10 means only the base entries exist. This keeps later visits with
        // GodChoice set from adding a second Tragedy entry; the entry is added once, at index 10.
        if (mpWorld.checkProgress(EStoryFlag.GodChoice) && mVillageObj.Count == 10) {
            mVillageObj.Add(new VillageObject(EVillagePeople.Tragedy, new Point2D(8, 8), EDirec10.Top));
        }

        mpWorld.getUIManager().setupGoldNum();
        // The shop is rebuilt on every visit. Because the seed persists in save data until
        // unsetVillage zeroes it, repeated setups within one stay give the same stock and the same
        // bought-bit layout.
        setupGreedBag();
        if (!mpWorld.checkProgress(EStoryFlag.Badge21) 
            && SaveDataManager.getReputation(ETalkCharacter.Greed) >= 10) {
            mIsBadgeReleased = true;
        }

        // Per-visit state is reset here. Nickname's affinity talks, the gossip progression, any
        // leftover secret-dungeon reservation and the hint wait flag all start fresh on each
        // visit.
        mNickNameMP = 3;
        mGossipTalked = 0;
        mReservedSecret = 0;
        mWaitFlag = false;

        // Records a new deepest floor when arriving from a real dungeon (id above 0) with MP left.
        // For example, a stored max of 7 while standing on floor 7 gives 8, and the change is
        // saved immediately. If the stored max is already above the current floor, nothing
        // changes.
        if (mpWorld.getDungeonManager().getDungeonID() > 0 
            && SaveDataManager.score_data.mMaxFloor <= mpWorld.getDungeonManager().getFloor()
            && mpAkari.getStatus().MP > 0) {
            SaveDataManager.score_data.mMaxFloor = mpWorld.getDungeonManager().getFloor() + 1;
            mpWorld.saveData(true);
        }
        // The refill must stay after the max-floor check, because that check reads MP > 0 before
        // it is restored to MaxMP.
        mpAkari.getStatus().MP = mpAkari.getStatus().MaxMP;
        mpAkari.getStatus().HP = mpAkari.getStatus().MaxHP;
        mpAkari.knowAll();
        mpAkari.setVillageMode(true);
    }

    /// <summary>
    /// Fills mGreedBag in a fixed order: reserved item, Reactor-reputation magicites, merge items,
    /// daily items, random others, special badges, then the ContinueMap item. It then derives
    /// mGreedPocket from it. All draws come from UnityEngine.Random seeded with the saved
    /// mGreedSeed, so the same seed always yields the same bag order, which the mGreedBought bit
    /// indices depend on.
    /// </summary>
    private void setupGreedBag() {
        // A seed of 0 means no stock has been drawn for this stay. unsetVillage resets the seed to
        // 0, so each new visit rolls a fresh shop.
        if (SaveDataManager.score_data.mGreedSeed == 0) {
            SaveDataManager.score_data.mGreedSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }
        UnityEngine.Random.InitState(SaveDataManager.score_data.mGreedSeed);
        // 予約済み商品
        if (SaveDataManager.score_data.mReservedGoods >= 0) {
            // The reserved item is added first, so it always lands at bag index 0. mReservedGoods
            // holds -1 when nothing is reserved.
            mGreedBag.Add(mpItemManager.createItem((EItemID)SaveDataManager.score_data.mReservedGoods, null, false));
        }
        // リアクター専用商品
        if (SaveDataManager.getReputation(ETalkCharacter.Reactor) >= 10) {
            // Random.Range with int arguments excludes the upper bound, so this adds 1 to 3
            // magicites. Only the first generateRandom call receives -1; each later call receives
            // a freshly drawn non-negative value.
            int magicite_num = UnityEngine.Random.Range(1, 4);
            for (int i = 0; i < magicite_num; ++i) {
                Magic magic = mpWorld.getMagicManager().getGenerator().generateRandom(false, EBasicElemental.None,
                    i > 0 ? UnityEngine.Random.Range(0, int.MaxValue) : -1);
                Item item = mpItemManager.createItem(ItemManager.GetMagiciteFromElemental(magic.mElemental), magic, false);
                mGreedBag.Add(item);
            }
        }
        // The generator is reseeded with the same seed, so the draws from here on start from an
        // identical state no matter how many values the magicite step consumed, or whether that
        // step ran at all.
        UnityEngine.Random.InitState(SaveDataManager.score_data.mGreedSeed);
        if (SaveDataManager.getReputation(ETalkCharacter.Reactor) >= 50) {
            EItemID[] merge_list = new EItemID[] {
                EItemID.MergeLevel,
                EItemID.MergePower,
                EItemID.MergeEco,
                EItemID.MergeAntinomy,
                EItemID.MergeWill,
                EItemID.MergeSelf,
                EItemID.MergeMature,
                EItemID.MergePierce,
                EItemID.MergeName
            };
            // Draws 0 to 2 merge items. Each is picked uniformly from the nine ids with repetition
            // allowed, so two identical merge items are possible.
            int merge_num = UnityEngine.Random.Range(0, 3);
            for (int i = 0; i < merge_num; ++i) {
                EItemID item_id = merge_list[UnityEngine.Random.Range(0, merge_list.Length)];
                mGreedBag.Add(mpItemManager.createItem(item_id, null, false));
            }
        }
        // 日常用品
        for (int i = 0; i < 5; ++i) {
            mGreedBag.Add(mpItemManager.createItem(getDailyUseItem(), null, false));
        }
        mGreedBag.Add(mpItemManager.createItem(EItemID.Milk, null, false));
        // その他アイテム
        int other_num = UnityEngine.Random.Range(3, 10);
        // The ids are cast from 8 to 95 (the upper bound is exclusive), over 3 to 9 attempts. An
        // attempt whose item data has NeverSpawn rarity is skipped without retrying, so fewer
        // items than other_num may be added.
        for (int i = 0; i < other_num; ++i) {
            EItemID item_id = (EItemID)UnityEngine.Random.Range(8, 96);
            Item item = mpItemManager.createItem(item_id, null, false);
            if (item.data.rarity == EItemRarity.NeverSpawn) { continue; }
            mGreedBag.Add(item);
        }
        // 能力強化バッジ
        mpAkari.adjustBadgePower();
        // 特殊商品
        if (SaveDataManager.getReputation(ETalkCharacter.Greed) >= 10) {
            // Adds 1 or 2 special items drawn from ids 101 to 111, within at most 100 draws. A
            // draw is skipped when the item's price is 0, when Akari already has that badge power
            // (adjustBadgePower runs just before, so this reflects current items), or when it
            // equals the reserved item.
            int special_num = UnityEngine.Random.Range(1, 3);
            EItemID first_special = EItemID.Invalid;
            for (int i = 0; i < 100; ++i) {
                EItemID item_id = (EItemID)UnityEngine.Random.Range(101, 112);
                Item item = mpItemManager.createItem(item_id, null, false);
                if (item.data.price == 0) { continue; }
                if (mpAkari.hasBadgePower(item.id)) { continue; }
                if ((int)item.id == SaveDataManager.score_data.mReservedGoods) { continue; }
                // The first accepted id is remembered so that the second pick cannot repeat it.
                // For example, draws 105, 105, 107 add 105, skip the second 105, then add 107 and
                // stop, because special_num reaches 0.
                if (first_special == EItemID.Invalid) {
                    first_special = item.id;
                } else if (item.id == first_special) { continue; } // 同一アイテム抑止
                mGreedBag.Add(item);
                if (--special_num <= 0) { break; }
            }
        }
        // オワリ商品
        if (mpWorld.checkProgress(EStoryFlag.ContinueMap)) {
            mGreedBag.Add(mpItemManager.createItem(EItemID.OwariPerfume, null, false));
        }

        // ポケットの準備
        mGreedPocket = new List<Item>(mGreedBag);
        // Each set bit i of mGreedBought marks bag entry i as already bought. For example, a mask
        // of 5 (binary 101) hides entries 0 and 2. The pocket copy shares the Item objects with
        // the bag, so setting id to Invalid on a pocket entry changes the same object seen through
        // mGreedBag.
        if (SaveDataManager.score_data.mGreedBought > 0) {
            for (int i = 0, iEnd = mGreedPocket.Count; i < iEnd; ++i) {
                if ((SaveDataManager.score_data.mGreedBought & (1 << i)) > 0) {
                    mGreedPocket[i].id = EItemID.Invalid;
                }
            }
        }
        // Marked entries are dropped, and the rest are ordered by ascending data id. The sort
        // makes the menu order independent of generation order; bought-bit bookkeeping goes back
        // to mGreedBag instead.
        mGreedPocket.RemoveAll((Item r) => { return r.id == EItemID.Invalid; });
        mGreedPocket.Sort(delegate (Item r, Item l) { return r.data.id - l.data.id; });
    }

    /// <summary>
    /// Teardown when leaving the village, called by both the exit and the secret-dungeon paths. It
    /// empties both shop lists so the next setupVillage starts from an empty bag, hides the scene,
    /// and leaves village mode on Akari.
    /// </summary>
    public void unsetVillage() {
        mpAkari.setCameraProjection(false);
        mGreedBag.Clear();
        mGreedPocket.Clear();
        mpWorld.getUIManager().resetGoldNum();
        disableVillage();
        mpAkari.forgetAll();

        // After forgetAll, every carried item with an id below UnknownItemMax is marked identified
        // again, so items already in the inventory stay known when the dungeon begins.
        for (int i = 0, iEnd = mpAkari.getItemNum(); i < iEnd; ++i) {
            EItemID id = mpAkari.getItem(i).id;
            if (id >= EItemID.UnknownItemMax) { continue; }
            mpAkari.setIdentified(mpAkari.getItem(i).id, true);
        }
        mpAkari.setVillageMode(false);
        // Zeroing the seed and the bought mask makes the next visit draw a new stock with no
        // entries hidden.
        SaveDataManager.score_data.mGreedSeed = 0;
        SaveDataManager.score_data.mGreedBought = 0;
    }

    /// <summary>
    /// Hides the scene without touching any other state, and does nothing if the scene was never
    /// created.
    /// </summary>
    public void disableVillage() {
        if (mVillageBase != null) {
            mVillageBase.SetActive(false);
        }
    }

    /// <summary>
    /// Picks uniformly from the nine daily items, with Milk among them. Because it uses the shared
    /// UnityEngine.Random state, results inside setupGreedBag follow the shop seed, while calls
    /// from the in-dungeon Wanderer follow whatever state the generator has at that time.
    /// </summary>
    private EItemID getDailyUseItem() {
        EItemID[] daily_item = new EItemID[] {
            EItemID.HaramochiPotato,
            EItemID.HandmadePotato,
            EItemID.GumXylitol,
            EItemID.BlackGum,
            EItemID.Milk,
            EItemID.NoukouMilk,
            EItemID.WitchsPerfume,
            EItemID.SpellPerfume,
            EItemID.KemuriPerfume
        };
        return daily_item[UnityEngine.Random.Range(0, daily_item.Length)];
    }

    /// <summary>
    /// Handles the action input at the player's tile. A character runs only when the player's
    /// facing equals the character's mAkariDirec or one of the two directions GameUtil.RotateRight
    /// and GameUtil.RotateLeft give for it. The player is then turned to face exactly mAkariDirec.
    /// </summary>
    public void checkVillageAction(Point2D pos, EDirec10 direc) {
        // Nothing starts while a talk dialogue is open, which keeps a second conversation
        // coroutine from starting on top of the current one.
        if (mpTalkDialogue.isOpened()) { return; }
        foreach (VillageObject it in mVillageObj) {
            if (it.mPosition == pos) {
                if (direc == it.mAkariDirec
                    || direc == GameUtil.RotateRight(it.mAkariDirec)
                    || direc == GameUtil.RotateLeft(it.mAkariDirec)) {
                    Point2D hv = GameUtil.GetHVFromEDirec(it.mAkariDirec);
                    mpAkari.changeDirec(hv.x, hv.y);
                    // Clearing the reservation here means only a choice made in this new
                    // conversation can trigger enterSecretDungeon when it ends.
                    mReservedSecret = 0;
                    switch (it.mType) {
                        case EVillagePeople.Greed: actGreed(); break;
                        case EVillagePeople.Reactor: actReactor(); break;
                        case EVillagePeople.Nickname: actNickname(); break;
                        case EVillagePeople.Wanderer: actWanderer(); break;
                        case EVillagePeople.Gossip: actGossip(); break;
                        case EVillagePeople.Tragedy: actTragedy(); break;
                    }
                    // Stops at the first matching character, so one action starts at most one
                    // conversation.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Needs mExit, which is set in setupVillage, so it must not run before the first setup. Only
    /// an exact tile match triggers the exit dialog; direction is ignored.
    /// </summary>
    public void checkVillageWalk(Point2D pos, EDirec10 direc) {
        if (pos == mExit.mPosition) {
            actExit();
        }
    }

    /// <summary>
    /// Waits for one spoken line: it waits until the dialogue has finished showing text and a touch
    /// is registered. The fixed-update waits on both sides put a physics step between the touch
    /// that ends the wait and whatever the caller does next.
    /// </summary>
    private IEnumerator waitTalk() {
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(() => {
            return (!mpTalkDialogue.isTalking() && mpWorld.getAkari().getTouchInput().isTouched());
        });
        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Same pacing for full scenarios: the coroutine resumes only once the scenario manager reports
    /// it is no longer in a scenario.
    /// </summary>
    private IEnumerator waitScenario() {
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(() => { return !mUI.getScenarioManager().isInScenario(); });
        yield return new WaitForFixedUpdate();
    }

    private void actGreed() {
        StartCoroutine(seq_actGreed());
    }
    /// <summary>
    /// Greed's shop conversation. Dialog freeze is held from start to end: greeting, main menu
    /// (buy, sell, optional reserve, secret, cancel), the chosen action, then one possible badge
    /// event, save, and a possible secret-dungeon entry. Reputation rises by one per purchase or
    /// sale and once on the first meeting.
    /// </summary>
    private IEnumerator seq_actGreed() {
        mpWorld.setDialogFreeze(true);
        mUI.getUIMajoName().invoke(ETalkCharacter.Greed);
        int celebe = SaveDataManager.getReputation(ETalkCharacter.Greed);
        // When the badge reward is pending, it replaces the normal greeting and is marked done
        // here, so the next talk falls back to the tiered greeting.
        if (mIsBadgeReleased) {
            mpTalkDialogue.talk(1, mUI.getMessage(7041), ETalkCharacter.Greed); // フォーマットつき、イベントバッジ報酬
            yield return StartCoroutine(waitTalk());

            mpTalkDialogue.talk(1, mUI.getMessage(7042), ETalkCharacter.Greed); // フォーマットつき、イベントバッジ報酬
            yield return StartCoroutine(waitTalk());
            mpWorld.doneProgress(EStoryFlag.Badge21);
            mIsBadgeReleased = false;
        } else {
            // The greeting tier follows reputation: 0 uses 7000, 1 to 29 uses 7001, 30 to 69 uses
            // 7002, and 70 or more uses 7003.
            mpTalkDialogue.talk(1, mUI.getMessage(celebe == 0 ? 7000 : celebe < 30 ? 7001 : celebe < 70 ? 7002 : 7003),
                    ETalkCharacter.Greed, 0); // フォーマットつき、普遍会話;
            yield return StartCoroutine(waitTalk());
        }
        // On the first meeting, reputation is raised to 1 in save data and mirrored in the local
        // celebe, so the later checks in this talk see the raised value.
        if (celebe == 0) {
            SaveDataManager.addReputation(ETalkCharacter.Greed);
            celebe++;
        }
        // The reserve option appears only after Badge31, which this same conversation grants at
        // reputation 30 or more. setupBase gets 5 or 4 so that it matches the number of setupMenu
        // calls below.
        bool keepitem = mpWorld.checkProgress(EStoryFlag.Badge31);
        bool is_secret = celebe >= 70 && SaveDataManager.isOverFloor(3, 0);
        UIAnswers ans = mUI.openAnswers();
        ans.setupBase(keepitem ? 5 : 4);
        ans.setupMenu(mUI.getMessage(7010), EGreedMenu.Buy);
        ans.setupMenu(mUI.getMessage(7011), EGreedMenu.Sell);
        if (keepitem) {
            ans.setupMenu(mUI.getMessage(7012), EGreedMenu.ReserveGoods);
        }
        // Exactly one of the two secret entries is offered. A reputation of 70 or more, together
        // with isOverFloor(3, 0), swaps the direct Secret for a submenu that also offers Secret2.
        if ( !is_secret ) {
            ans.setupMenu(mUI.getMessage(7014), EGreedMenu.Secret); // キー入力
        } else {
            ans.setupMenu(mUI.getMessage(7019), EGreedMenu.SelecSecret); // 選択
        }
        ans.setupMenu(mUI.getMessage(7016), EGreedMenu.Cancel);
        yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
        // The chosen row is turned back into the enum value passed to setupMenu, and that value is
        // compared as an int below.
        int result = ans.getJumpTarget( ans.getSelect() );
        mUI.closeAnswers();
        if (result == (int)EGreedMenu.SelecSecret) {
            // One frame passes between closing the first answer box and opening the next.
            yield return null;
            UIAnswers ans2 = mUI.openAnswers();
            ans2.setupBase(3);
            ans2.setupMenu(mUI.getMessage(7014), EGreedMenu.Secret);
            ans2.setupMenu(mUI.getMessage(7015), EGreedMenu.Secret2);
            ans2.setupMenu(mUI.getMessage(7016), EGreedMenu.Cancel);
            yield return StartCoroutine(mUI.seq_WaitAnswers(ans2));
            result = ans2.getJumpTarget( ans2.getSelect() );
            mUI.closeAnswers();
        }
        if (result == (int)EGreedMenu.Buy) {
            // Buying repeats until the menu is cancelled, which gives a negative last selection.
            // Each loop first closes any open talk and waits until no menu is open before
            // reopening the buy menu on mGreedPocket.
            while (true) {
                if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.BuyItem, mGreedPocket);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() >= 0) {
                    Item item = mGreedPocket[mUI.getLastMenuSelected()];
                    // Only the money check is made; when it fails, the item stays listed and the
                    // loop returns to the menu.
                    if (item.data.price > mpAkari.getMoney()) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7021), ETalkCharacter.Greed); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                    } else {
                        // A successful purchase pays the price, gives the item, refreshes status,
                        // logs the item name, and removes it from the pocket at the selected
                        // index.
                        mpAkari.gainMoney(-item.data.price);
                        mpAkari.addItem(item);
                        mpAkari.adjustStatus();
                        mUI.addLog(mUI.getReplacedMessage(2019, item.data.name));
                        mGreedPocket.RemoveAt(mUI.getLastMenuSelected());
                        // Buying the reserved item clears the reservation, so it is not prepended
                        // again on the next stock.
                        if ((int)item.id == SaveDataManager.score_data.mReservedGoods) {
                            SaveDataManager.score_data.mReservedGoods = -1;
                        }
                        // Marks the first not-yet-marked bag entry with this id as bought. For
                        // example, with Milk at bag indices 1 and 6, the first Milk purchase sets
                        // bit 1 and the second sets bit 6. This keeps the pocket rebuilt by
                        // setupGreedBag consistent within the same stay.
                        for (int i = 0, iEnd = mGreedBag.Count; i < iEnd; ++i) {
                            if (mGreedBag[i].id == item.id && (SaveDataManager.score_data.mGreedBought & (1 << i)) == 0) {
                                SaveDataManager.score_data.mGreedBought |= (1 << i);
                                break;
                            }
                        }
                        mpWorld.getAudio().playSE(ESeID.Cashing);
                        mpTalkDialogue.talk(1, mUI.getMessage(7020), ETalkCharacter.Greed); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                        SaveDataManager.addReputation(ETalkCharacter.Greed);
                    }
                } else { break; }
            }
        } else if (result == (int)EGreedMenu.Sell) {
            // Selling also loops until the menu is cancelled. The selected index refers to Akari's
            // inventory, not to the shop lists.
            while (true) {
                if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SellItem);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() >= 0) {
                    Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                    // Items priced 0 cannot be sold. Other items pay half their price with integer
                    // division, so a price of 15 yields 7.
                    if (item.data.price == 0) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7022), ETalkCharacter.Greed); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                    } else {
                        mpAkari.gainMoney(item.data.price / 2);
                        mpAkari.removeItem(mUI.getLastMenuSelected());
                        mpWorld.getAudio().playSE(ESeID.Cashing);
                        mpTalkDialogue.talk(1, mUI.getMessage(7020), ETalkCharacter.Greed, 0); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                        SaveDataManager.addReputation(ETalkCharacter.Greed);
                    }
                } else { break; }
            }
        } else if (result == (int)EGreedMenu.ReserveGoods) {
            // Reserving picks from the current pocket but changes nothing in this visit's stock.
            // The stored id is only read by setupGreedBag on the next visit, where it becomes bag
            // index 0.
            if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
            // 隠しアイテム以外を対象にする
            mUI.openMenu(EMenuMode.BuyItem, mGreedPocket);
            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
            if (mUI.getLastMenuSelected() >= 0) {
                Item item = mGreedPocket[mUI.getLastMenuSelected()];
                SaveDataManager.score_data.mReservedGoods = (int)item.id;
                mpTalkDialogue.talk(1, mUI.getMessage(7004), ETalkCharacter.Greed); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            }
        } else if (result == (int)EGreedMenu.Cancel) {
        } else if (result == (int)EGreedMenu.Secret) { // 売却済み商品
            // The upper bound is exclusive, so three message ids are possible, or four once
            // reputation is above 50.
            mpTalkDialogue.talk(1,
                mUI.getMessage(UnityEngine.Random.Range(7030, celebe > 50 ? 7034 : 7033)),
                ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
        }
        else if (result == (int)EGreedMenu.Secret2) { // 隠し部屋
            // Secret2 leads to askSecretDungeon, which may set mReservedSecret for the final step
            // of this coroutine.
            mpTalkDialogue.talk(1, mUI.getMessage(7049), ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7050), ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            yield return StartCoroutine(askSecretDungeon(ETalkCharacter.Greed));
        }
        // 称号アイテム：アミノ☆メラメラ
        if (!mpWorld.checkProgress(EStoryFlag.Badge12) && celebe > 0) {
            // At most one badge event runs per talk. Badge12 comes first, and on a later talk
            // Badge31 follows once reputation reaches 30; Badge31 in turn unlocks the reserve
            // option.
            mpTalkDialogue.talk(1, mUI.getMessage(7040), ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpAkari.addItemByEvent(EItemID.UnknownItemMax);
            mpWorld.doneProgress(EStoryFlag.Badge12);
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge31) && celebe >= 30) { // 称号アイテム：オワリ商品
            mpTalkDialogue.talk(1, mUI.getMessage(7045), ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7046), ETalkCharacter.Greed); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpWorld.doneProgress(EStoryFlag.Badge31);
        }
        // The order matters: the dialogue is closed, the freeze released and data saved before the
        // reserved secret dungeon is entered, so the save reflects this talk's purchases and
        // reputation.
        if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
        mpWorld.setDialogFreeze(false);
        mpWorld.saveData(true);
        if (mReservedSecret > 0) { StartCoroutine(enterSecretDungeon()); }
    }

    private void actReactor() {
        StartCoroutine(seq_actReactor());
    }
    /// <summary>
    /// Reactor's conversation. It has a tiered greeting, a first-meeting bump to reputation 1, then
    /// a menu for combining spells, a fixed explanation, quest-like item trades that raise
    /// reputation in steps, and a secret-dungeon option. Every path, including the goto exits,
    /// reaches L_END, where a one-time badge event runs before cleanup.
    /// </summary>
    private IEnumerator seq_actReactor() {
        mpWorld.setDialogFreeze(true);
        mUI.getUIMajoName().invoke(ETalkCharacter.Reactor);
        int celebe = SaveDataManager.getReputation(ETalkCharacter.Reactor);
        // わかったの
        mpTalkDialogue.talk(1, mUI.getMessage(celebe == 0 ? 7100 : celebe < 30 ? 7102 : celebe < 70 ? 7103 : 7104),
                ETalkCharacter.Reactor); // フォーマットつき
        yield return StartCoroutine(waitTalk());
        if (celebe == 0) { // 教えてもらえるの？
            mpTalkDialogue.talk(1, mUI.getMessage(7101), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            SaveDataManager.addReputation(ETalkCharacter.Reactor);
            celebe++;
        }
        // 選択肢
        bool is_secret = mpWorld.checkProgress(EStoryFlag.Secret12)
            && celebe >= 50 && SaveDataManager.isOverFloor(3, 0);
        UIAnswers ans = mUI.openAnswers();
        ans.setupBase(is_secret ? 5 : 4);
        ans.setupMenu(mUI.getMessage(7110), EReactorMenu.Enhance);  // 魔法を組み合わせます
        ans.setupMenu(mUI.getMessage(7111), EReactorMenu.CheckSB);  // 魔法石を詳しく見せてください
        ans.setupMenu(mUI.getMessage(7112), EReactorMenu.EnhanceSB);  // 魔法石を改造してください
        if (is_secret) {
            ans.setupMenu(mUI.getMessage(7114), EReactorMenu.Secret);  // 光る魔法石をエコエコ
        }
        ans.setupMenu(mUI.getMessage(7113), EReactorMenu.Cancel);   // やっぱりいらない
        // Below reputation 30, combining costs 10 money. The price is shown on the option here,
        // checked before the combine starts, and deducted only after a creation is confirmed.
        if (celebe < 30) {
            ans.setPrice(mUI, (int)EReactorMenu.Enhance, 10);
        }
        yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
        int result = ans.getJumpTarget( ans.getSelect() );
        mUI.closeAnswers();
        if (result == (int)EReactorMenu.Enhance) {
            if (celebe < 30 && mpAkari.getMoney() < 10) {
                mpTalkDialogue.talk(1, mUI.getMessage(7167), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            } else {
                // Two spells are picked in turn from Akari's spell list. Cancelling either menu
                // jumps to L_END with nothing changed.
                Magic A = null;
                Magic B = null;

                mpTalkDialogue.talk(1, mUI.getMessage(7160), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                mpTalkDialogue.close();
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectMagic);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                A = mpAkari.getMagic(mUI.getLastMenuSelected());

                mpTalkDialogue.talk(1, mUI.getMessage(7161), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                mpTalkDialogue.close();
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectMagic);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                B = mpAkari.getMagic(mUI.getLastMenuSelected());

                // A pair with equal name, power and MP cost is refused. So is any pair containing
                // a static spell as judged by Magic.IsStatic.
                if (A.mName == B.mName && A.mPower == B.mPower && A.mUseMP == B.mUseMP) {
                    mpTalkDialogue.talk(1, mUI.getMessage(7162), ETalkCharacter.Reactor); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                    mpTalkDialogue.close();
                } else if (Magic.IsStatic(A.mName) || Magic.IsStatic(B.mName)) {
                    mpTalkDialogue.talk(1, mUI.getMessage(7168), ETalkCharacter.Reactor); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                    mpTalkDialogue.close();
                } else {
                    EItemID catalyst = EItemID.Invalid;
                    int catalyst_index = -1;
                    bool has_extra = false;
                    // The catalyst step appears only when some carried item has the Combine
                    // effect. Without one, or when that menu is cancelled, combineMagic receives
                    // EItemID.Invalid and no item is consumed.
                    for (int i = 0; i < mpAkari.getItemNum(); ++i) {
                        if (mpAkari.getItem(i).data.effect00 == EItemEffect.Combine) {
                            has_extra = true;
                            break;
                        }
                    }
                    if (has_extra) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7163), ETalkCharacter.Reactor); // フォーマットつき
                        yield return StartCoroutine(waitTalk());

                        mpTalkDialogue.close();
                        yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                        List<Item> catalyst_list = new List<Item>();
                        for (int i = 0; i < mpAkari.getItemNum(); ++i) {
                            if (mpAkari.getItem(i).data.effect00 == EItemEffect.Combine) {
                                catalyst_list.Add(mpAkari.getItem(i));
                            }
                        }
                        mUI.openMenu(EMenuMode.SelectItem, catalyst_list);
                        yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                        if (mUI.getLastMenuSelected() >= 0) {
                            // The inventory is searched for the chosen id; if several carried
                            // items share it, the last match's index is kept for removal.
                            EItemID target = catalyst_list[mUI.getLastMenuSelected()].id;
                            for (int i = 0; i < mpAkari.getItemNum(); ++i) {
                                if (mpAkari.getItem(i).id == target) {
                                    catalyst_index = i;
                                    catalyst = mpAkari.getItem(catalyst_index).id;
                                }
                            }
                        }
                    }

                    mpTalkDialogue.talk(1, mUI.getMessage(7164), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());

                    mpTalkDialogue.close();
                    // The result is previewed against A before confirming, and nothing is consumed
                    // unless option 0 is chosen.
                    Magic C = mpWorld.getMagicManager().getGenerator().combineMagic(A, B, catalyst);
                    mUI.openDescription(C, -1, A);
                    ans = mUI.openAnswers();
                    ans.setupBase(2);
                    ans.setPos(new Vector3(0, 448, 0));
                    ans.setupMenu(mUI.getMessage(7165), 0); // 創生する
                    ans.setupMenu(mUI.getMessage(7166), 1); // やめておく
                    yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
                    result = ans.getJumpTarget( ans.getSelect() );
                    mUI.closeAnswers();
                    mUI.closeDescription();
                    if (result == 0) {
                        // Turning the effect object off and on twice, half a second apart,
                        // re-enables it twice before it is finally hidden, with a charge sound
                        // each time.
                        mVillageReactor.SetActive(false);
                        mVillageReactor.SetActive(true);
                        mpWorld.getAudio().playSE(ESeID.MagicCharge);
                        yield return new WaitForSeconds(0.5f);
                        mVillageReactor.SetActive(false);
                        mVillageReactor.SetActive(true);
                        mpWorld.getAudio().playSE(ESeID.MagicCharge);
                        yield return new WaitForSeconds(0.5f);
                        mVillageReactor.SetActive(false);
                        mpWorld.getAudio().playSE(ESeID.MagicCreate);
                        // Both source spells are dropped and the catalyst, if any, is removed by
                        // the index found earlier. The new spell is handed over as a magicite item
                        // whose display name is set to the spell name.
                        mpAkari.dropMagic(A);
                        mpAkari.dropMagic(B);
                        if (catalyst_index >= 0) {
                            mpAkari.removeItem(catalyst_index);
                        }
                        Item item = mpItemManager.createItem(ItemManager.GetMagiciteFromElemental(C.mElemental), C, false);
                        item.data.name = C.mName;
                        mpAkari.addItemByEvent(item);
                        // 実験の印象上書き
                        if (celebe < 30) { mpAkari.gainMoney(-10); }
                        // Reputation rises after a combine only below 20 or at 30 and above. For
                        // example, 25 gives no gain, while 15 or 35 gives +1. The 10-money fee is
                        // charged only below 30.
                        if (celebe < 10
                            || (10 <= celebe && celebe < 20)
                            || (30 <= celebe)) {
                            SaveDataManager.addReputation(ETalkCharacter.Reactor);
                        }
                    }
                }
            }
        } else if (result == (int)EReactorMenu.CheckSB) {
            // Shows the seven fixed messages 7150 to 7156 in sequence.
            for (int m_id = 7150; m_id <= 7156; ++m_id) {
                mpTalkDialogue.talk(1, mUI.getMessage(m_id), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            }
        } else if (result == (int)EReactorMenu.EnhanceSB) {
            // The Niboshi-to-Bone exchange is checked first, and only when Wanderer reputation is
            // exactly 10. It consumes the Niboshi found by findItem and gives Bone, which
            // Wanderer's Recover step at reputation below 20 then accepts.
            if (SaveDataManager.getReputation(ETalkCharacter.Wanderer) == 10
                && mpAkari.hasItem(EItemID.Niboshi)) { // 煮干 -> 干しササカマ
                mpTalkDialogue.talk(1, mUI.getMessage(7148), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                mVillageReactor.SetActive(false);
                mVillageReactor.SetActive(true);
                mpWorld.getAudio().playSE(ESeID.MagicCharge);
                yield return new WaitForSeconds(0.5f);
                mVillageReactor.SetActive(false);
                mVillageReactor.SetActive(true);
                mpWorld.getAudio().playSE(ESeID.MagicCharge);
                yield return new WaitForSeconds(0.5f);
                mVillageReactor.SetActive(false);

                int i = mpAkari.findItem(EItemID.Niboshi);
                if (i >= 0) { mpAkari.removeItem(i); }
                mpAkari.addItemByEvent(EItemID.Bone);
            } else if (1 < celebe && celebe < 10) {
                mpTalkDialogue.talk(1, mUI.getMessage(7130), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                mpTalkDialogue.talk(1, mUI.getMessage(7131), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectItem);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                if (ItemManager.IsMagicMagicite(item.id)) {
                    if (item.magic != null
                        && (item.magic.mElemental == EElemental.Fire || item.magic.mElemental2 == EElemental.Fire)
                        ) { // ナガレ√の名残
                        mpAkari.removeItem(mUI.getLastMenuSelected());
                        mpTalkDialogue.talk(1, mUI.getMessage(7132), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                        mpTalkDialogue.talk(1, mUI.getMessage(7133), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                        SaveDataManager.setReputation(ETalkCharacter.Reactor, 10);
                    }
                    else {
                        mpTalkDialogue.talk(1, mUI.getMessage(7140), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                    }
                }
                else {
                    mpTalkDialogue.talk(1, mUI.getMessage(7140), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());
                }
            } else if (20 <= celebe && celebe < 30
                && SaveDataManager.isOverFloor(1, 15)) {
                // Tier for reputation 20 to 29 after isOverFloor(1, 15): a magicite with bomb
                // graphic or Bomb special and power of at least 30 is consumed and sets reputation
                // to 30.
                mpTalkDialogue.talk(1, mUI.getMessage(7135), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                mpTalkDialogue.talk(1, mUI.getMessage(7136), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectItem);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                if (ItemManager.IsMagicMagicite(item.id)) {
                    if (item.magic != null
                        && (item.magic.mGraphic == EGraphicType.Bomb || item.magic.hasSpecial(ESpecial.Bomb))
                        && item.magic.mPower >= 30) { // ハイエロファントの青
                        mpAkari.removeItem(mUI.getLastMenuSelected());
                        mpTalkDialogue.talk(1, mUI.getMessage(7137), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                        mpTalkDialogue.talk(1, mUI.getMessage(7138), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                        mpTalkDialogue.talk(1, mUI.getMessage(7139), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                        SaveDataManager.setReputation(ETalkCharacter.Reactor, 30);
                    } else {
                        mpTalkDialogue.talk(1, mUI.getMessage(7140), ETalkCharacter.Reactor);
                        yield return StartCoroutine(waitTalk());
                    }
                } else {
                    mpTalkDialogue.talk(1, mUI.getMessage(7140), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());
                }
            } else if (40 <= celebe && SaveDataManager.isOverFloor(3, 10)
                && !mpWorld.checkProgress(EStoryFlag.Secret12)) { // ダイヤクレバスZⅠ
                // Tier for reputation 40 and above after isOverFloor(3, 10), offered until
                // Secret12 is done. A magicite with basic element Fire and power of at least 50 is
                // consumed and sets Secret12, which unlocks the Secret menu option.
                mpTalkDialogue.talk(1, mUI.getMessage(7141), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                mpTalkDialogue.talk(1, mUI.getMessage(7142), ETalkCharacter.Reactor); // フォーマットつき
                yield return StartCoroutine(waitTalk());

                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectItem);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                if (ItemManager.IsMagicMagicite(item.id)
                    && item.magic != null && item.magic.hasBasicElement(EBasicElemental.Fire) && item.magic.mPower >= 50) {
                    mpAkari.removeItem(mUI.getLastMenuSelected());
                    mpTalkDialogue.talk(1, mUI.getMessage(7143), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());
                    mpTalkDialogue.talk(1, mUI.getMessage(7144), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());
                    mpWorld.doneProgress(EStoryFlag.Secret12);
                } else {
                    mpTalkDialogue.talk(1, mUI.getMessage(7145), ETalkCharacter.Reactor);
                    yield return StartCoroutine(waitTalk());
                }
            } else {
                // 隠し部屋に案内しがち
                mpTalkDialogue.talk(1,
                    mUI.getMessage(UnityEngine.Random.Range(7120, celebe >= 50 ? 7124 : 7123)),
                    ETalkCharacter.Reactor); // フォーマットつき
                // Falls back to a random line from 7120 to 7122, or to 7123 as well once
                // reputation is 50 or more.
                yield return StartCoroutine(waitTalk());
            }
        } else if (result == (int)EReactorMenu.Secret) {
            mpTalkDialogue.talk(1, mUI.getMessage(7146), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7147), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            yield return StartCoroutine(askSecretDungeon(ETalkCharacter.Reactor));
        }
        // Every branch lands here, including the goto exits from cancelled menus. Badge22 is
        // granted once with the AmplifyBadge item.
        L_END:
        if (!mpWorld.checkProgress(EStoryFlag.Badge22) && celebe > 0) {
            mpTalkDialogue.talk(1, mUI.getMessage(7169), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7170), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7171), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpTalkDialogue.talk(1, mUI.getMessage(7172), ETalkCharacter.Reactor); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            mpAkari.addItemByEvent(EItemID.AmplifyBadge);
            mpWorld.doneProgress(EStoryFlag.Badge22);
        }
        // The menu inventory state is reset before cleanup; the other conversations skip this
        // step.
        mUI.resetLastMenuInventory();
        if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
        mpWorld.setDialogFreeze(false);
        mpWorld.saveData(true);
        if (mReservedSecret > 0) { StartCoroutine(enterSecretDungeon()); }
    }

    private void actNickname() {
        StartCoroutine(seq_actNickName());
    }
    /// <summary>
    /// Nickname's conversation: a tiered greeting, then Forget (discard a spell for reputation and
    /// periodic rewards), Evolve (turn a spell into a magicite for 100 money, offered from
    /// reputation 10), Affinity chat, and a secret-dungeon option from reputation 50.
    /// </summary>
    private IEnumerator seq_actNickName() {
        mpWorld.setDialogFreeze(true);
        mUI.getUIMajoName().invoke(ETalkCharacter.Nickname);
        int celebe = SaveDataManager.getReputation(ETalkCharacter.Nickname);
        mpTalkDialogue.talk(1,
                mUI.getMessage(celebe == 0 ? 7200 : celebe < 10 ? 7201 : celebe < 50 ? 7202 : 7203),
                ETalkCharacter.Nickname, 0); // フォーマットつき
        yield return StartCoroutine(waitTalk());
        // The first meeting sets reputation to 1 directly, but the local celebe stays 0. The rest
        // of this talk therefore uses the first-meeting menu without Evolve.
        if (celebe == 0) { 
            SaveDataManager.setReputation(ETalkCharacter.Nickname, 1);
        }
        bool is_secret = celebe >= 50 && SaveDataManager.isOverFloor(3, 0);
        UIAnswers ans = mUI.openAnswers();
        // The option count must match the setupMenu calls below: 3 below reputation 10, 4 from 10,
        // and 5 when the secret option is also offered.
        ans.setupBase(celebe >= 10 ? (is_secret ? 5 : 4) : 3);
        ans.setupMenu(mUI.getMessage(7210), ENickNameMenu.Forget);
        if (celebe >= 10) {
            ans.setupMenu(mUI.getMessage(7211), ENickNameMenu.Evolve);
            ans.setPrice(mUI, (int)ENickNameMenu.Evolve, 100);
        }
        ans.setupMenu(mUI.getMessage(7212), ENickNameMenu.Affinity);
        if (is_secret) {
            ans.setupMenu(mUI.getMessage(7214), ENickNameMenu.Secret);
        }
        ans.setupMenu(mUI.getMessage(7213), ENickNameMenu.Cancel);
        yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
        int result = ans.getJumpTarget(ans.getSelect());
        mUI.closeAnswers();
        if (result == (int)ENickNameMenu.Forget) {
            mpTalkDialogue.close();
            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
            mUI.openMenu(EMenuMode.SelectMagic);
            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
            if (mUI.getLastMenuSelected() >= 0) {
                Magic magic = mpAkari.getMagic(mUI.getLastMenuSelected());
                // Static spells cannot be forgotten. Spells above level 1 need a second
                // confirmation, and answering 1 jumps to L_END without dropping the spell.
                if (Magic.IsStatic(magic.mName)) {
                    mpTalkDialogue.talk(1, mUI.getMessage(7225), ETalkCharacter.Nickname); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                } else {
                    if (magic.mLevel > 1) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7227), ETalkCharacter.Nickname); // フォーマットつき
                        yield return StartCoroutine(waitTalk());

                        UIAnswers ans2 = mUI.openAnswers();
                        ans2.setupBase(2);
                        ans2.setupMenu(mUI.getMessage(7228), 0);
                        ans2.setupMenu(mUI.getMessage(7229), 1);
                        yield return StartCoroutine(mUI.seq_WaitAnswers(ans2));
                        result = ans2.getJumpTarget(ans2.getSelect());
                        mUI.closeAnswers();
                        if (result == 1) { goto L_END; }
                    }

                    // The spell is dropped by the same menu index that was read above. The menu
                    // must therefore not be reopened in between, or the index could refer to
                    // another spell.
                    mpAkari.dropMagic(mUI.getLastMenuSelected());
                    mpTalkDialogue.talk(1, mUI.getMessage(7220), ETalkCharacter.Nickname); // フォーマットつき

                    yield return StartCoroutine(waitTalk());
                    SaveDataManager.addReputation(ETalkCharacter.Nickname);
                    SaveDataManager.score_data.mThrowMagics++;
                    // The counter is saved data and increments once per forgotten spell. A
                    // remainder of 1 after dividing by 3 grants a NonameMagicite on the 1st, 4th,
                    // 7th and later throws in that pattern.
                    if (SaveDataManager.score_data.mThrowMagics % 3 == 1) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7221), ETalkCharacter.Nickname); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                        mpAkari.addItemByEvent(EItemID.NonameMagicite);
                    }
                    // The Badge23 check uses the freshly added reputation from save data, not the
                    // local celebe, so the throw that brings reputation to 10 triggers it.
                    if (!mpWorld.checkProgress(EStoryFlag.Badge23) && SaveDataManager.getReputation(ETalkCharacter.Nickname) >= 10) { // 称号：「酔狂な求道者」入手
                        mpTalkDialogue.talk(1, mUI.getMessage(7222), ETalkCharacter.Nickname); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                        mpWorld.doneProgress(EStoryFlag.Badge23);
                    }
                }
            }
        } else if (result == (int)ENickNameMenu.Evolve) {
            // The money check comes before the spell menu, and the 100 is charged only after the
            // magicite is handed over. Cancelling or picking a null or static spell jumps to L_END
            // free of charge.
            if (mpAkari.getMoney() < 100) {
                mpTalkDialogue.talk(1, mUI.getMessage(7226), ETalkCharacter.Nickname); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            } else {
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                mUI.openMenu(EMenuMode.SelectMagic);
                yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                if (mUI.getLastMenuSelected() >= 0) {
                    Magic magic = mpAkari.getMagic(mUI.getLastMenuSelected());
                    if (magic == null || Magic.IsStatic(magic.mName)) { goto L_END; }
                     
                    mpAkari.dropMagic(mUI.getLastMenuSelected());
                    mpTalkDialogue.talk(1, mUI.getMessage(7224), ETalkCharacter.Nickname); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                    // The dropped spell object is reused as the magic of the new magicite, with
                    // its element choosing the item id.
                    Item item = mpItemManager.createItem(ItemManager.GetMagiciteFromElemental(magic.mElemental), magic, false);
                    mpAkari.addItemByEvent(item);
                    mpAkari.gainMoney(-100);
                    mpWorld.getAudio().playSE(ESeID.MagicCreate);
                }
            }
        } else if (result == (int)ENickNameMenu.Affinity) {
            if (mNickNameMP > 0) {
                mpTalkDialogue.talk(1, mUI.getMessage(UnityEngine.Random.Range(7230, 7242)), ETalkCharacter.Nickname); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                --mNickNameMP;
            } else {
                mpTalkDialogue.talk(1, mUI.getMessage(7223), ETalkCharacter.Nickname); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            }
        } else if (result == (int)ENickNameMenu.Secret) {
            mpTalkDialogue.talk(1, mUI.getMessage(7295), ETalkCharacter.Nickname); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            yield return StartCoroutine(askSecretDungeon(ETalkCharacter.Nickname));
        }
        L_END:
        if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
        mpWorld.setDialogFreeze(false);
        mpWorld.saveData(true);
        if (mReservedSecret > 0) { StartCoroutine(enterSecretDungeon()); }
    }

    private void actWanderer() {
        StartCoroutine(seq_actWanderer());
    }
    /// <summary>
    /// Wanderer's conversation runs a reputation chain: 0 scenario, 1 gift, 2 a perfume trade to
    /// reach 10, then from 10 a menu of deposit, staged Recover trades that set reputation to 20,
    /// 30, 40 and 100, and a secret option at 100. Reputations 3 to 9 match no branch and end the
    /// talk silently.
    /// </summary>
    private IEnumerator seq_actWanderer() {
        mpWorld.setDialogFreeze(true);
        mUI.getUIMajoName().invoke(ETalkCharacter.Wanderer);
        // In dungeons with id 3 or above, the EachDungeon scenario replaces the whole talk once.
        // The yield break skips the L_END cleanup and save below.
        if (mpWorld.getDungeonManager().getDungeonID() >= 3
            && !mpWorld.checkProgress(EStoryFlag.EachDungeon)) {
            mUI.getScenarioManager().beginScenario(EScenarioID.Dungeon04Begin, EStoryFlag.EachDungeon);
            yield return StartCoroutine(waitScenario());
            yield break;
        } else {
            int celebe = SaveDataManager.getReputation(ETalkCharacter.Wanderer);
            if (celebe == 0) { // 入手直後のイベント
                mUI.getScenarioManager().beginScenario(EScenarioID.VillageWanderer, EStoryFlag.Invalid);
                yield return StartCoroutine(waitScenario());
                SaveDataManager.addReputation(ETalkCharacter.Wanderer);
            }
            else if (celebe == 1) { // アイテム入手
                mpTalkDialogue.talk(1, mUI.getMessage(7303), ETalkCharacter.Wanderer, 0); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                mpAkari.addItemByEvent(EItemID.ShugyouCross);
                SaveDataManager.addReputation(ETalkCharacter.Wanderer);
            } else if (celebe == 2) {
                mpTalkDialogue.talk(1, mUI.getMessage(7304), ETalkCharacter.Wanderer, 0); // フォーマットつき
                yield return StartCoroutine(waitTalk());
                // Without a SleepPerfume in the inventory, the talk ends after its line. With one,
                // only selecting that exact item advances reputation to 10; any other pick does
                // nothing.
                if (mpAkari.hasItem(EItemID.SleepPerfume)) {
                    yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                    mUI.openMenu(EMenuMode.SelectItem);
                    yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                    if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                    Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                    if (item.id == EItemID.SleepPerfume) {
                        mpAkari.removeItem(mUI.getLastMenuSelected());
                        mpTalkDialogue.talk(1, mUI.getMessage(7305), ETalkCharacter.Wanderer);
                        yield return StartCoroutine(waitTalk());

                        // 永遠に生涯を終える夜のお話を始めます
                        mpTalkDialogue.talk(1, mUI.getMessage(7310), ETalkCharacter.Wanderer);
                        yield return StartCoroutine(waitTalk());

                        mpTalkDialogue.talk(1, mUI.getMessage(7311), ETalkCharacter.Wanderer);
                        yield return StartCoroutine(waitTalk());
                        SaveDataManager.setReputation(ETalkCharacter.Wanderer, 10);
                    }
                }
            } else if (10 <= celebe) {
                // setupBase matches the menu rows: 4 with the secret option at reputation 100,
                // otherwise 3.
                UIAnswers ans = mUI.openAnswers();
                ans.setupBase(celebe >= 100 ? 4 : 3);
                ans.setupMenu(mUI.getMessage(7300), EWandererMenu.Deposit);
                ans.setupMenu(mUI.getMessage(7301), EWandererMenu.Recover);
                if (celebe >= 100) {
                    ans.setupMenu(mUI.getMessage(7306), EWandererMenu.Secret); // キー入力
                }
                ans.setupMenu(mUI.getMessage(7302), EWandererMenu.GoAway);
                yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
                int result = ans.getJumpTarget(ans.getSelect());
                mUI.closeAnswers();
                if (result == (int)EWandererMenu.Deposit) {
                    // Only one item can be stored at a time. A nonzero mDepositItem means a
                    // deposit is pending until the in-dungeon Wanderer returns it and resets the
                    // value to 0.
                    if (SaveDataManager.score_data.mDepositItem > 0) {
                        mpTalkDialogue.talk(1, mUI.getMessage(7360), ETalkCharacter.Wanderer); // フォーマットつき
                        yield return StartCoroutine(waitTalk());
                    } else {
                        mpTalkDialogue.talk(1, mUI.getMessage(7333), ETalkCharacter.Wanderer); // フォーマットつき
                        yield return StartCoroutine(waitTalk());

                        yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                        mUI.openMenu(EMenuMode.SelectItem);
                        yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                        if (mUI.getLastMenuSelected() < 0) { goto L_END; }
                        Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                        // Magicites are refused. Other items are removed and their id is saved,
                        // and reputation rises only between 40 and 79.
                        if (ItemManager.IsMagicMagicite(item.id)) {
                            mpTalkDialogue.talk(1, mUI.getMessage(7334), ETalkCharacter.Wanderer); // フォーマットつき
                            yield return StartCoroutine(waitTalk());
                        } else {
                            mpAkari.removeItem(mUI.getLastMenuSelected());
                            SaveDataManager.score_data.mDepositItem = (int)item.id;
                            // なにか最初のイベントさ
                            mpTalkDialogue.talk(1, mUI.getMessage(7335), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                            if (40 <= celebe && celebe < 80) {
                                SaveDataManager.addReputation(ETalkCharacter.Wanderer);
                            }
                        }
                    }
                } else if (result == (int)EWandererMenu.Recover) {
                    // Recover is a chain gated by reputation and, from 20 upward, by isOverFloor
                    // progress. Each stage consumes one specific kind of item and sets reputation
                    // to the next threshold, so the stages must be done in order.
                    if (celebe < 20) {
                        // アイテムをちょうだい
                        mpTalkDialogue.talk(1, mUI.getMessage(7312), ETalkCharacter.Wanderer);
                        yield return StartCoroutine(waitTalk());
                        // Bone (obtainable from Reactor) is exchanged for SoulBadge and reputation
                        // 20. Carrying Niboshi instead only gives hint lines, and neither item is
                        // otherwise required.
                        if (mpAkari.hasItem(EItemID.Bone)) { // BONE -> ササカマ
                            int i = mpAkari.findItem(EItemID.Bone);
                            if (i >= 0) {
                                mpAkari.removeItem(i);
                            }
                            mpTalkDialogue.talk(1, mUI.getMessage(7317), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                            mpTalkDialogue.talk(1, mUI.getMessage(7318), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                            mpAkari.addItemByEvent(EItemID.SoulBadge);
                            SaveDataManager.setReputation(ETalkCharacter.Wanderer, 20);
                        } else if (mpAkari.hasItem(EItemID.Niboshi)) {
                            mpTalkDialogue.talk(1, mUI.getMessage(7315), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                            mpTalkDialogue.talk(1, mUI.getMessage(7316), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                        } else {
                            mpTalkDialogue.talk(1, mUI.getMessage(7313), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                            mpTalkDialogue.talk(1, mUI.getMessage(7314), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                        }
                    } else if (celebe < 30) {
                        if (SaveDataManager.isOverFloor(1, 25)) {
                            // アイテムをもっとちょうだい
                            mpTalkDialogue.talk(1, mUI.getMessage(7320), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());

                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            mUI.openMenu(EMenuMode.SelectItem);
                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            if (mUI.getLastMenuSelected() >= 0) {
                                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                                // A magicite with the Boost special advances to 30 and gives
                                // MujihiCross. Other picks end without a line, and the cancel
                                // message appears only when the menu is cancelled.
                                if (ItemManager.IsMagicMagicite(item.id) && item.magic != null
                                    && item.magic.hasSpecial(ESpecial.Boost)) {
                                    mpAkari.removeItem(mUI.getLastMenuSelected());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7322), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7323), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpAkari.addItemByEvent(EItemID.MujihiCross);
                                    SaveDataManager.setReputation(ETalkCharacter.Wanderer, 30);
                                }
                            } else {
                                mpTalkDialogue.talk(1, mUI.getMessage(7321), ETalkCharacter.Wanderer);
                                yield return StartCoroutine(waitTalk());
                            }
                        } else {
                            mpTalkDialogue.talk(1, mUI.getMessage(7319), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                        }
                    } else if (celebe < 40) {
                        if (SaveDataManager.isOverFloor(2, 0)) {
                            // おいしいアイテムを
                            mpTalkDialogue.talk(1, mUI.getMessage(7324), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());

                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            mUI.openMenu(EMenuMode.SelectItem);
                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            if (mUI.getLastMenuSelected() >= 0) {
                                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                                // The spell name is compared with message 9017 from the UI text,
                                // so this check depends on the localized message matching the
                                // generated spell name.
                                if (ItemManager.IsMagicMagicite(item.id) && item.magic != null
                                    && item.magic.mName == mpWorld.getUIManager().getMessage(9017)) { // サルサ
                                    mpAkari.removeItem(mUI.getLastMenuSelected());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7327), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7328), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7329), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpAkari.addItemByEvent(EItemID.SoumatoBadge);
                                    SaveDataManager.setReputation(ETalkCharacter.Wanderer, 40);
                                }
                            } else {
                                mpTalkDialogue.talk(1, mUI.getMessage(7325), ETalkCharacter.Wanderer);
                                yield return StartCoroutine(waitTalk());
                                mpTalkDialogue.talk(1, mUI.getMessage(7326), ETalkCharacter.Wanderer);
                                yield return StartCoroutine(waitTalk());
                            }
                        } else {
                            mpTalkDialogue.talk(1, mUI.getMessage(7319), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                        }
                    } else if (celebe < 100) {
                        if (SaveDataManager.isOverFloor(3, 0)) {
                            // 口止め料
                            mpTalkDialogue.talk(1, mUI.getMessage(7330), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());

                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            mUI.openMenu(EMenuMode.SelectItem);
                            yield return new WaitUntil(() => { return !mUI.isMenuOpen(); });
                            if (mUI.getLastMenuSelected() >= 0) {
                                Item item = mpAkari.getItem(mUI.getLastMenuSelected());
                                // Handing over OwariPerfume, which Greed's shop stocks once
                                // ContinueMap is set, raises reputation to 100 and unlocks the
                                // secret option.
                                if (item.id == EItemID.OwariPerfume) {
                                    mpAkari.removeItem(mUI.getLastMenuSelected());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7331), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    mpTalkDialogue.talk(1, mUI.getMessage(7332), ETalkCharacter.Wanderer);
                                    yield return StartCoroutine(waitTalk());
                                    SaveDataManager.setReputation(ETalkCharacter.Wanderer, 100);
                                }
                            }
                        } else {
                            mpTalkDialogue.talk(1, mUI.getMessage(7319), ETalkCharacter.Wanderer);
                            yield return StartCoroutine(waitTalk());
                        }
                    } else {
                        mpTalkDialogue.talk(1, mUI.getMessage(7319), ETalkCharacter.Wanderer);
                        yield return StartCoroutine(waitTalk());
                    }
                } else if (result == (int)EWandererMenu.Secret) {
                    mpTalkDialogue.talk(1, mUI.getMessage(7370), ETalkCharacter.Wanderer); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                    mpTalkDialogue.talk(1, mUI.getMessage(7371), ETalkCharacter.Wanderer); // フォーマットつき
                    yield return StartCoroutine(waitTalk());
                    yield return StartCoroutine(askSecretDungeon(ETalkCharacter.Wanderer));
                }
            }
        }
        L_END:
        if (mpTalkDialogue.isOpened()) { mpTalkDialogue.close(); }
        mpWorld.setDialogFreeze(false);
        mpWorld.saveData(true);
        if (mReservedSecret > 0) { StartCoroutine(enterSecretDungeon()); }
    }

    /// <summary>
    /// Entry for meeting the Wanderer inside a dungeon. On EventFloor00 it plays the Wanderer04
    /// scenario once; otherwise it refreshes mpAkari, since village setup may not have run in this
    /// session, and starts the gift talk.
    /// </summary>
    public void actDungeonWanderer() {
        if (mpWorld.getDungeonManager().getCurrentFloorInfo().FloorType == EFloorType.EventFloor00
            && !mpWorld.checkProgress(EStoryFlag.Wanderer04)) {
            mUI.getScenarioManager().beginScenario(EScenarioID.Dungeon03F20, EStoryFlag.Wanderer04);
        } else {
            mpAkari = mpWorld.getAkari();
            StartCoroutine(seq_actDungeonWanderer());
        }
    }

    private IEnumerator seq_actDungeonWanderer() {
        mpWorld.setDialogFreeze(true);
        mUI.getUIMajoName().invoke(ETalkCharacter.Wanderer);
        // The first meeting after a reset returns any deposited item, clears the deposit slot and
        // gives three random daily items. Then the flag is set, so later meetings only draw a line
        // from 7339 to 7341.
        if (mDungeonWandererFlag == 0) {
            mpTalkDialogue.talk(1, mUI.getMessage(7336), ETalkCharacter.Wanderer); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            if (SaveDataManager.score_data.mDepositItem > 0) {
                mpTalkDialogue.talk(1, mUI.getMessage(7337), ETalkCharacter.Wanderer);
                yield return StartCoroutine(waitTalk());
                mpAkari.addItemByEvent((EItemID)SaveDataManager.score_data.mDepositItem);
                SaveDataManager.score_data.mDepositItem = 0;
            } else {
                mpTalkDialogue.talk(1, mUI.getMessage(7338), ETalkCharacter.Wanderer); // フォーマットつき
                yield return StartCoroutine(waitTalk());
            }
            mpAkari.addItemByEvent(getDailyUseItem());
            mpAkari.addItemByEvent(getDailyUseItem());
            mpAkari.addItemByEvent(getDailyUseItem());
            mDungeonWandererFlag = 1;
        } else {
            mpTalkDialogue.talk(1, mUI.getMessage(UnityEngine.Random.Range(7339, 7342)), ETalkCharacter.Wanderer);
            yield return StartCoroutine(waitTalk());
        }
        mpTalkDialogue.close();
        // The half-second delay before releasing the dialog freeze keeps the closing dialogue and
        // input apart. Nothing is saved here, unlike the village talks.
        yield return new WaitForSeconds(0.5f);
        mpWorld.setDialogFreeze(false);
    }

    /// <summary>
    /// Lets the next in-dungeon meeting hand out the gifts again; it is called from outside this
    /// class.
    /// </summary>
    public void resetDungeonWanderer() {
        mDungeonWandererFlag = 0;
    }

    private void actGossip() {
        StartCoroutine(seq_actGossip());
    }
    /// <summary>
    /// Gossip's talk runs without a dialog freeze and without a secret-dungeon check. Every call
    /// ends by adding one reputation and saving, whichever branch ran.
    /// </summary>
    private IEnumerator seq_actGossip() {
        mUI.getUIMajoName().invoke(ETalkCharacter.Gossip);
        int celebe = SaveDataManager.getReputation(ETalkCharacter.Gossip);
        // Reputation 0 plays the introduction scenario; the reputation gain at the end moves later
        // talks past it.
        if (celebe == 0) {
            mUI.getScenarioManager().beginScenario(EScenarioID.VillageGossip, EStoryFlag.Invalid);
            yield return StartCoroutine(waitScenario());
        } else if (mGossipTalked == 0) {
            if (SaveDataManager.getReputation(ETalkCharacter.Wanderer) == 30) {
                mUI.getScenarioManager().talkSingle(1, mUI.getMessage(7488), ETalkCharacter.Gossip);
            } else {
                mUI.getScenarioManager().talkSingle(1, mUI.getMessage(7400), ETalkCharacter.Gossip);
            }
            ++mGossipTalked;
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge24)) {
            // The summon-spell rewards come one per talk, in badge order 24 to 30, each gated by
            // deeper isOverFloor progress. A reward whose floor gate is not yet met blocks the
            // later ones, because the chain is checked top-down.
            yield return StartCoroutine(
                    giveSummonMagic(7480, 9010, EStoryFlag.Badge24)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge25) 
            && SaveDataManager.isOverFloor(1, 10)) {
            yield return StartCoroutine(
                giveSummonMagic(7481, 9011, EStoryFlag.Badge25)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge26) 
            && SaveDataManager.isOverFloor(1, 20)) {
            yield return StartCoroutine(
                giveSummonMagic(7482, 9012, EStoryFlag.Badge26)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge27) 
            && SaveDataManager.isOverFloor(2, 0)) {
            yield return StartCoroutine(
                giveSummonMagic(7483, 9013, EStoryFlag.Badge27)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge28) 
            && SaveDataManager.isOverFloor(2, 20)) {
            yield return StartCoroutine(
                giveSummonMagic(7484, 9014, EStoryFlag.Badge28)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge29) 
            && SaveDataManager.isOverFloor(2, 40)) {
            yield return StartCoroutine(
                giveSummonMagic(7485, 9015, EStoryFlag.Badge29)
            );
        } else if (!mpWorld.checkProgress(EStoryFlag.Badge30) 
            && SaveDataManager.isOverFloor(3, 0)) {
            mpTalkDialogue.talk(1, mUI.getMessage(7486), ETalkCharacter.Gossip, -1); // フォーマットつき
            yield return StartCoroutine(waitTalk());
            yield return StartCoroutine(
                giveSummonMagic(7487, 9016, EStoryFlag.Badge30)
            );
        } else {
            Point2D message_range;
            // Post-increment: talk_count is the value before this talk. The value 1, the first
            // general chat after the opening line, always uses the dungeon-specific range, and
            // otherwise Util.ODDS100(20) decides.
            int talk_count = mGossipTalked++;
            if (talk_count == 1 || Util.ODDS100(20)) {
                message_range = new Point2D(7450,
                        mpWorld.getDungeonManager().getDungeonID() == 1 ? 7455 : 7460); // ダンジョン別
            } else {
                message_range = new Point2D(7401, 7436);
            }
            // Range gets the inclusive end plus 1 because the int upper bound is exclusive. For
            // example, 7401 to 7436 gives 36 possible lines, and the dungeon range covers 7450 to
            // 7455 in dungeon 1, otherwise 7450 to 7460.
            mUI.getScenarioManager().talkSingle(1,
                mUI.getMessage(UnityEngine.Random.Range(message_range.x, message_range.y + 1)), ETalkCharacter.Gossip, -1);
        }
        SaveDataManager.addReputation(ETalkCharacter.Gossip);
        mpWorld.saveData(true);
    }

    /// <summary>
    /// Speaks message_id, generates a spell from the name in message magicname_id, gives it as a
    /// magicite of matching element, and marks flag done. The flag is what moves seq_actGossip past
    /// this reward.
    /// </summary>
    private IEnumerator giveSummonMagic(int message_id, int magicname_id, ulong flag) {
        mUI.getScenarioManager().talkSingle(1, mUI.getMessage(message_id), ETalkCharacter.Gossip); // フォーマットつき
        yield return StartCoroutine(waitTalk());
        Magic magic = mpWorld.getMagicManager().getGenerator().generateFromName(mUI.getMessage(magicname_id));
        Item item = mpItemManager.createItem(ItemManager.GetMagiciteFromElemental(magic.mElemental), magic, false);
        mpAkari.addItemByEvent(item);
        mpWorld.doneProgress(flag);
    }

    private void actTragedy() {
        StartCoroutine(seq_actTragedy());
    }
    /// <summary>
    /// Plays the Tragedy scenario on every talk and saves afterward; no reputation or flag is
    /// changed here.
    /// </summary>
    private IEnumerator seq_actTragedy() {
        mUI.getUIMajoName().invoke(ETalkCharacter.TragedyT);
        mUI.getScenarioManager().beginScenario(EScenarioID.VillageTragedy, EStoryFlag.Invalid);
        yield return StartCoroutine(waitScenario());
        mpWorld.saveData(true);
    }


    private void actExit() {
        StartCoroutine(seq_actExit());
    }
    /// <summary>
    /// Opens the floor-select dialog. A positive chosen number leaves the village via unsetVillage
    /// and enters that floor; 0 or below just releases the freeze and stays.
    /// </summary>
    private IEnumerator seq_actExit() {
        mpWorld.setDialogFreeze(true);
        mUI.getDialogManager().openDialog(EDialogType.DialogFloor, EDialogNumber.FloorSelect,
            mUI.getMessage(2102)); // フォーマットつき
        yield return new WaitUntil(() => { return !mUI.getDialogManager().isOpened(); });
        if ( mUI.getDialogManager().getLastNumber() > 0 ) {
            unsetVillage();
            mpWorld.getAudio().stopBGM();
            mpWorld.getDungeonManager().enterNextFloor(mUI.getDialogManager().getLastNumber(), true);
        } else {
            mpWorld.setDialogFreeze(false);
        }
    }

    /// <summary>
    /// Loops until the player either accepts, which reserves a sub-dungeon chosen by the asking
    /// character, or declines. The hint option shows five dialogs, 7610 to 7614, one at a time, and
    /// then returns to the same three-way question.
    /// </summary>
    private IEnumerator askSecretDungeon(ETalkCharacter chara) {
        while (true) {
            UIAnswers ans = mUI.openAnswers();
            ans.setupBase(3);
            ans.setupMenu(mUI.getMessage(7600), 0);
            ans.setupMenu(mUI.getMessage(7601), 1);
            ans.setupMenu(mUI.getMessage(7602), 2);
            yield return StartCoroutine(mUI.seq_WaitAnswers(ans));
            int result = ans.getJumpTarget( ans.getSelect() );
            mUI.closeAnswers();
            if (result == 0) {
                int id;
                // Reactor, Greed, Wanderer and Nickname each map to their own sub-dungeon, and any
                // other character gets OneShotKitchen.
                if (chara == ETalkCharacter.Reactor) id = (int)EMySubDungeonList.DiamondCrevasse;
                else if (chara == ETalkCharacter.Greed) id = (int)EMySubDungeonList.HollowInside;
                else if (chara == ETalkCharacter.Wanderer) id = (int)EMySubDungeonList.PersonZero;
                else if (chara == ETalkCharacter.Nickname) id = (int)EMySubDungeonList.ChineseVap;
                else id = (int)EMySubDungeonList.OneShotKitchen;
                reserveSecretDungeon(id);
                yield break;
            }
            else if (result == 1) {
                for (int m_id = 7610; m_id <= 7614; ++m_id) {
                    mWaitFlag = true;
                    // Each hint waits on mWaitFlag. The flag is set just before opening, and
                    // callBackHint clears it when the dialog closes, so hints never overlap.
                    mUI.getDialogManager().openDialog(EDialogType.DialogOK, EDialogNumber.SecretDungeonHint,
                        mUI.getMessage(m_id), callBackHint, false);
                    yield return new WaitUntil(() => { return !mWaitFlag; });
                }
            }
            else if (result == 2) {
                yield break;
            }
        }
    }

    /// <summary>
    /// Only records the id. Entering happens at the end of the calling conversation, after its
    /// dialogue is closed and data saved.
    /// </summary>
    private void reserveSecretDungeon(int dungeon_id) {
        mReservedSecret = dungeon_id;
    }

    /// <summary>
    /// Dialog callback for the secret-dungeon hints; the result and id are ignored, and only the
    /// wait is released.
    /// </summary>
    public void callBackHint(EDialogResult result, int dialogID) {
        mWaitFlag = false;
    }

    /// <summary>
    /// Leaves the village for the reserved sub-dungeon. The sub-dungeon data is created before
    /// unsetVillage, which also zeroes the shop seed and bought mask. The fade runs for 1.6 seconds
    /// before the dungeon is switched and restarted, and MP is then refilled and the magic slots
    /// adjusted.
    /// </summary>
    private IEnumerator enterSecretDungeon() {
        mpWorld.createSubData(mReservedSecret);
        mpWorld.setDialogFreeze(true);
        unsetVillage();
        mpWorld.getAudio().stopBGM();
        mpWorld.getUIManager().playAnimation(UIAnimID.SimpleFadeIn, false);
        yield return new WaitForSeconds(1.6f);
        mpWorld.getDungeonManager().setNewDungeon(mReservedSecret);
        mpWorld.getDungeonManager().restartDungeon(false, true);
        // MP is refilled after restartDungeon, through a fresh getAkari lookup, so the value set
        // here applies after the restart.
        mpWorld.getAkari().getStatus().MP = mpWorld.getAkari().getStatus().MaxMP;
        mpWorld.getAkari().adjustMagicSlot();
    }
}
