/*
 * Runs the title screen as a touch-driven text menu whose current page is held in mMenuMode, and
 * each decision moves it between the main, language, save-slot, resolution, graphics, delete and
 * confirm pages. After each change, adjustMenu rebuilds the menu text and row count for the
 * current mode; FixedUpdate then types that text out two characters per tick and animates the fade
 * overlay. Choosing some languages downloads a per-language asset bundle and hands its font, logo
 * and name sprites to the shared sequence data before the logo is reloaded. Settings go through
 * SaveDataManager, and a coroutine walks the player through gamepad bindings with Rewired, storing
 * the maps as XML.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Rewired;

public class TitleManager : MonoBehaviour {
	//////////////
	// DEFINE
	//////////////
	const float cYSpace = 100f;
	/// <summary>
	/// Vertical centre of the menu block; FixedUpdate puts the top edge half the row count of row
	/// heights above it.
	/// </summary>
	const float cTextBaseY = 288f;
	/// <summary>
	/// Passed to both the cache check and LoadFromCacheOrDownload, so the start-up check looks for
	/// the same bundle version the download stores.
	/// </summary>
	const int cBundleVersion = 1;

	//////////////
	// VARIABLE
	//////////////
	private Master mpMaster = null;
	private UIImageEX mTitleLogo = null;
	private Image mBlackFade = null;
	private UIImageEX mMenuCursor = null;
	private UITextEX mMenuText = null;
	private UIMenuInput mInput = new UIMenuInput();
	private UIGamePad mGamepad = null;
	/// <summary>
	/// Full text built by adjustMenu; mMenuTextIndex says how much of it is currently shown.
	/// </summary>
	private string mMenuTextAll = string.Empty;
	private Text mKeyConfigHint = null;
	/// <summary>
	/// Row under the touch, or the row preset by a menu change; only 0 to mSelectMax-1 counts as a
	/// hit.
	/// </summary>
	private int mSelect = 0;
	/// <summary>
	/// Slot that was active before the delete menu pointed mSaveDataNum at the slot to delete; it
	/// is put back if the deletion is refused.
	/// </summary>
	private int mPrevSaveDataNum = 0;
	/// <summary>
	/// Negative values make FixedUpdate ignore menu input.
	/// </summary>
	private int mMenuMode = 0; //0: MainMenu, 1: LanguageSubMenu, 3: SaveDataSubMenu, 4: ConfigMenu, 5: GraphicMenu, 6: DeleteSaveDataMenu, 7: ConfirmDialog, -1: starting game, -2: loading assetbundle
	/// <summary>
	/// In the config menu it counts resolution pages instead, five rows per page.
	/// </summary>
	private int mSubMenuMode = 0; // mMenuMode = 1: 0 (Language Config Page 1), 1 (Language Config Page 2)
	/// <summary>
	/// Row count of the current menu, set by adjustMenu and used for the touch hit test and the
	/// NEXT/CANCEL row positions.
	/// </summary>
	private int mSelectMax = 0;
	/// <summary>
	/// Fed back through Util.Noise1F every tick and turned into the overlay alpha.
	/// </summary>
	private float mBlackFadeColor = 0;
	/// <summary>
	/// Download progress from 0 to 1, shown as a percentage while mode is OnLoading.
	/// </summary>
	private float mDownloadProgress = 0;
	private int mMenuTextIndex = 0;
	/// <summary>
	/// Read from the end backwards by the config menu, five entries per page.
	/// </summary>
	private Resolution[] mResolutions = null;

	/// <summary>
	/// Keyed by the number in the first CSV column; holds the key-config hint texts.
	/// </summary>
	private Dictionary<int,ConfigText> mMessages = new Dictionary<int,ConfigText>();
	/// <summary>
	/// Indexed by (int)ESeID; slots with no matching cue stay null and playSE skips them.
	/// </summary>
	private CriAtomSource[] mSEList = new CriAtomSource[61];

	private TouchInput mTouchInput = null;
	/// <summary>
	/// Highlight bar behind the selected row; moved to x = -10000 to hide it.
	/// </summary>
	private Transform mMenuBack = null;

	//////////////
	// PRIMARY FUNCTION
	//////////////
	private void Awake(){
		// Scene objects are found by name here, so Start and FixedUpdate can use them from the
		// first frame.
		mpMaster = Util.GetComponentSafe<Master>("_Master");
		mTitleLogo = new UIImageEX(GameObject.Find("TitleLogo").transform);
		mBlackFade = Util.GetComponentSafe<Image>("BlackFade");
		mMenuText= new UITextEX(GameObject.Find("MenuText").transform);
		mTouchInput = this.GetComponent<TouchInput>();
		mMenuBack = GameObject.Find("MenuBack").transform;

		Text txtVersion = Util.GetComponentSafe<Text>("VersionNum");
		if( txtVersion ){
			// Shown with three decimals, so the value reads as 1.800.
			txtVersion.text = string.Format("{0:f3}",1.8f);
		}

		//CSVファイルの読み込み
		loadMessages("GameData/Message01");
		loadSound();
	}

	//メッセージファイルの読み込み
	private void loadMessages(string path){
		// Each line of the text asset becomes one row; a missing asset makes the cast yield null
		// and the next line fail.
		TextAsset string_list_ta = Resources.Load(path) as TextAsset;
		List<string> string_list = string_list_ta.text.Split('\n').ToList();
		string_list.RemoveAt(0);	//最初は文字が着いていることが有るのでから行で削除しておく
		string_list.RemoveAt(0);	//jpとenの間に挟まっている,---,の行を削除しておく

		foreach(string line in string_list){
			// An '@' in a cell stands for a line break; cells are split on commas, so a cell
			// cannot hold a comma.
			List<string> row = line.Replace("@","\n").Split(',').ToList<string>();
			// Rows with fewer than three cells or an empty id, such as a trailing blank line, are
			// skipped.
			if(row.Count < 3 || row[0] == string.Empty) continue;
			ConfigText ctxt = new ConfigText();
			ctxt.JP = row[1];
			ctxt.EN = row[2];
			// The FR column is optional and stays unset when the row has only three cells.
			if(row.Count > 3){
				ctxt.FR = row[3];
			}
			// Dictionary.Add throws if two rows share an id.
			mMessages.Add(Util.SmartParse( row[0] ),ctxt);
		}
	}

	//サウンドの読み込み
	private void loadSound(){
		// Matches components by cue name; unknown cues are ignored, and if two share a name the
		// later one wins.
		CriAtomSource[] list = this.GetComponents<CriAtomSource>();
		for( int i=0;i<list.Length;i++ ){
			if( list[i].cueName == "Decide" ){
				mSEList[(int)ESeID.Decide] = list[i];
			}
			else if( list[i].cueName == "Decide2" ){
				mSEList[(int)ESeID.Decide2] = list[i];
			}
			else if( list[i].cueName == "Cancel" ){
				mSEList[(int)ESeID.Cancel] = list[i];
			}
			else if( list[i].cueName == "Select" ){
				mSEList[(int)ESeID.Select] = list[i];
			}
			else if( list[i].cueName == "Select2" ){
				mSEList[(int)ESeID.Select2] = list[i];
			}
			else if( list[i].cueName == "Select3" ){
				mSEList[(int)ESeID.Select3] = list[i];
			}
			else if( list[i].cueName == "Beep" ){
				mSEList[(int)ESeID.Beep] = list[i];
			}
			else if( list[i].cueName == "Talk" ){
				mSEList[(int)ESeID.Talk] = list[i];
			}
		}
	}

	//SEを鳴らす
	public void playSE(ESeID id){
		if(mSEList[(int)id] != null){
			mSEList[(int)id].Play();
		}
	}

	//▼ゲーム開始時の動作
	private void Start(){
		mSelect = 0;
		// StartCoroutine runs the coroutine up to its first yield at once, so when no bundle load
		// is needed the logo is already set before the menu below is built.
		StartCoroutine(seq_loadLanguage());
		mMenuMode = (int)EMenuMode.MainMenu;

		// Builds the main menu text and restarts the typing from the first character.
		adjustMenu(true);
	}
	private IEnumerator seq_loadLanguage()
	{
		ELanguage lang = mpMaster.getSequenceData().getLanguage();
		// Only the alternate languages need a bundle; the others use built-in assets.
		if(Enums.IsAlterLanguage(lang)==true)
		{
			string suffix = (lang== ELanguage.KO) ? "ko" : "ch";
			string url = getBundleURL(suffix);
			// At start-up a bundle is used only if it is already cached; otherwise the language
			// falls back to English and is saved, so start-up never downloads.
			if( Caching.IsVersionCached(url,cBundleVersion)){
				yield return StartCoroutine(seq_loadAssetBundle(suffix,url,lang));
			}else{
				setToDefaultLanguage();
			}
		}
		// Runs after any bundle load because the bundle can supply the logo.
		loadTitleLogo();
	}

	private void loadTitleLogo(){
		// A logo from a bundle takes priority over the built-in sprites.
		if(mpMaster.getSequenceData().hasTitleLogo()){
			mTitleLogo.setSprite(mpMaster.getSequenceData().getTitleLogo());
		}else{
			ELanguage lang = mpMaster.getSequenceData().getLanguage();
			// Japanese gets the "TitleLogo" sprite; every other language gets the English one.
			mTitleLogo.setSprite(Resources.Load( lang == ELanguage.JP ?"TitleLogo" : "TitleLogo_en" , typeof(Sprite)) as Sprite);
		}
		mTitleLogo.snap();
	}

	private void Update(){
		// Touch state is sampled once per frame here and read by FixedUpdate.
		mTouchInput.updateInput();
	}

	//▼更新処理
	private void FixedUpdate(){
		// Always true, so the XOR in the config menu flips the fullscreen flag.
		bool is_switch_config = true;

		//PreMenu
		if (mMenuMode < 0) {
			//mMenuMode = -2 is Loading Screen
			if (mMenuMode == (int)EMenuMode.OnLoading) {
				// Passing false refreshes the progress text without restarting the typing.
				adjustMenu(false);
			}
			return;
		}

		//Select
		bool is_decide = false;
		if( mTouchInput.isPressing() || mTouchInput.isReleased()){
			// Example with three rows: base_y = 288 + 100*3/2 = 438; a touch at y 400 gives
			// floor(0.38) = row 0, y 250 gives row 1, and y 500 gives floor(-0.62) = -1, which
			// counts as outside.
			float base_y = cTextBaseY+cYSpace*mSelectMax/2f;
			mSelect = Mathf.FloorToInt((base_y - mTouchInput.getPressPositionBased().y) / cYSpace);
			if(mSelect < 0 || mSelect >= mSelectMax){
				mMenuBack.position = new Vector3(-10000,0,0);
			}else{
				// Centres the bar horizontally at the row's middle: base_y minus 100 per row minus
				// half a row, e.g. 388 for row 0 of three.
				mMenuBack.position = new Vector3(mTouchInput.getSWHalf(),mTouchInput.getSHRatio(base_y - mSelect*cYSpace-50f),0);
				// A choice happens only on release, so dragging across rows moves the highlight
				// without choosing.
				if( mTouchInput.isReleased()){
					is_decide = true;
				}
			}
		}else{
			mMenuBack.position = new Vector3(-10000,0,0);
		}
		//quit application
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
			playSE(ESeID.Cancel);
			return;
		}

		if(is_decide){

			//MainMenu
			if(mMenuMode == (int)EMenuMode.MainMenu){
			//START, LANGUAGE, SAVE DATA

				//GAMESTART
				if(mSelect == 0){
					// Mode -1 blocks further input while seq_startGame waits.
					mMenuMode = -1;
					playSE(ESeID.Decide2);
					StartCoroutine(seq_startGame());
				//LANGUAGE
				}else if(mSelect == 1){
					mMenuMode = (int)EMenuMode.LanguageSubMenu;
					// The language page opens on its second page when the system language is
					// Korean or Chinese.
					mSubMenuMode = (isAlterSystemLanguage()==true) ? (int)ECfgLanguageMenuMode.SecondLanguageSelect : (int)ECfgLanguageMenuMode.PrimaryLanguageSelect;
					mSelect = 0;
					adjustMenu(true);
					playSE(ESeID.Decide);

				//SAVE DATA FOLDER SELECT
				}else if(mSelect == 2){
					mMenuMode = (int)EMenuMode.SaveDataSubMenu;
					mSelect = 0;
					adjustMenu(true);
					playSE(ESeID.Decide);
				//QUIT APP
				}else if(mSelect == 4){
					Application.Quit();
					playSE(ESeID.Cancel);
				}
			//LanguageMenu
			}else if(mMenuMode == (int)EMenuMode.LanguageSubMenu){
				//SUB MENU
				if(mSelect == mSelectMax - 2){
					// Toggles between pages 0 and 1.
					mSubMenuMode = ++mSubMenuMode % 2; //gotoSubmenu
					playSE(ESeID.Select);

				//BACK
				}else if(mSelect == mSelectMax - 1){
					mMenuMode = (int)EMenuMode.MainMenu;
					mSelect = 2;
					playSE(ESeID.Cancel);

				//CHANGE LANGUAGE
				}else{
					// OnLoading stops input. The language index is page*3 + row, e.g. page 1, row
					// 1 gives 4.
					mMenuMode = (int)EMenuMode.OnLoading;
					StartCoroutine(seq_setLanguage(mSelect + mSubMenuMode*3));
				}
				// In OnLoading this shows the download text instead of a menu.
				adjustMenu(true);

			//SaveDataMenu
			}else if(mMenuMode == (int)EMenuMode.SaveDataSubMenu){
				if(mSelect != (int)ESaveDataMenuMode.DeleteSaveData){
					if( mSelect == (int)ESaveDataMenuMode.Cancel ){
						playSE(ESeID.Cancel);
					}else{
						// The chosen row becomes the active slot and is saved at once.
						SaveDataManager.config_data.mSaveDataNum = mSelect;
                        SaveDataManager.saveConfigData();
						playSE(ESeID.Decide2);
					}
					//リセットする
					mMenuMode =(int)EMenuMode.MainMenu;
					mSelect = 3;
					adjustMenu(true);
				}else if( mSelect == (int)ESaveDataMenuMode.DeleteSaveData ){
					//消す前に確認する
					mMenuMode = (int)EMenuMode.DeleteSaveDataMenu;
					mSelect = 0;
					adjustMenu(true);
					playSE(ESeID.Decide);
				}

			//Config Menu
			}else if(mMenuMode == (int)EMenuMode.ConfigMenu){
				//Detailed Menu
				bool is_return = false;
				// Example with seven resolutions: page 0 lists FULL SCREEN and four sizes, and
				// NEXT sits on row 5; 5 + 0 <= 7 goes to page 1, which lists three sizes and BACK
				// on row 3, and 3 + 5 <= 7 fails, so it returns.
				if( mSelect == mSelectMax - 1){
					if( mSelect + mSubMenuMode * 5 <= mResolutions.Length ){
						++mSubMenuMode;
						mSelect =0;
						adjustMenu(true);
					}else{
						playSE(ESeID.Cancel);
						is_return = true;
					}
				}else{
	   				// Only the first row of the first page is the fullscreen toggle, which neither
	   				// saves nor leaves the menu.
	   				if(mSelect==0 && mSubMenuMode == 0){
	   					SaveDataManager.config_data.mIsFullScreen ^= is_switch_config;
	   				}else{
	   					// Row i maps to the entry Length - (i + page*5), matching how adjustMenu
	   					// lists them; with seven entries, page 0 row 1 is index 6.
	   					Resolution rl = mResolutions[mResolutions.Length - (mSelect + mSubMenuMode * 5)];
	   					SaveDataManager.config_data.mResolusionWidth = rl.width;
						SaveDataManager.config_data.mResolusionHeight = rl.height;
						is_return = true;
						playSE(ESeID.Decide2);
	   				}
	   				// Applies the current size and fullscreen flag at once, for both the toggle
	   				// and a new size.
	   				Screen.SetResolution(SaveDataManager.config_data.mResolusionWidth,SaveDataManager.config_data.mResolusionHeight,SaveDataManager.config_data.mIsFullScreen);
					DebugEngine.SYS_REPORT("[Config] Screen Resolution set to: "+SaveDataManager.config_data.mResolusionWidth+"x"+SaveDataManager.config_data.mResolusionHeight+"."+(SaveDataManager.config_data.mIsFullScreen ? " with full screen":""));
				}

				// A chosen size or BACK saves the config and switches mode to LanguageSubMenu.
				if(is_return == true){
					mMenuMode = (int)EMenuMode.LanguageSubMenu;
					mSelect = 0;
					SaveDataManager.saveConfigData();
					adjustMenu(true);
				}

			//Graphic Menu
			}else if(mMenuMode == (int)EMenuMode.GraphicMenu){
				// Rows 0 to 2 pick a quality; any other row keeps the stored value but still
				// applies, saves and leaves.
				if(mSelect == 0)
					SaveDataManager.config_data.mGraphicQuality = (int)EGraphicQuality.Fastest;
				else if(mSelect == 1)
					SaveDataManager.config_data.mGraphicQuality = (int)EGraphicQuality.Medium;
				else if(mSelect == 2)
					SaveDataManager.config_data.mGraphicQuality = (int)EGraphicQuality.Beautiful;

				// The enum value is used directly as Unity's quality level index.
				QualitySettings.SetQualityLevel(SaveDataManager.config_data.mGraphicQuality);

				SaveDataManager.saveConfigData();

				mMenuMode = (int)EMenuMode.LanguageSubMenu;
				mSelect = 1;
				adjustMenu(true);
				playSE(mSelect >= 3 ? ESeID.Cancel : ESeID.Decide2);

			//SAVE DATA FOLDER SELECTED
			}else if (mMenuMode == (int)EMenuMode.DeleteSaveDataMenu) {
				// Rows 0 to 2 are slots; the cancel row goes back to the save-data page.
				if (mSelect < 3) {
					// The target slot is made active so the score calls in the confirm step act on
					// it; the old slot is kept for a refusal.
					mPrevSaveDataNum = SaveDataManager.config_data.mSaveDataNum;
					SaveDataManager.config_data.mSaveDataNum = mSelect;
					mMenuMode = (int)EMenuMode.ConfirmDialog;
					// The cursor starts on the refusing row.
					mSelect = (int)EConfirmMenuMode.Cancel;
					adjustMenu(true);
					playSE(ESeID.Decide);
				} else {
					mMenuMode = (int)EMenuMode.SaveDataSubMenu;
					mSelect = 0;
					adjustMenu(true);
					playSE(ESeID.Cancel);
				}

			//SAVE DATA DELETE CONFIRM
			}else if (mMenuMode == (int)EMenuMode.ConfirmDialog) {
				// On YES the score data is reset and saved, and the deleted slot stays the active
				// one.
				if( mSelect == (int)EConfirmMenuMode.Yes){
					SaveDataManager.initScoreData();
					SaveDataManager.saveScoreData();
					playSE(ESeID.Decide2);
				}else{
					// Refusing puts the previously active slot back.
					SaveDataManager.config_data.mSaveDataNum = mPrevSaveDataNum;
					playSE(ESeID.Cancel);
				}

				mMenuMode = (int)EMenuMode.DeleteSaveDataMenu;
				mSelect = 0;
				adjustMenu(true);
			}
		}

		//update text typing
		if(mMenuTextIndex >= mMenuTextAll.Length){
			mMenuTextIndex = mMenuTextAll.Length;
		}
		mMenuText.setText(mMenuTextAll.Substring(0,mMenuTextIndex));
		if(mMenuTextIndex < mMenuTextAll.Length){
			// Two characters per tick: a 9-character text shows 0, 2, 4, 6, 8 and then 9 after
			// clamping.
			mMenuTextIndex += 2;
			if(mMenuTextIndex >= mMenuTextAll.Length){
				mMenuTextIndex = mMenuTextAll.Length;
			}
		}

		//update fade
		mBlackFadeColor = Util.Noise1F(mBlackFadeColor);
		// Halves the noise value and adds 0.5, so a value of 0 gives alpha 0.5.
		mBlackFade.color = new Color(1,1,1,mBlackFadeColor/2f+0.5f);
	}

	private IEnumerator seq_startGame(){
		// Gives the decide sound 0.3 seconds before the dungeon load starts.
		yield return new WaitForSeconds(0.3f);
		mpMaster.getLoader().enterDungeon();
	}

	/// <summary>
	/// selected is page*3 + row, from the language menu.
	/// </summary>
	private IEnumerator seq_setLanguage(int selected){
		//French and Chinese are not selectable
		if(selected==(int)ECfgLanguage.French || selected==(int)ECfgLanguage.Chinese){
			// A refused language only beeps, then still reloads the logo and returns to the main
			// menu below.
			playSE(ESeID.Beep);
		}else{
			// Waits one frame before starting work, so the loading mode is in place first.
			yield return null;
			// Indexes from Korean to Taiwanese need a bundle; Korean uses the "ko" bundle and the
			// rest the "ch" one.
			if(selected >= (int)ECfgLanguage.Korean && selected <= (int)ECfgLanguage.Taiwanese){
				string suffix = (selected == (int)ECfgLanguage.Korean ? "ko" : "ch");
				string url = getBundleURL(suffix);
				ELanguage lang = (selected == (int)ECfgLanguage.Korean)? ELanguage.KO : (selected == (int)ECfgLanguage.Chinese)? ELanguage.CH : ELanguage.TW ;
				yield return StartCoroutine(seq_loadAssetBundle(suffix,url,lang));
				yield return null;
				// The cache check after the load decides success; when it fails, the language
				// switch below uses English instead.
				if(!Caching.IsVersionCached(url,cBundleVersion)){
					selected = (int)ECfgLanguage.English;	//ダウンロードできなければ英語に戻す
				}
			}else{
				// Languages without a bundle drop any loaded font and logo, so the built-in logo
				// is used.
				mpMaster.getSequenceData().clearAltFont();
				mpMaster.getSequenceData().clearTitleLogo();
			}
			// Cases without a setLanguage call leave the current language in place.
			switch(selected){
				case (int)ECfgLanguage.Japanese:	mpMaster.getSequenceData().setLanguage(ELanguage.JP);	break;
				case (int)ECfgLanguage.English:		mpMaster.getSequenceData().setLanguage(ELanguage.EN);	break;
				case (int)ECfgLanguage.French:		mpMaster.getSequenceData().setLanguage(ELanguage.FR);	break;
				case (int)ECfgLanguage.Korean:		mpMaster.getSequenceData().setLanguage(ELanguage.KO);	break;
				case (int)ECfgLanguage.Taiwanese:	mpMaster.getSequenceData().setLanguage(ELanguage.TW);	break;
				case (int)ECfgLanguage.Norwegian:	break;
				default: break;
			}
			// Whatever language results is stored and saved.
			SaveDataManager.config_data.mLanguage = (int)mpMaster.getSequenceData().getLanguage();
			SaveDataManager.saveConfigData();
			playSE(ESeID.Decide2);
		}
		// Runs on both branches, so the logo always matches the final language.
		loadTitleLogo();
		mMenuMode = (int)EMenuMode.MainMenu;
		mSelect = 2;
		adjustMenu(true);
	}
	private string getBundleURL(string suffix)
	{
		const string url = "https://assets.example/majo/android/bundle_";
		// The same string is used for the cache check and the download, so both must come from
		// here.
		return url+ suffix + ".unity3d";
	}
	private bool isAlterSystemLanguage()
	{
		// True for Korean and every Chinese system language.
		return (	Application.systemLanguage==SystemLanguage.Korean
				||	Application.systemLanguage==SystemLanguage.ChineseTraditional
				||	Application.systemLanguage==SystemLanguage.Chinese
				||	Application.systemLanguage==SystemLanguage.ChineseSimplified);
	}

	private IEnumerator seq_loadAssetBundle(string suffix,string bundle_url,ELanguage lang)
	{
		// The using block disposes the request when the coroutine ends or breaks out.
		using( WWW www = WWW.LoadFromCacheOrDownload(bundle_url,cBundleVersion)){
			while(!www.isDone){
				// Progress is copied each frame; FixedUpdate shows it through adjustMenu(false)
				// while mode is OnLoading.
				mDownloadProgress = www.progress;
				yield return null;
			}
			if(www.error != null){
				// On a download error the language falls back to English and is saved before the
				// coroutine stops.
				setToDefaultLanguage();
				Debug.LogError("WWW download had an error:" + www.error);
				yield break;
			}else{
				AssetBundle bundle= www.assetBundle;
				// Asset names are built from the suffix, e.g. "font_ko" and "logo_ko".
				mpMaster.getSequenceData().setAltFont( bundle.LoadAsset<Font>("font_" + suffix) );
				mpMaster.getSequenceData().setTitleLogo( bundle.LoadAsset<Sprite>("logo_" + suffix) );
				// Sprite 0 always uses the download suffix; for Taiwanese the later sprites switch
				// to "tw", so it loads "name_ch_00" and then "name_tw_01".
				mpMaster.getSequenceData().setAltSprite( bundle.LoadAsset<Sprite>("name_" + suffix + "_00"),0);
				if(lang == ELanguage.TW){
					suffix="tw";
				}
				for(int i=1;i<SequenceData.cAltSpriteMax;i++){
					mpMaster.getSequenceData().setAltSprite( bundle.LoadAsset<Sprite>("name_" + suffix + "_0" + i),i);
				}
				// Passing false frees the bundle but keeps the loaded assets, which the sequence
				// data still holds.
				bundle.Unload(false);
			}
		}
	}

	/// <summary>
	/// Clears the bundle font and logo, sets English, and saves that choice.
	/// </summary>
	private void setToDefaultLanguage(){
		mpMaster.getSequenceData().clearTitleLogo();
		mpMaster.getSequenceData().clearAltFont();
		mpMaster.getSequenceData().setLanguage(ELanguage.EN);
		SaveDataManager.config_data.mLanguage = (int)ELanguage.EN;
		SaveDataManager.saveConfigData();
	}

	//▼メニュー確定操作の動作を指示する
	private void adjustMenu(bool is_reset = false){
		System.Text.StringBuilder tsb = new System.Text.StringBuilder();

		///////////////////
		// Main Menu
		//////
		if(mMenuMode == (int)EMenuMode.MainMenu){
			//START, LANGUAGE, SAVE DATA
			tsb.AppendLine("START"+((mSelect == 0)?"":" "));
			tsb.AppendLine("LANGUAGE: "+ Enums.GetLanguageName(mpMaster.getSequenceData().getLanguage())+((mSelect == 2)?"":" "));
			tsb.Append("SAVE DATA: 0"+(SaveDataManager.config_data.mSaveDataNum+1));
			// Three rows, so the touch test only returns rows 0 to 2 here.
			mSelectMax = 3;

		///////////////////
		// SubMenu 1
		//////
		//Language Select
		}else if(mMenuMode ==(int)EMenuMode.LanguageSubMenu ){
			//MODE 0
			if(mSubMenuMode == (int)ECfgLanguageMenuMode.PrimaryLanguageSelect){
			//JP,EN,FR,NEXT,CANCEL
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.JP)+((mSelect == (int)ECfgLanguage.Japanese)?"":" "));
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.EN)+((mSelect == (int)ECfgLanguage.English)?"":" "));
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.FR)+((mSelect == (int)ECfgLanguage.French)?"":" "));
				tsb.AppendLine("NEXT"+((mSelect == (int)ECfgLanguageMenuSelect.NextMenu)?"":" "));
				tsb.Append("CANCEL"+((mSelect == (int)ECfgLanguageMenuSelect.Cancel)?"":" "));
			//MODE 1
			}else{
			//KO,CH,TW,NEXT,CANCEL
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.KO)+((mSelect == 0)?"":" "));
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.CH)+((mSelect == 1)?"":" "));
				tsb.AppendLine(Enums.GetLanguageName(ELanguage.TW)+((mSelect == 2)?"":" "));
				tsb.AppendLine("NEXT"+((mSelect == (int)ECfgLanguageMenuSelect.NextMenu)?"":" "));
				tsb.Append("CANCEL"+((mSelect == (int)ECfgLanguageMenuSelect.Cancel)?"":" "));
			}
			// Both language pages have five rows, so NEXT is row 3 and CANCEL row 4.
			mSelectMax = 5;
		//SAVE DATA FOLDER SELECT
        } else if (mMenuMode == (int)EMenuMode.SaveDataSubMenu) {
            tsb.AppendLine("SAVE DATA 01" + ((mSelect == (int)ESaveDataMenuMode.SaveDataSlot01) ? "" : " "));
            tsb.AppendLine("SAVE DATA 02" + ((mSelect == (int)ESaveDataMenuMode.SaveDataSlot02) ? "" : " "));
            tsb.AppendLine("SAVE DATA 03" + ((mSelect == (int)ESaveDataMenuMode.SaveDataSlot03) ? "" : " "));
            tsb.AppendLine("DELETE MODE" + ((mSelect == (int)ESaveDataMenuMode.DeleteSaveData) ? "" : " "));
            tsb.Append("BACK" + ((mSelect == (int)ESaveDataMenuMode.Cancel) ? "" : " "));
            mSelectMax = (int)ESaveDataMenuMode.MAX;
        }else if (mMenuMode == (int)EMenuMode.ConfigMenu) {
			int i = 0;
			// Walks down from Length - page*5 for at most five rows; only page 0 starts at Length
			// itself, which is shown as FULL SCREEN.
			for (int res_l = mResolutions.Length - mSubMenuMode * 5; res_l >= 0 && i < 5; i++,res_l--) {
				if (res_l == mResolutions.Length){
					tsb.AppendLine("FULL SCREEN" + ((mSelect == i) ? "" : " "));
				}else{
					tsb.AppendLine(mResolutions[res_l].width + "x" + mResolutions[res_l].height + ((mSelect == i) ? "" : " "));
				}
			}
			// Shows BACK when this page reaches the end of the list, otherwise NEXT; mSelectMax
			// counts this last row, e.g. six rows on page 0 with seven resolutions.
			tsb.Append(((mSubMenuMode * 5 + 5 > mResolutions.Length) ? "BACK" : "NEXT") + ((mSelect == i) ? "" : " "));
			i++;
            mSelectMax = i;
		}else if (mMenuMode == (int)EMenuMode.GraphicMenu) {
			//FASTEST, SIMPLE, BEAUTIFUL, BACK
			tsb.AppendLine("FAST"+((mSelect == (int)EGraphicQuality.Fastest)?"":" "));
			tsb.AppendLine("SIMPLE"+((mSelect == (int)EGraphicQuality.Medium)?"":" "));
			tsb.AppendLine("DEFAULT"+((mSelect == (int)EGraphicQuality.Beautiful)?"":" "));
			tsb.Append("BACK"+((mSelect == (int)EGraphicMenuSelect.Cancel)?"":" "));
            mSelectMax = (int)EGraphicMenuSelect.MAX;
		}else if (mMenuMode == (int)EMenuMode.DeleteSaveDataMenu) {
			tsb.AppendLine("DELETE DATA 01"+((mSelect == (int)EDeleteMenuMode.Folder01)?"":" "));
			tsb.AppendLine("DELETE DATA 02"+((mSelect == (int)EDeleteMenuMode.Folder02)?"":" "));
			tsb.AppendLine("DELETE DATA 03"+((mSelect == (int)EDeleteMenuMode.Folder03)?"":" "));
			tsb.Append("CANCEL"+((mSelect == (int)EDeleteMenuMode.Cancel)?"":" "));
            mSelectMax = (int)EDeleteMenuMode.MAX;
		}else if (mMenuMode == (int)EMenuMode.ConfirmDialog) {
			tsb.AppendLine("REALLY?" + ((mSelect == 0) ? "" : " "));
			tsb.AppendLine("YES" + ((mSelect == (int)EConfirmMenuMode.Yes) ? "" : " "));
            tsb.Append("NO" + ((mSelect == (int)EConfirmMenuMode.Cancel) ? "" : " "));
            mSelectMax = (int)EConfirmMenuMode.MAX;

        //DOWNLOADING ASSETBUNDLE
		}else if(mMenuMode == (int)EMenuMode.OnLoading){
			// Writes the progress straight to the text, e.g. 0.456 shows as "45.6%".
			mMenuText.setText("DOWNLOADING...\n- "+(mDownloadProgress*100f).ToString("F1")+"% -");
			mMenuBack.position = new Vector3(-10000,0,0);
		}

		// In OnLoading the builder is empty, but FixedUpdate returns before the typing step, so
		// the progress text is not overwritten.
		mMenuTextAll = tsb.ToString();

		if(is_reset == true){
			mMenuTextIndex = 0;
		}
	}

	//キーコンフィグ
	private IEnumerator seq_KeyConfig(bool is_firstboot = false){
		DebugEngine.SYS_REPORT("Start Keyconfig...");
		///////////////
		// SETUP
		//////
		mTitleLogo.setActive(false);
		mMenuText.setActive(false);
		mKeyConfigHint.gameObject.SetActive(true);

		///////////////
		// INPUT SETUP
		//////
		Rewired.Player player = ReInput.players.GetPlayer(0);
		// Uses player 0 and its first joystick for every step.
		Rewired.Joystick joystick = player.controllers.Joysticks[0];
		Vector3 hintpos = new Vector3(0,50,0);
		bool is_skip_config = false;
		if(is_firstboot){
			setKeyConfigHint(100);
			mGamepad.invoke(0,hintpos);
			// Checked once per fixed update until a button or Escape arrives.
			while(true){
				if (player.GetAnyButtonDown()){
					break;
				}
				if (Input.GetKeyDown(KeyCode.Escape)) {
					playSE(ESeID.Cancel);
					SaveDataManager.config_data.mIsInitialized = true;
                    SaveDataManager.saveConfigData();
					is_skip_config = true;
					break;
				}
				yield return new WaitForFixedUpdate();
			}
		}
		if(!is_skip_config){
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.5f);
			// Holding LeftShift skips the four direction steps.
			if (!Input.GetKey(KeyCode.LeftShift)) {
				setKeyConfigHint(101);
				mGamepad.invoke(UIGAMEPADKEY.KEYRT,hintpos);
				// WaitUntil re-runs the poll each frame until an element is bound; is_axis lets a
				// stick direction count.
				yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"XHorizontal" , Pole.Positive , true ));
				playSE(ESeID.Select2);
				yield return new WaitForSeconds(0.3f);

				setKeyConfigHint(102);
				mGamepad.invoke(UIGAMEPADKEY.KEYLT,hintpos);
				yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"XHorizontal" , Pole.Negative , true ));
				playSE(ESeID.Select2);
				yield return new WaitForSeconds(0.3f);

				setKeyConfigHint(103);
				mGamepad.invoke(UIGAMEPADKEY.KEYUP,hintpos);
				yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"XVertical" , Pole.Positive , true ));
				playSE(ESeID.Select2);
				DebugEngine.SYS_REPORT("joystick: "+joystick.GetAxis(0)+","+joystick.GetAxis(1));
				yield return new WaitForSeconds(0.3f);

				setKeyConfigHint(104);
				mGamepad.invoke(UIGAMEPADKEY.KEYDW,hintpos);
				yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"XVertical" , Pole.Negative , true ));
				playSE(ESeID.Select2);
				yield return new WaitForSeconds(0.3f);
			}

			setKeyConfigHint(105);
			mGamepad.invoke(UIGAMEPADKEY.KEYA,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Decide" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(106);
			mGamepad.invoke(UIGAMEPADKEY.KEYB,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Cancel" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(107);
			mGamepad.invoke(UIGAMEPADKEY.KEYY,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Focus" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(108);
			mGamepad.invoke(UIGAMEPADKEY.KEYX,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Menu" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(109);
			mGamepad.invoke(UIGAMEPADKEY.KEYR,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Magic" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(110);
			mGamepad.invoke(UIGAMEPADKEY.KEYL,hintpos);
			yield return new WaitUntil(()=>pollingButtonInput(player,joystick,"Skew" ));
			playSE(ESeID.Select2);
			yield return new WaitForSeconds(0.3f);

			setKeyConfigHint(111);
			mGamepad.invoke(UIGAMEPADKEY.KEYSTART,hintpos);
			yield return new WaitUntil(()=>(mInput.isDecide() || mInput.isCancel()));
			// If the confirming press was the Cancel action, decide and cancel are stored as
			// swapped.
			if(player.GetButtonDown("Cancel")){
				SaveDataManager.config_data.setMisc(EConfig.InverseDecide,true);
				mInput.setInverseDecide(true);
			}else{
				SaveDataManager.config_data.setMisc(EConfig.InverseDecide,false);
				mInput.setInverseDecide(false);
			}
			playSE(ESeID.Decide2);
			yield return new WaitForSeconds(0.5f);

			setKeyConfigHint(112);
			mGamepad.invoke(0,hintpos);
			yield return new WaitUntil(()=>player.GetAnyButtonDown());
			playSE(ESeID.Decide);
			mGamepad.quit();
			SaveDataManager.config_data.mIsInitialized = true;
			// mIsInitialized is set before the save, so both reach disk together.
			saveControllerMaps(player);
		}
		///////////////
		// END CONFIG
		//////
		mMenuMode = (int)EMenuMode.MainMenu;
		mSelect = 0;
		adjustMenu(true);
		mKeyConfigHint.gameObject.SetActive(false);
		mTitleLogo.setActive(true);
		mMenuText.setActive(true);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Binds the first joystick element pressed this frame to the named action and returns true;
	/// non-joystick input, or an axis when is_axis is false, is rejected.
	/// </summary>
	private bool pollingButtonInput(Rewired.Player player,Rewired.Joystick joystick, string actionname,Pole pole= Pole.Positive, bool is_axis = false,bool is_invert = false){
		Rewired.InputAction action = ReInput.mapping.GetAction(actionname);
		ControllerPollingInfo info = joystick.PollForFirstElementDown();
			
		// A negative id means nothing was pressed this frame.
		if(info.elementIdentifierId >=0){
			if(info.controllerType != ControllerType.Joystick){
				return false;
			}
			if (info.elementType != ControllerElementType.Button && is_axis == false){
				return false;
			}

			foreach (JoystickMap map in player.controllers.maps.GetMaps<JoystickMap>(joystick.id)) {
				ActionElementMap[] remove_axis = map.GetAxisMapsWithAction(action.id);
				ActionElementMap[] remove_button = map.GetButtonMapsWithAction(action.id);
				if(remove_axis != null){
					foreach(ActionElementMap aem in remove_axis){
						// Only bindings with the same pole are removed, so binding the negative
						// direction keeps the positive one.
						if(aem.axisContribution == pole){
							 map.DeleteElementMap(aem.id);
						}
					}
				}
				if(remove_button != null){
					foreach(ActionElementMap aem in remove_button){
						if(aem.axisContribution == pole){
							 map.DeleteElementMap(aem.id);
						}
					}
				}
				// The axis range follows the pole: positive binds the positive half, negative the
				// negative half.
				map.CreateElementMap(action.id,pole,info.elementIdentifierId,info.elementType,(pole==Pole.Positive)?AxisRange.Positive : AxisRange.Negative,is_invert);
			}
			DebugEngine.SYS_REPORT("pollingButtonInput "+actionname+" with elementID: "+info.elementIdentifierId);
			return true;
		}
		return false;
	}

	private void setKeyConfigHint(int messageid){
		// A missing id logs a warning and leaves the previous hint in place.
		if(!mMessages.ContainsKey(messageid)){
			DebugEngine.WARNING("messageid "+messageid+" is not found.");
			return;
		}
		// Shows the Japanese and English texts on separate lines.
		mKeyConfigHint.text = mMessages[messageid].JP+"\n"+mMessages[messageid].EN+"\n";
	}

	/// <summary>
	/// Replaces every axis binding of the horizontal (axisid 0) or vertical action with one
	/// full-range binding on the last axis found, inverted when asked, then saves.
	/// </summary>
	private void remapAxis(int axisid, bool is_inverse){
		Rewired.InputAction action = ReInput.mapping.GetAction((axisid == 0)? "XHorizontal" : "XVertical");
		Rewired.Player player = ReInput.players.GetPlayer(0);
		Rewired.Joystick joystick = player.controllers.Joysticks[0];
		foreach (JoystickMap map in player.controllers.maps.GetMaps<JoystickMap>(joystick.id)) {
			ActionElementMap[] axeb = map.GetElementMapsWithAction(action.id);
			int elementID = -1;
			foreach(ActionElementMap aem in axeb){
				if(aem.elementType == ControllerElementType.Axis){
					elementID = aem.elementIdentifierId;
					map.DeleteElementMap(aem.id);
				}
			}
			// Nothing is created when the action had no axis binding.
			if(elementID>=0){
				map.CreateElementMap(action.id,Pole.Positive,elementID,ControllerElementType.Axis,AxisRange.Full,is_inverse);
			}
		}
		saveControllerMaps(player);
	}

	//コンフィグを保存
	private void saveControllerMaps(Rewired.Player player) {
		PlayerSaveData save_data = player.GetSaveData(true); //true: userdatataonly
		// If several maps of one type exist, the last one is kept.
		foreach (var item in save_data.AllControllerMapSaveData) {
			if(item.controllerType == ControllerType.Joystick){
				SaveDataManager.config_data.mJoyStickSetting = item.map.ToXmlString();
			}else if(item.controllerType == ControllerType.Keyboard){
				SaveDataManager.config_data.mKeySettings = item.map.ToXmlString();
			}
		}
        SaveDataManager.saveConfigData();
	}

	//コンフィグの読み込み
	private void loadControllerMaps(Rewired.Player player) {
		// An empty stored string leaves the current joystick maps alone.
		if(!string.IsNullOrEmpty(SaveDataManager.config_data.mJoyStickSetting)){
			player.controllers.maps.ClearMaps(ControllerType.Joystick,true);
			player.controllers.maps.AddMapFromXml(ControllerType.Joystick,0,SaveDataManager.config_data.mJoyStickSetting);
		}
	}

}
