/*
 * Loads scripted talk rows from a CSV text asset and plays them as coroutine sequences that drive
 * dialogue, camera moves, hints, multiple-choice answers and numbered world events. load indexes
 * BEGIN rows by their Value so beginScenario can find the start row, and JUMP rows so an answer
 * can move execution to another row. seq_Scenario walks rows in order until FINISH or the end of
 * the list, and blocking steps wait on the shared mWaitFlag, which helper coroutines and the
 * dialog callback clear. While a sequence runs, the world is dialog-frozen and mIsInScenario is
 * true. At the end it unfreezes, reports pending progress and saves, unless events 35 or 13 turned
 * the unfreeze or the save off. init must run before any sequence starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scenario : MonoBehaviour
{
    /// <summary>
    /// Instantiated by event 0: pfIntroScreen goes under the UI root as mScenarioObj[0], and
    /// pfTragedy goes into the field as mScenarioObj[1].
    /// </summary>
    public GameObject pfTragedy = null;
    public GameObject pfIntroScreen = null;
    World mpWorld = null;
    UIManager mpUIManager = null;
    UITalkDialogue mpTalkDialogue = null;
    /// <summary>
    /// Rows in file order; each row's ID equals its index here, so the indices stored in
    /// mBeginIDList and mJumpList address this list directly.
    /// </summary>
    List<TalkData> mTalkDataList = new List<TalkData>();
    /// <summary>
    /// Key is a BEGIN row's Value (the int of an EScenarioID) and value is that row's index; if two
    /// rows share a Value, the later one wins.
    /// </summary>
    Dictionary<int, int> mBeginIDList = new Dictionary<int, int>();
    /// <summary>
    /// Key is a JUMP row's Value, which answers return as jump targets; value is that row's index.
    /// </summary>
    Dictionary<int, int> mJumpList = new Dictionary<int, int>();
    /// <summary>
    /// Holds the long camera pan started by event 1 so that event 2 can stop it.
    /// </summary>
    Coroutine mLastCoroutine = null;
    List<GameObject> mScenarioObj = new List<GameObject>();
    /// <summary>
    /// Progress value reported to the world when a sequence ends; 0 means nothing to report.
    /// beginScenario and beginHint both overwrite it, so a second start replaces a pending value.
    /// </summary>
    ulong mCompleteProgress = 0;
    /// <summary>
    /// Jump target returned by the last answer menu; seq_Scenario looks it up in mJumpList.
    /// </summary>
    int mLastSelect = 0;
    bool mIsInScenario = false;
    /// <summary>
    /// Blocking flag: steps set it true and then wait until waitDecide, callBackHint,
    /// seq_selectAnswer, waitScoreDecide or seq_NewDungeon set it false.
    /// </summary>
    bool mWaitFlag = false;
    /// <summary>
    /// Both flags are reset at the start of each seq_Scenario run; event 13 sets the first and
    /// event 35 sets the second.
    /// </summary>
    bool mDisableSaveFlag = false;
    bool mDisableUnfreezeFlag = false;

    public bool isInScenario()
    {
        return mIsInScenario;
    }

    /// <summary>
    /// UIManager must be on the same GameObject, because the world and talk dialogue references are
    /// fetched through it before load runs.
    /// </summary>
    public void init()
    {
        mpUIManager = GetComponent<UIManager>();
        mpWorld = mpUIManager.getWorld();
        mpTalkDialogue = mpUIManager.getTalkDialogue();
        load();
    }

    public void load()
    {
        // Maps enum member names to values so column 0 of the CSV can be matched by text; the loop
        // covers BEGIN up to End exclusive. A name with no match makes the lookup at data.TalkType
        // throw KeyNotFoundException.
        var talktypes = new Dictionary<string, ETalkType>();
        for (var type = ETalkType.BEGIN; type < ETalkType.End; type++) {
            talktypes.Add(type.ToString(), type);
        }

        var chartypes = new Dictionary<string, ETalkCharacter>();
        for (var chara = ETalkCharacter.None; chara < ETalkCharacter.Max; chara++) {
            chartypes.Add(chara.ToString(), chara);
        }
        // An empty character column maps to None, so rows with no speaker still parse.
        chartypes.Add(string.Empty, ETalkCharacter.None);

        var text = Resources.Load("GameData/ScenarioData") as TextAsset;
        // Splits on '\n' only, so any '\r' from CRLF line endings stays at the end of the sixth
        // column.
        var record = text.text.Split('\n').ToList();
        // The first two lines are dropped as header rows before parsing.
        record.RemoveAt(0);
        record.RemoveAt(0);
        var nowid = 0;

        foreach (var r in record) {
            var recs = r.Split(',').ToList();
            // Lines with fewer than six comma fields, such as a blank last line, are skipped and
            // do not consume an ID; any fields after the sixth are ignored.
            if (recs.Count < 6) {
                continue;
            }

            var data = new TalkData();
            // nowid only advances for accepted rows, which keeps ID equal to the row's index in
            // mTalkDataList.
            data.ID          = nowid++;
            data.TalkType    = talktypes[recs[0]];
            data.Side        = Util.SmartParse(recs[1]);
            data.Character   = chartypes[recs[2]];
            data.Emotion     = Util.SmartParse(recs[3]);
            data.MessageID   = Util.SmartParse(recs[4]);
            data.Value       = Util.SmartParse(recs[5]);

            // Example: a BEGIN row with Value 5 stored at index 40 gives mBeginIDList[5] = 40, so
            // beginScenario((EScenarioID)5) starts at row 40.
            if (data.TalkType == ETalkType.BEGIN) {
                mBeginIDList[data.Value] = data.ID;
            } else if (data.TalkType == ETalkType.JUMP) {
                mJumpList[data.Value] = data.ID;
            }
            mTalkDataList.Add(data);
        }
    }

    public void beginScenario(EScenarioID id, ulong progress = 0)
    {
        // An id with no BEGIN row returns quietly, with no freeze and with progress left
        // unchanged.
        if (!mBeginIDList.ContainsKey((int)id)) {
            return;
        }

        mCompleteProgress = progress;
        StartCoroutine(seq_Scenario(mBeginIDList[(int)id]));
    }

    IEnumerator seq_Scenario(int beginid)
    {
        mpWorld.setDialogFreeze(true);
        mIsInScenario = true;
        mDisableSaveFlag   = false;
        mDisableUnfreezeFlag = false;
        // Starts at the BEGIN row itself; BEGIN and JUMP rows match no branch and only cost the
        // one-frame yield at the bottom. Without a FINISH row the loop runs to the end of the
        // list.
        for (int i = beginid; i < mTalkDataList.Count; i++) {
            var data = mTalkDataList[i];
            if (data.TalkType == ETalkType.FINISH) {
                if (mpTalkDialogue.isOpened()) {
                    mpTalkDialogue.close();
                }
                mpUIManager.setAkariFace(ETalkEmotion.Normal);
                break;
            } else if (data.TalkType == ETalkType.TALK) {
                mpTalkDialogue.talk(data.Side, mpUIManager.getMessage(data.MessageID), data.Character, data.Emotion);
                // Blocks until the typed text has finished and the player touches.
                yield return StartCoroutine(waitDecide());
            } else if (data.TalkType == ETalkType.EVENT) {
                // runEvent returns seconds to wait. Events that start a coroutine setting
                // mWaitFlag also block the next WaitUntil, because StartCoroutine runs the body up
                // to its first yield before returning.
                var wait_time = runEvent(data.Value);
                if (wait_time > 0) {
                    yield return new WaitForSeconds(wait_time);
                }
                yield return new WaitUntil(() => !mWaitFlag);
            } else if (data.TalkType == ETalkType.SHAKE) {
                mpWorld.getAkari().shakeCamera(0.2f, 0.5f, false);
            } else if (data.TalkType == ETalkType.WAIT) {
                yield return new WaitForSeconds(data.Value);
            } else if (data.TalkType == ETalkType.CLOSE) {
                mpTalkDialogue.closeAnother();
            } else if (data.TalkType == ETalkType.HINT) {
                mWaitFlag = true;
                // In-scenario hints offset the message id by 100; for example MessageID 5 shows
                // message 105. Value chooses the graphic hint in openHint.
                openHint(data.MessageID + 100, data.Value);
                yield return new WaitUntil(() => !mWaitFlag);
                mpUIManager.finishGraphicHint();
            } else if (data.TalkType == ETalkType.ANSWER) {
                mWaitFlag = true;
                openAnswer(data.Value);
                yield return new WaitUntil(() => !mWaitFlag);
                // i becomes the JUMP row's index, and the loop's i++ then resumes at the row after
                // it. Example: a selection of 101 with mJumpList[101] = 57 continues at row 58. A
                // target with no JUMP row throws.
                i = mJumpList[mLastSelect];
            }

            // Each processed row, including one that jumped, ends with a one-frame yield.
            yield return null;
        }

        if (!mDisableUnfreezeFlag) {
            mpWorld.setDialogFreeze(false);
        }
        mIsInScenario = false;

        // Progress is reported once and then cleared so it is not reported again.
        if (mCompleteProgress > 0) {
            mpWorld.doneProgress(mCompleteProgress);
            mCompleteProgress = 0;
        }

        if (!mDisableSaveFlag) {
            mpWorld.saveData(true);
        }
    }

    /// <summary>
    /// Polls every fixed update until typing is done and a touch is seen, then waits one more fixed
    /// step before clearing mWaitFlag.
    /// </summary>
    IEnumerator waitDecide()
    {
        mWaitFlag = true;
        while (true) {
            if (!mpTalkDialogue.isTalking() && mpWorld.getAkari().getTouchInput().isTouched()) {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();
        mWaitFlag = false;
    }

    /// <summary>
    /// Shows a single hint dialog outside the CSV data; messageid is used as given, with no +100
    /// offset.
    /// </summary>
    public void beginHint(int messageid, int pad_hint = 0, bool usefreeze = true, ulong progress = 0, float delay = 0f)
    {
        mCompleteProgress = progress;
        StartCoroutine(seq_SingleHint(messageid, pad_hint, usefreeze, delay));
    }

    IEnumerator seq_SingleHint(int messageid, int pad_hint, bool usefreeze, float delay)
    {
        if (usefreeze) {
            mpWorld.setDialogFreeze(true);
        }
        // Both flags are set in one assignment; callBackHint clears mWaitFlag when the dialog is
        // dismissed.
        mIsInScenario = mWaitFlag = true;

        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        openHint(messageid, pad_hint);
        yield return new WaitUntil(() => !mWaitFlag);
        mpUIManager.finishGraphicHint();
        mIsInScenario = false;

        // Only unfreezes when this call froze the world. Unlike seq_Scenario, this always saves at
        // the end.
        if (usefreeze) {
            mpWorld.setDialogFreeze(false);
        }

        if (mCompleteProgress > 0) {
            mpWorld.doneProgress(mCompleteProgress);
            mCompleteProgress = 0;
        }

        mpWorld.saveData(true);
    }

    /// <summary>
    /// Runs one hard-coded event by id and returns how many seconds seq_Scenario should wait before
    /// it also waits on mWaitFlag. Ids with no branch do nothing and return 0.
    /// </summary>
    public float runEvent(int eventid)
    {
        var camera_tr = mpWorld.getMainCamera();

        if (eventid == 0) {
            // The order of these two Adds fixes the indices used later: [0] is the intro UI and
            // [1] is the field prefab that seq_IntroFadeInOut00 changes.
            mScenarioObj.Add(Instantiate(pfIntroScreen, mpUIManager.getUIRootCommon(), false));
            mScenarioObj.Add(Instantiate(pfTragedy, new Vector3(25, 0, 33), Quaternion.identity));

            var sceneui_tr = mScenarioObj[0].transform;

            var title_logo_img = Util.GetComponentSafe<Image>(sceneui_tr, "TitleLogo");
            // Uses the logo stored in SequenceData when one is set; otherwise loads the
            // "TitleLogo" sprite for JP, or "TitleLogo_en" for any other language.
            title_logo_img.sprite = mpWorld.getSequenceData().hasTitleLogo() ? mpWorld.getSequenceData().getTitleLogo() : Resources.Load(mpWorld.getLang() == ELanguage.JP ? "TitleLogo" : "TitleLogo_en", typeof(Sprite)) as Sprite;
            title_logo_img.SetNativeSize();

            var mess_text = Util.GetComponentSafe<Text>(sceneui_tr, "Text");
            mess_text.text = mpUIManager.getMessage(1310);

            var pf_tr = mScenarioObj[1].transform;
            pf_tr.Find("stand").gameObject.SetActive(false);
            // The prefab is spawned at (25, 0, 33) and then moved under the field root.
            pf_tr.SetParent(mpWorld.getRootField());

            mpUIManager.setScenarioMode(true);
            mpUIManager.setAkariFace(ETalkEmotion.NoHat);

            mpWorld.getAkari().setNoHatAnim();
            mpWorld.getAkari().setCameraOffset(new Vector3(13f, 0f, 1.5f));
            mpUIManager.disableHUDArrow();
        } else if (eventid == 1) {
            // A 10-second pan of the camera offset from (13, 0, 1.5) to (3.5, 0, 1.5); the
            // scenario only waits 2 s, so the pan continues under the following rows until event 2
            // stops it.
            mLastCoroutine = StartCoroutine(seq_MoveCamera(ETweenType.InOutQuad, camera_tr, new Vector3(13f, 0f, 1.5f), new Vector3(3.5f, 0f, 1.5f), 10f));
            return 2f;
        } else if (eventid == 2) {
            // Relies on event 1 having run first. The new tween starts from the current offset, so
            // the camera continues from wherever the stopped pan left it.
            StopCoroutine(mLastCoroutine);
            StartCoroutine(seq_MoveCamera(ETweenType.OutCube, camera_tr, mpWorld.getAkari().getCameraOffset(), new Vector3(2f, 0f, 1.5f), 2f));
        } else if (eventid == 3) {
            StartCoroutine(seq_IntroFadeInOut00());
            return 0.7f;
        } else if (eventid == 4) {
            StartCoroutine(seq_IntroFadeInOut01());
            return 2.6f;
        } else if (eventid == 5) {
            var fire_ball = new Magic();
            fire_ball.setup(mpUIManager.getMessage(9000), 9, 4, EArea.LINE, EGraphicType.FireBall, EElemental.Fire, 0);
            mpWorld.getAkari().addMagic(fire_ball);
        } else if (eventid == 6) {
            mpUIManager.showHPBottle();
        } else if (eventid == 7) {
            mpUIManager.fadeHPBottle(false, false);
        } else if (eventid == 8) {
            mpWorld.getAkari().addItemByEvent(EItemID.NonameMagicite);
        } else if (eventid == 9) {
            mpWorld.getDungeonManager().setNewDungeon(1);
        } else if (eventid == 10) {
            mpWorld.getDungeonManager().setNewDungeon(2);
        } else if (eventid == 11) {
            StartCoroutine(seq_CreateCupid());
        } else if (eventid == 12) {
            mpWorld.getDungeonManager().setNewDungeon(3);
        } else if (eventid == 13) {
            // Turns off the save at the end of this sequence only; the flag is reset when the next
            // sequence starts.
            mDisableSaveFlag = true;
        } else if (eventid == 30) {
            mpUIManager.setScenarioMode(true);
            mpUIManager.setAkariFace(ETalkEmotion.NoHat);
        } else if (eventid == 31) {
            return openDungeonScore(1);
        } else if (eventid == 32) {
            StartCoroutine(seq_NewDungeon());
            return 5f;
        } else if (eventid == 33) {
            StartCoroutine(seq_NewDungeon(true, true));
            return 3f;
        } else if (eventid == 34) {
            var anywhere_magic = new Magic();
            anywhere_magic.setup(mpUIManager.getMessage(9001), 0, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
            mpWorld.getAkari().addMagic(anywhere_magic);
        } else if (eventid == 35) {
            mpUIManager.setLastMenu(0);
            mpUIManager.openMenu(EMenuMode.Inventory, null, 0);
            // Leaves the world frozen after the sequence ends while the inventory menu is open.
            mDisableUnfreezeFlag = true;
        } else if (eventid == 36) {
            // The flag is set and cleared within this call, so the WaitUntil after it does not
            // block.
            mWaitFlag = true;
            mpWorld.getAudio().stopBGM();
            var master = Util.GetComponentSafe<Master>("_Master");
            if (master) {
                master.getLoader().enterEnding();
            }
            mWaitFlag = false;
        } else if (eventid == 37) {
            return openDungeonScore(2);
        } else if (eventid == 38) {
            return openDungeonScore(0);
        } else if (eventid == 39) {
            mpWorld.getDungeonManager().enterNextFloor(-1, true);
        } else if (eventid == 40) {
            mpWorld.getAkari().setCameraOffsetToMax();
        } else if (eventid == 41) {
            mpWorld.mergeSubData();
            mpWorld.getDungeonManager().setNewDungeon(3);
            // Returns 0, but seq_NewDungeon sets mWaitFlag before its first yield, so seq_Scenario
            // still waits for it to finish.
            StartCoroutine(seq_NewDungeon(true, false));
        }

        return 0f;
    }

    /// <summary>
    /// Each frame t = elapsed / sec, clamped to 1; for sec = 10, 2.5 s in gives t = 0.25. The loop
    /// stops once elapsed reaches sec.
    /// </summary>
    IEnumerator seq_MoveCamera(ETweenType tween_type, Transform camera, Vector3 src, Vector3 dst, float sec)
    {
        var now = Time.time;
        while (now + sec > Time.time) {
            var time = (Time.time - now) / sec;
            if (time > 1f) {
                time = 1f;
            }

            mpWorld.getAkari().setCameraOffset(UITween.TweenVector3(tween_type, ref src, ref dst, time));
            yield return null;
        }
    }

    /// <summary>
    /// Fades in, repositions the character and swaps the field prefab's "lay" child for its "stand"
    /// child while the screen is covered, then fades out after 0.4 s; event 3 waits 0.7 s. Needs
    /// mScenarioObj[1] from event 0.
    /// </summary>
    IEnumerator seq_IntroFadeInOut00()
    {
        mpUIManager.playAnimation(UIAnimID.SimpleFadeIn, false);
        yield return new WaitForSeconds(0.3f);
        mpWorld.getAkari().setPos(new Point2D(24, 33));
        mpWorld.getAkari().setCameraOffset(Vector3.zero);
        mpWorld.getAkari().setNoHatAnim();
        var trans = mScenarioObj[1].transform;
        trans.Find("lay").gameObject.SetActive(false);
        trans.Find("stand").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        mpUIManager.playAnimation(UIAnimID.SimpleFadeOut, false);
    }

    /// <summary>
    /// Runs for 1 + 0.3 + 1 + 0.3 = 2.6 s, matching event 4's return value. It destroys the intro
    /// objects and leaves scenario mode while the screen is faded.
    /// </summary>
    IEnumerator seq_IntroFadeInOut01()
    {
        mpTalkDialogue.closeAnother();
        mpWorld.getCharaManager().getAkari().shakeCamera(0.5f, 2.5f, true);
        mpWorld.getAudio().playSE(ESeID.M_Quake);
        yield return new WaitForSeconds(1f);
        mpUIManager.playAnimation(UIAnimID.SimpleFadeIn, false);
        yield return new WaitForSeconds(0.3f);
        clearScenarioObj();
        mpUIManager.setScenarioMode(false);
        mpUIManager.setAkariFace(ETalkEmotion.Normal);
        mpWorld.getAkari().setStandAnim();
        mpUIManager.resetHUDArrow();
        yield return new WaitForSeconds(1f);
        mpUIManager.playAnimation(UIAnimID.SimpleFadeOut, false);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// After a 0.5 s pause, spawns the enemy and a black smoke effect on the same cell (8, 11).
    /// </summary>
    IEnumerator seq_CreateCupid()
    {
        mpUIManager.invertOnce();
        yield return new WaitForSeconds(0.5f);
        mpWorld.getCharaManager().createEnemy(EEnemyID.Cupid, new Point2D(8, 11));
        mpWorld.getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, new Point2D(8, 11).ToVec3());
        mpWorld.getAudio().playSE(ESeID.Smoke);
    }

    /// <summary>
    /// Holds mWaitFlag for the 1.6 s title card and the dungeon restart; the title uses message
    /// 6143 on stage clear and 6126 otherwise.
    /// </summary>
    IEnumerator seq_NewDungeon(bool is_stageclear = false, bool is_nextdungeon = false)
    {
        mWaitFlag = true;
        mpUIManager.playAnimation(UIAnimID.SimpleFadeIn, false);
        mpUIManager.showSceneTitle(mpUIManager.getMessage(is_stageclear ? 6143 : 6126));
        yield return new WaitForSeconds(1.6f);
        mpUIManager.setScenarioMode(false);
        mpUIManager.setAkariFace(ETalkEmotion.Normal);
        mpUIManager.getCutSceneManager().hideSprite();
        mpUIManager.getCutSceneManager().unloadAll();
        mpUIManager.closeDungeonScore();
        mpWorld.getDungeonManager().restartDungeon(is_stageclear, is_nextdungeon);
        mWaitFlag = false;
    }

    /// <summary>
    /// Covers 2.5 + 2.5 + 1.5 = 6.5 s of fade, title and BGM stop, then returns to the title scene
    /// if a Master object is found.
    /// </summary>
    IEnumerator seq_ThanksforPlay()
    {
        mWaitFlag = true;
        mpUIManager.playAnimation(UIAnimID.SimpleFadeIn, false);
        yield return new WaitForSeconds(2.5f);
        mpUIManager.showSceneTitle(mpUIManager.getMessage(9500));
        yield return new WaitForSeconds(2.5f);
        mpWorld.getAudio().stopBGM();
        yield return new WaitForSeconds(1.5f);
        var master = Util.GetComponentSafe<Master>("_Master");
        if (master) {
            master.getLoader().enterTitle();
        }
        mWaitFlag = false;
    }

    /// <summary>
    /// Any value above 0 is treated as cleared: events 31 (1) and 37 (2) count as cleared, while
    /// event 38 (0) does not. The returned 5.6 s is waited before mWaitFlag.
    /// </summary>
    float openDungeonScore(int is_gamecleared)
    {
        if (mpTalkDialogue.isOpened()) {
            mpTalkDialogue.close();
        }
        mpUIManager.openDungeonScore(is_gamecleared);
        mpUIManager.getCutSceneManager().setCutSceneCover(true);
        StartCoroutine(waitScoreDecide(is_gamecleared > 0));
        return 5.6f;
    }

    /// <summary>
    /// Clears earlier input, then waits for a release whose press y, in position-based coordinates,
    /// lies between 369.2 and 786.8 inclusive.
    /// </summary>
    IEnumerator waitScoreDecide(bool is_cleared = false)
    {
        mWaitFlag = true;
        var touch = mpWorld.getAkari().getTouchInput();
        touch.clearInput();
        while (true) {
            if (touch.isReleased() && touch.getPressPositionBased().y >= 369.2f && touch.getPressPositionBased().y <= 786.8f) {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        // The two-choice menu appears only on a clear while the dungeon id is 0; choice 0 opens a
        // store page in the browser.
        if (is_cleared && mpWorld.getDungeonManager().getDungeonID() == 0) {
            var menus = mpUIManager.openAnswers();
            menus.setupBase(2);
            menus.setupMenu(mpUIManager.getMessage(8300), -1);
            menus.setupMenu(mpUIManager.getMessage(8301), -1);
            yield return StartCoroutine(mpUIManager.seq_WaitAnswers(menus));
            yield return new WaitForSeconds(0.5f);
            var select = menus.getSelect();
            mpUIManager.closeAnswers();
            if (select == 0) {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
            }
        }
        mWaitFlag = false;
    }

    /// <summary>
    /// Opens an OK dialog with id 101 whose callback clears mWaitFlag. hint_id 5, 8, 7 and 6 show
    /// graphic hints 0, 1, 2 and 3; any other value shows none.
    /// </summary>
    void openHint(int message_id, int hint_id)
    {
        mpUIManager.getDialogManager().openDialog(EDialogType.DialogOK, 101, mpUIManager.getMessage(message_id), callBackHint, false);
        if (hint_id > 0) {
            if (hint_id == 5) {
                mpUIManager.invokeGraphicHint(0);
            } else if (hint_id == 8) {
                mpUIManager.invokeGraphicHint(1);
            } else if (hint_id == 7) {
                mpUIManager.invokeGraphicHint(2);
            } else if (hint_id == 6) {
                mpUIManager.invokeGraphicHint(3);
            }
        }
    }

    /// <summary>
    /// Any dialog result releases the wait.
    /// </summary>
    public void callBackHint(EDialogResult result, int dialogID)
    {
        mWaitFlag = false;
    }

    void openAnswer(int answer_id)
    {
        var answers = mpUIManager.openAnswers();
        // Only answer id 99 fills in entries here, with jump targets 100 to 102; any other id
        // opens the answer menu without adding entries.
        if (answer_id == 99) {
            answers.setupBase(3);
            answers.setupMenu("せんたくしＡ", 100);
            answers.setupMenu("選択肢Ｂ", 101);
            answers.setupMenu("せんたくしイイイィィィィッ！！！Ｃ", 102);
        }
        StartCoroutine(seq_selectAnswer(answers));
    }

    IEnumerator seq_selectAnswer(UIAnswers answers)
    {
        yield return StartCoroutine(mpUIManager.seq_WaitAnswers(answers));
        // Turns the selected index into the jump target registered with setupMenu; mWaitFlag is
        // cleared before the menu closes.
        mLastSelect = answers.getJumpTarget(answers.getSelect());
        mWaitFlag = false;
        mpUIManager.closeAnswers();
    }

    void clearScenarioObj()
    {
        // Destroys every spawned object and then empties the list, so later indexed access needs
        // event 0 to run again.
        for (int i =0, len = mScenarioObj.Count; i < len; i++) {
            Destroy(mScenarioObj[i]);
        }
        mScenarioObj.Clear();
    }

    /// <summary>
    /// Shows one line outside the CSV data; the world stays frozen until the player touches and the
    /// dialogue has finished closing. mWaitFlag is not used.
    /// </summary>
    public void talkSingle(int side, string text, ETalkCharacter character = ETalkCharacter.None, int emotion = -1)
    {
        mpUIManager.getWorld().setDialogFreeze(true);
        mpTalkDialogue.talk(side, text, character, emotion);
        StartCoroutine(seq_talkSingle());
    }

    IEnumerator seq_talkSingle()
    {
        mIsInScenario = true;
        // A 0.1 s delay before touches are checked.
        yield return new WaitForSeconds(0.1f);
        while (true) {
            if (!mpTalkDialogue.isTalking() && mpWorld.getAkari().getTouchInput().isTouched()) {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        mpTalkDialogue.close();
        yield return new WaitUntil(() => !mpTalkDialogue.isClosing());
        mpUIManager.getWorld().setDialogFreeze(false);
        mIsInScenario = false;
    }
}
