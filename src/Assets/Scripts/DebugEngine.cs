/*
 * Collects debug text in a buffer that a lazily created singleton copies to an on-screen Text each
 * fixed update. It also wraps Unity's console logging with assert, warning and report helpers.
 * Static entry points reach the instance through mInstance, which builds the controller object and
 * loads the canvas prefab on first access. The compiler removes calls to methods marked
 * Conditional unless ENGINE_AVAILABLE is defined, so their arguments are not evaluated either.
 * Each draw pass or Clear empties the buffer and releases the console lock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using System.Diagnostics;

#pragma warning disable 618

public class DebugEngine : MonoBehaviour
{
    //設定その他の項目
    //iOSなどではすべてのログを出すためパフォーマンスが危惧される
    //そのためデバッグエンジン上すべてのデバッグログを
    //画面に表示するという処理を切り替えておくと個々の端末で遊んで
    //テストするのに都合がいい。が毎回コードを書き換えるのが面倒なので、
    //これを切り替えるためのスイッチとして、
    //「ENGINE_AVAILABLE」というものを用意した。(以下、デバッグエンジンが有効な状態にある場合の意味。)
    //これがセットされていた場合、デバッグエンジンは有効になり、
    //そうでない場合は、非アクティブ(そのような処理は呼ばれるが関係ない)してしたのと等しくなる。

    //これは処理の棲み分けを考えると、デバッグエンジン1つに
    //上の処理をまとめておくべきだと考えられるが、
    //他の作業との拡張性を考えるとあまり都合がよくない。
    //なので、-> プロジェクトのビルド設定を開き、
    //「Scripting Define Symbols」に「ENGINE_AVAILABLE」を追加するとよい。	

    private const string stringDebugSymbol = "ENGINE_AVAILABLE";

    /// <summary>
    /// Checked by addLog, clear and lockConsoleImpl, which return at once while it is false.
    /// </summary>
    public static bool mIsAvailable = true;

    public static bool isAvailable()
    {
        return mIsAvailable;
    }

    //----------

    private bool mLockConsole = false;
    private static DebugEngine sInstance;
    public static DebugEngine mInstance
    {
        get
        {
            // Unity's bool conversion also treats a destroyed instance as missing, so a new
            // controller is built in that case too.
            if (!sInstance)
            {
                GameObject engine = new GameObject("_DebugEngineController");
                // AddComponent runs Awake on the new component right away, before the prefab below
                // is loaded.
                sInstance = engine.AddComponent<DebugEngine>();

                GameObject prefab = Resources.Load("_DebugCanvas") as GameObject;
                if (prefab)
                {
                    GameObject obj = GameObject.Instantiate(prefab);
                    if (obj)
                    {
                        mDebugConsoleText = Util.GetComponentSafe<Text>(obj.transform, "DebugConsole");
                    }
                    // シーン切り替え時に消さない
                    DontDestroyOnLoad(engine);
                    obj.transform.SetParent(engine.transform);
                }
            }

            return sInstance;
        }
    }

    void Awake()
    {
        // Clearing the flag here makes the next check return, so the draw coroutine does not start
        // and later addLog, clear and lockConsoleImpl calls return early.
        mIsAvailable = false;
        if (!mIsAvailable) return;
        StartCoroutine(seq_DrawConsole());
    }

    IEnumerator seq_DrawConsole()
    {
        bool isActive = true;
        while (true)
        {
            yield return new WaitForFixedUpdate();

            if (Input.GetKeyDown(KeyCode.P))
            {
                // XOR with true flips activeSelf, so each press of P toggles the console text on
                // or off.
                mDebugConsoleText.gameObject.SetActive(mDebugConsoleText.gameObject.activeSelf ^ isActive);
            }

            // The text shows only messages logged since the previous fixed update, because clear
            // empties the buffer and unlocks the console after each copy.
            mDebugConsoleText.text = mBuffer;
            clear();
        }
    }

    //テキスト描画のためのキャンバスとテキストなど
    //通常はインスペクタでアタッチしているがロード時に
    //リソースからロードし生成するように、この処理もPrefab化しやすく
    //デバッグエンジン処理単独でコードを移動できるように変更
    private static Text mDebugConsoleText;
    //書き込みバッファ
    private string mBuffer = string.Empty;

    //コンソールにログを書き
    //どの条件に引っ掛かってログを出したかを一覧できる
    [Conditional(stringDebugSymbol)]
    public static void Log(string message)
    {
        mInstance.addLog(message);
    }

    [Conditional(stringDebugSymbol)]
    public static void SetConsoleColor(Color color)
    {
        mInstance.setConsoleColor(color);
    }

    [Conditional(stringDebugSymbol)]
    public static void Clear()
    {
        mInstance.clear();
    }

    void addLog(string message)
    {
        // While SetLockConsole holds the lock, messages are dropped until the next clear.
        if (!mIsAvailable || mLockConsole) return;
        mBuffer += (message + "\n");
    }

    void setConsoleColor(Color color)
    {
        mDebugConsoleText.color = color;
    }

    void clear()
    {
        if (!mIsAvailable) return;
        mLockConsole = false;
        mBuffer = string.Empty;
    }

    void lockConsoleImpl(bool backscreen)
    {
        if (!mIsAvailable) return;
        mLockConsole = true;
    }

    public static void SetLockConsole(bool backscreen = false)
    {
        mInstance.lockConsoleImpl(backscreen);
    }

    [Conditional(stringDebugSymbol)]
    public static void ASSERT(bool condition, string message = "")
    {
        if (!condition)
        {
            UnityEngine.Debug.LogError(message);
            // Debug.Break pauses the editor; outside debug builds the error is only logged.
            if (!UnityEngine.Debug.isDebugBuild) return;
            UnityEngine.Debug.Break();
        }
    }

    /// <summary>
    /// Returns the condition, so callers can write if (WARNING(x, msg)) and go on only when it
    /// holds.
    /// </summary>
    public static bool WARNING(bool condition, string message = "")
    {
        if (!condition)
        {
            UnityEngine.Debug.LogWarning(message);
        }
        return condition;
    }

    public static bool WARNING(string message = "")
    {
        UnityEngine.Debug.LogWarning(message);
        return true;
    }

    [Conditional(stringDebugSymbol)]
    public static void REPORT(string message = "")
    {
        UnityEngine.Debug.Log(message);
    }

    [Conditional(stringDebugSymbol)]
    public static void REPORT(string message, params object[] args)
    {
        // For REPORT("v=", 1, 2) the logged text is "v=1, 2, ", with each argument followed by a
        // comma and a space.
        StringBuilder builder = new StringBuilder(message);
        foreach (object item in args)
        {
            builder.Append(item.ToString());
            builder.Append(", ");
        }
        UnityEngine.Debug.Log(builder.ToString());
    }

    /// <summary>
    /// Has no Conditional attribute, so it logs in every build.
    /// </summary>
    public static void SYS_REPORT(string message = "")
    {
        UnityEngine.Debug.Log(message);
    }
}
