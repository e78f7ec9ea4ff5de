/*
 * Switches between the Title, Dungeon and Ending scenes by loading them additively, one at a time,
 * behind a fader run by the Master component on the same GameObject. Each enter method starts
 * seq_enterScene, which waits for any load already in progress, starts the fade, unloads the
 * tracked scene and loads the new one asynchronously. It ends the fade once loading is done.
 * mCurrentScene records which scene to unload next and is Loading while a load runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SequenceLoader : MonoBehaviour
{
    private ESceneID mCurrentScene = ESceneID.Invalid;
    private Master mpMaster;
    private bool mIsLoading = false;

    //-----------------------------------------------------------
    private void Awake()
    {
        mpMaster = GetComponent<Master>();
    }

    //-----------------------------------------------------------
    public void enterTitle()
    {
        StartCoroutine(seq_enterScene(ESceneID.Title));
    }

    //-----------------------------------------------------------
    public void enterDungeon()
    {
        StartCoroutine(seq_enterScene(ESceneID.Dungeon));
    }

    //-----------------------------------------------------------
    public void enterEnding()
    {
        StartCoroutine(seq_enterScene(ESceneID.Ending, true));
    }

    //-----------------------------------------------------------
    private IEnumerator seq_enterScene(ESceneID id, bool no_fader = false /*プログラム側からの暗転が必要ならば*/)
    {
        // 前のシーンの読み込み中はその完了を待つ
        while (mIsLoading) { yield return null; }
        // Set after the wait, so overlapping calls load in the order they get past the loop.
        mIsLoading = true;
        // Ending passes true for no_fader; Title and Dungeon pass false.
        mpMaster.beginSceneFader(no_fader /*フェードBGMも鳴らさない*/);
        yield return new WaitForSeconds(1f /*FadeInTime*/);

        unloadCurrentScene();

        // Marks the load as in progress until the requested scene is known to be loaded.
        mCurrentScene = ESceneID.Loading;

        // シーンの開始時にフェードインを外すとシーンの生成前に画面が表示されてしまう（コルーチンを使っても同じことだった）
        // 従ってフェードをシーンの中に入れておいて、シーンの完了とともにフェードインするようにすれば、うまく動いた
        // タイトル画面の表示も不自然になく抑えられる
        var request = SceneManager.LoadSceneAsync(getSceneName(id), LoadSceneMode.Additive);

        while (request.isDone == false) {
            yield return new WaitForEndOfFrame();
        }
        // Recorded only after isDone, so the next switch unloads this scene.
        mCurrentScene = id;

        mpMaster.endSceneFader();
        mIsLoading = false;
    }

    //-----------------------------------------------------------
    private void unloadCurrentScene()
    {
        // Invalid only before the first load, so nothing is unloaded then.
        if (mCurrentScene != ESceneID.Invalid) {
            SceneManager.UnloadScene(getSceneName(mCurrentScene));
        }
    }

    //-----------------------------------------------------------
    private string getSceneName(ESceneID scene)
    {
        switch (scene) {
            case ESceneID.Title:    return "Title_m";
            case ESceneID.Dungeon:  return "Dungeon_m";
            case ESceneID.Ending:   return "Ending_m";
            // Any id without its own case, such as Loading or Invalid, maps to "Title".
            default:                return "Title";
        }
    }
}
