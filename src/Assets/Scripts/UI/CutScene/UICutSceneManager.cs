/*
 * Runs a full-screen cut-scene layer. Awake finds the root canvas, the white backdrop and the
 * scene image by name, and Start hides the backdrop and the image. A caller must call loadSprite
 * for an index before showSprite uses it, because showSprite reads the sprite cache directly.
 * hideSprite clears what is on screen, and unloadAll releases the cached sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UICutSceneManager : MonoBehaviour {
    private Transform mCutSceneRoot;
	private Canvas mCutSceneCanvas;

	private GameObject             	mWhiteBack;
	private UIAnimatedImageEX      	mSceneImage;

	/// <summary>
	/// Sprites cached by cut-scene index; showSprite throws KeyNotFoundException for an index that
	/// was never loaded.
	/// </summary>
	private Dictionary<int, Sprite> mLoadedSprite = new Dictionary<int, Sprite>();
	
	public UICutSceneManager() {

	}

    public Transform getCutSceneRoot()
    {
        return mCutSceneRoot;
    }

    private void Awake() {
        // GameObject.Find returns null when no active object has that name, so a missing
        // "UICutScene" object throws here at Awake.
        mCutSceneRoot = GameObject.Find("UICutScene").transform;
		mCutSceneCanvas = mCutSceneRoot.GetComponent<Canvas>();

		mWhiteBack = GameObject.Find("WhiteBack");
        mSceneImage = new UIAnimatedImageEX(Util.GetComponentSafe<Transform>("SceneImage"));
    }

    private void Start() {
		mWhiteBack.SetActive(false);
        mSceneImage.setActive(false);
    }

	/// <summary>
	/// スプライトを読み込む。
	/// </summary>
	public void loadSprite(int index) {
		// The index is formatted to two digits, e.g. 3 gives "CutScene/CS_03"; a missing resource
		// is stored as null, and loading an index again replaces the entry.
		Sprite sprite = Resources.Load<Sprite>(string.Format("CutScene/CS_{0:00}", index));
		mLoadedSprite[index] = sprite;
	}
	/// <summary>
	/// 全てのスプライトを開放してメモリを解放する。
	/// </summary>
	public void unloadAll() {
		mLoadedSprite.Clear();
		// The dictionary is cleared first so that it no longer references the sprites and
		// UnloadUnusedAssets can free them.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// スプライトを表示する。
	/// </summary>
	public void showSprite(int index, ECutSceneAnimType type) {
        // 画面表示をオンにする
        mWhiteBack.SetActive(true);
        mSceneImage.setActive(true);
		mSceneImage.setSprite(mLoadedSprite[index]);
		mSceneImage.snap();
        // Any type other than FadeIn or Impact stays Invalid, so the sprite shows at once with no
        // animation.
        var anim_id = UIAnimID.Invalid;
        switch(type) {
        case ECutSceneAnimType.FadeIn: anim_id = UIAnimID.CSFadeIn; break;
        case ECutSceneAnimType.Impact: anim_id = UIAnimID.CSImpact; break;
        }
        if(anim_id != UIAnimID.Invalid) {
            // アニメーション再生
            mSceneImage.play(anim_id, false);
        }
    }

    public void showWhiteBack() {
        mWhiteBack.SetActive(true);
    }
    
    /// <summary>
    /// スプライト表示をクリアする。
    /// </summary>
    public void hideSprite() {
        // 画面表示をオフにする
        mWhiteBack.SetActive(false);
        mSceneImage.setSprite(null);
        mSceneImage.setActive(false);
    }

    public void setCutSceneCover(bool cover_2D) {
        // true raises the canvas to sorting order 12, above canvases ordered below it; false drops
        // it to 8.
        mCutSceneCanvas.sortingOrder = (cover_2D)? 12: 8;
    }
}
