/*
 * Persistent root object that survives scene loads. At startup it loads the config, sets the
 * language and hands control to the title through SequenceLoader. It also owns scene transitions,
 * playing master UI animations and toggling a black fader, while mIsFaded keeps begin and end
 * calls paired.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// シーケンス全体を管理するクラス
public class Master : MonoBehaviour
{
    SequenceLoader mSequenceLoader;
    UIAnimManager mMasterUI;
    GameObject mFaderBlack;
    SequenceData mSequenceData;

    public const float cSceneFaderSpeed = 1.0f; // phase / sec

    /// <summary>
    /// Starts true, so beginSceneFader does nothing until endSceneFader has run once.
    /// </summary>
    private bool mIsFaded = true;

    public SequenceLoader getLoader() { return mSequenceLoader; }

    public SequenceData getSequenceData() { return mSequenceData; }

    // start前
    void Awake()
    {
        mSequenceLoader = GetComponent<SequenceLoader>();
        mMasterUI = Util.GetComponentSafe<UIAnimManager>(transform, "MasterUI");
        mFaderBlack = GameObject.Find("FaderBlack");
        mSequenceData = SequenceData.GetInstance();
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
    }

    // Initialize
    void Start()
    {
        // セーブとかコンフィグデータの読み込み
        SaveDataManager.loadConfigData();
        // The language is set from the config before enterTitle runs.
        mSequenceData.setLanguage((ELanguage)SaveDataManager.config_data.mLanguage);

        mSequenceLoader.enterTitle();
    }

    // トランジションを開始する
    public void beginSceneFader(bool no_screen = false)
    {
        if (!mIsFaded)
        {
            mMasterUI.play(10000, true);
            // With no_screen the animation still plays but the black screen stays hidden.
            mFaderBlack.SetActive(!no_screen);
            mIsFaded = true;
        }
    }

    // トランジションを切る
    public void endSceneFader()
    {
        if (mIsFaded)
        {
            mMasterUI.play(10001, true);
            mIsFaded = false;
        }
    }
};
