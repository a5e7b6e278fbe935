/*
 * Drives one piece of pack content from start to finish: it loads its assets, starts play, ends
 * the game and hands out a sticker. Awake wires the shared CommonUI events and finds the Splash,
 * Game and EndBoard panels. Start then runs Init, which loads the GameModel and the UI textures,
 * or sends the app to the Splash scene when no packs exist. Intro leads either to a delayed
 * StartGame or to level choice. SelectLevel, LoadLevelData, OnLoadLevelDataCompleted, LevelReady
 * or RevealLevel, and StartGame follow in that order, with virtual hooks for subclasses. GameOver
 * shows the end board and then the game over panel, which awards the next sticker and logs
 * analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Disney.DMOAnalytics;
using System.IO;

public class ContentLayer : MonoBehaviour
{
	/// <summary>
	/// File name of the sticker sprite sheet, joined to the current pack's folder in
	/// LoadStickerSpriteSheet.
	/// </summary>
	private static string StickersSheet = "stickers.plist";
	
	public CommonUIController CommonUI;
	
	public GameObject Splash;
	public GameObject Game;
	public GameObject EndBoard;
    public GameObject SpotAnimationPrefab;
	
	public Image PlacementItem;
	public GameObject Particle;
    public TextAsset WellDoneParticleAsset;
    public TextAsset StickerParticleAsset;
	
	public ContentStateTypes ContentState;
	
	public int LastContentState;
	
	public int LevelNum;
	public int LastLevelNum;
	/// <summary>
	/// The level number sent with the analytics events; SelectLevel sets it along with LevelNum.
	/// </summary>
	public int LevelSelected;

	public int AssetsLoaded;	
	
	public Dictionary<string, System.Object> Level;
	
	public GameModel Model;	
	
	public bool IsGameOver;
	/// <summary>
	/// Only set by ScheduleUpdate and UnscheduleUpdate; StartGame clears it each time play begins.
	/// </summary>
	public bool IsUpdateScheduled { get; private set; }
	/// <summary>
	/// Seconds to wait before StartGame for video, story and sticker content, which skip level
	/// choice.
	/// </summary>
	public float IntroDelay { get; set; }

	/// <summary>
	/// Unity calls this on both pause and resume, and the pause panel is shown in both cases.
	/// </summary>
	public void OnApplicationPause( bool pause )
	{
		Debug.Log ("Application " + ( pause ? "paused" : "resumed" ));
		if (CommonUI != null)
		{
			CommonUI.ShowPause();
		}
	}

	/// <summary>
	/// Multi-touch is off while any layer other than StickerGameLayer is enabled, and OnDisable
	/// turns it back on.
	/// </summary>
	private void OnEnable() {
		if( !( this is StickerGameLayer ) ) {
			Input.multiTouchEnabled = false;
		}
	}

	private void OnDisable() {
		if( !( this is StickerGameLayer ) ) {
			Input.multiTouchEnabled = true;
		}
	}

	/// <summary>
	/// CommonUI falls back to a sibling named "CommonUI" under the parent, so Awake needs a parent
	/// when the field is not set in the inspector.
	/// </summary>
	public void Awake ()
	{
		if (CommonUI == null) {
			CommonUI = transform.parent.Find ("CommonUI").GetComponent<CommonUIController> ();
		}

		CommonUI.LevelSelected += CommonUI_LevelSelected;
		CommonUI.UIActionGenerated += CommonUI_UIActionGenerated;


		Splash = transform.Find ("Splash").gameObject;
		Game = transform.Find ("Game").gameObject;
		EndBoard = transform.Find ("EndBoard").gameObject;
	}
	
	public void Start ()
	{	
		Starting ();
	}

	/// <summary>
	/// With no packs loaded, Splash.NextScene is set to the current scene so the app can come back
	/// here once content exists; Init is skipped in that case.
	/// </summary>
	private void Starting()
	{
		//Check to ensure that we have some content to run. 
		if( CoreData.Packs.Count == 0 ) {
			SplashLayer.NextScene = Application.loadedLevelName;
			UnityEngine.SceneManagement.SceneManager.LoadScene( "Splash" );
			return;
		}

		Init ();
	}

	/// <summary>
	/// Routes button presses from CommonUI; actions not handled here are only logged.
	/// </summary>
	private void CommonUI_UIActionGenerated (CommonUIController.UIActions action)
	{
		if (action == CommonUIController.UIActions.LeaveGame) {
			SpriteLib.SpriteCache.Instance.Sheets.Clear();
            SoundManager.Instance.PlaySound((int)SoundEffectType.UI_Interface2);

			Dictionary<string, object> dataDetails = new Dictionary<string, object>();
			dataDetails.Add("location", Constants.PAGE_VIEW_PACK_AREA );
			DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", dataDetails);
            AnalyticsTimer.Instance.StopTimeContent();

            // LoadScene only switches scenes after this frame, so OnLeaveGamePressed below still
            // runs on this object.
            MenuController.NextScreen = MenuController.Screen.PackArea;

            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");

            OnLeaveGamePressed ();
        } else if( action == CommonUIController.UIActions.GoToStickers ){
			SpriteLib.SpriteCache.Instance.Sheets.Clear();
            SoundManager.Instance.PlaySound((int)SoundEffectType.UI_Purchase);
            // Picks the first content of the current pack whose scene maps to "GameSticker",
            // attaches the pack to it and makes it the current content before loading that scene.
            List<Content> packContent = ChildManager.CurrentChild.CurrentPack.Content.ToList();
			string loadLevelName = "GameSticker";
			var items = from cc in packContent
				where PackAreaLayerController.GetSceneForGameType(cc.Type) == loadLevelName
					select cc;
			var cont = items.FirstOrDefault ();
			cont.Pack = ChildManager.CurrentChild.CurrentPack;
			ChildManager.CurrentChild.CurrentContent = cont;
			UnityEngine.SceneManagement.SceneManager.LoadScene( loadLevelName );
		} else if (action == CommonUIController.UIActions.Continue) {
            SoundManager.Instance.PlaySound((int)SoundEffectType.UI_Interface1);
			CommonUI.HideCurrentPanel();

			Dictionary<string, object> dataDetails = new Dictionary<string, object>();
			dataDetails.Add("button_pressed", "play_again" );
			dataDetails.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId );
			dataDetails.Add ("to_location", string.Empty);
			DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);
			
			Replay();
		} else if( action == CommonUIController.UIActions.Tick ){
			OnTickPressed();
			// Sticker content keeps its tick and camera buttons after a tick press; every other
			// type hides them.
			if (ChildManager.CurrentChild.CurrentContent.Type != "sticker") {
				CommonUI.IsTickButtonVisible = false;
				CommonUI.IsCameraButtonVisible = false;
			}
		} else if( action == CommonUIController.UIActions.Camera ){
			OnCameraPressed();
		} else {
			Debug.Log ("MGWhackAMoleManager: Unknown UIAction: " + action);
		}
	}
	
	protected virtual void OnTickPressed(){
	}
	protected virtual void OnCameraPressed(){
	}
	
	protected virtual void OnLeaveGamePressed(){
	}
	
	private void CommonUI_LevelSelected (int level)
	{
		SelectLevel(level);
	}
	
	/// <summary>
	/// Started by ShowSplash: after one second it plays the intro voice-over and then runs Intro.
	/// </summary>
	IEnumerator Loading()
	{
		yield return new WaitForSeconds(1.0f);		
			PlayVO ("vo_intro");
			Intro ();
	}

	// Level Control and layout support
	
	public virtual void Init()
	{
		// Both level numbers start at -1, so the first SelectLevel call always counts as a new
		// level and loads its data.
		IsGameOver = false;
		LevelSelected = 0;
		Content content = ChildManager.CurrentChild.CurrentContent;
		ChildManager.CurrentChild.LoadOwnedStickers();
		Model = (GameModel)PackManager.Instance.GetParsedContent(content);
		LastLevelNum = -1;
		LevelNum = -1;
		LoadGameData();
		
		CommonUI.IsCameraButtonVisible = false;
		CommonUI.IsTickButtonVisible = false;
		CommonUI.IsVerticalHelpMovement = false;
	}
	
	/// <summary>
	/// Loads the shared UI textures first, then the splash and end board backgrounds from the
	/// model's image paths.
	/// </summary>
	public virtual void LoadGameData()
	{
        LoadCommonUILevelData();
		Transform backgroundSplashGO = transform.Find ("Splash/Background");

		Texture2D backgroundSplashTexture = Model.GameSplash.LoadTextureFromDisk();
        backgroundSplashGO.GetComponent<Image>().SetTexture(backgroundSplashTexture);

		Transform backgroundEndBoardGO = transform.Find ("EndBoard/Background");

		Texture2D backgroundEndBoardTexture = Model.GameCompletePopup.LoadTextureFromDisk();
        backgroundEndBoardGO.GetComponent<Image>().SetTexture(backgroundEndBoardTexture);

        // The pivot goes to bottom-centre and both anchors to the parent's bottom-left corner, so
        // an x of half the game screen width centres the image along the bottom edge.
        RectTransform rectTransform = backgroundEndBoardGO.GetComponent<RectTransform>();
        rectTransform.pivot = new Vector2(0.5f, 0f);
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.anchoredPosition = new Vector2(Configuration.Resolution.GameScreenWidth / 2, 0);
    }
	
	public void LoadStickerSpriteSheet ()
	{
		string packPath = AssetsServer.Default.GetPackPath( ChildManager.CurrentChild.CurrentContent.Pack.packId );
        SpriteLib.SpriteCache.Instance.Load(Path.Combine(packPath, StickersSheet));
	}
	
	protected virtual void LoadLevelData()
	{
	}
	
	/// <summary>
	/// Loads level assets over several frames and reports progress from 0 to 1. Video content exits
	/// at once without reporting anything. Sticker content stops after 0.2, so it never reaches 1
	/// or builds spot animations.
	/// </summary>
	protected IEnumerator LoadLevelDataBaseCor( Action<float> reportProgress )
	{
		if( ChildManager.CurrentChild.CurrentContent.Type == "video" ){
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		reportProgress( 0 );

		// Background
		Transform backgroundGO =  transform.Find ("Game/Background");
		Texture2D backgroundTexture = CurrentLevel.BgImage.LoadTextureFromDisk();
        backgroundGO.GetComponent<Image>().SetTexture(backgroundTexture);
		reportProgress( 0.05f );
		yield return new WaitForEndOfFrame();
        
		if (CurrentLevel.Foreground != null)
		{
			// Foreground
			Transform foregroundGO = Game.transform.Find ("Foreground");
			Texture2D foregroundTexture = CurrentLevel.Foreground.LoadTextureFromDisk();
            Image image = foregroundGO.GetComponent<Image>();
            image.SetTexture(foregroundTexture);
            image.SetNativeSize();
            // Width and height are ints, so the halves are rounded down: a 1025x768 foreground
            // gets (512, -384).
            image.GetComponent<RectTransform>().anchoredPosition = new Vector2(foregroundTexture.width / 2, -foregroundTexture.height / 2);
        }

        reportProgress( 0.1f );
		yield return new WaitForEndOfFrame();

		// A level number of 0 or more means an earlier level was loaded, so its sheets and cached
		// frames are cleared before the new level's are loaded.
		if( LastLevelNum >= 0 ){
			SpriteLib.SpriteCache.Instance.Sheets.Clear();
			SpriteLib.SpriteCache.Instance.Cache.Clear();
		}
		LoadStickerSpriteSheet();
		
		reportProgress( 0.2f );
		yield return new WaitForEndOfFrame();
		if(ChildManager.CurrentChild.CurrentContent.Type == "sticker") {
			yield break;
		}

		// Sheets whose files are not on disk are skipped without an error.
		foreach( string spriteSheet in CurrentLevel.SpriteSheets ){
			if(File.Exists(spriteSheet)){
				SpriteLib.SpriteCache.Instance.Load(spriteSheet);
			}
		}
		reportProgress( 0.5f );
		yield return new WaitForEndOfFrame();

		int loadedAnimationCount = 0;
		foreach (XAnimation spotAnimation in CurrentLevel.SpotAnimations) {
			spotAnimation.LoadAnimation ();
			loadedAnimationCount++;

			yield return new WaitForEndOfFrame ();

			// Spot animations fill the second half of the bar: with 4 of them, progress goes
			// 0.625, 0.75, 0.875, 1.0. With none, the loop is skipped and progress jumps from 0.5
			// to 1.
			reportProgress( 0.5f + (( float ) loadedAnimationCount / ( float )CurrentLevel.SpotAnimations.Count ) * 0.5f );
		}

        BuildSpotAnimations();
        
		reportProgress( 1 );
	}

    /// <summary>
    /// Button textures come from the game's asset folder (LoadGameTexture), panels from the pack
    /// folder (LoadPackTexture), and help, well-done and unlock images from paths in the model.
    /// </summary>
    private void LoadCommonUILevelData()
    {
        CommonUILevelData commonData = new CommonUILevelData();
        commonData.Button1 = LoadGameTexture("level1Button.png");
        commonData.Button2 = LoadGameTexture("level2Button.png");
        commonData.Button3 = LoadGameTexture("level3Button.png");
        commonData.IntroPanel = LoadPackTexture("introPanel.png");
        commonData.TitleColor = ChildManager.CurrentChild.CurrentContent.Pack.fontColor;
        commonData.HelpPanel = LoadPackTexture("helpPanel.png");
        commonData.Help = Model.HelpScreen.LoadTextureFromDisk();
        commonData.HelpOverlay = Model.HelpOverlay.LoadTextureFromDisk();
        commonData.HelpClose = LoadPackTexture("helpCloseButton.png");
        commonData.QuitYes = LoadPackTexture("quitYesButton.png");
        commonData.QuitNo = LoadPackTexture("quitNoButton.png");
        commonData.ExitGame = LoadPackTexture("moreButton.png");
        commonData.GoToStickers = LoadPackTexture("stickerButton.png");
        commonData.Continue = LoadPackTexture("playAgainButton.png");
        commonData.GameOverPanel = LoadPackTexture("gameOverPanel.png");
        commonData.WellDone = Model.WellDone.LoadTextureFromDisk();
        commonData.WellDonePosition = Model.WellDonePosition;
        commonData.GameCompleteScoreLabelPosition = Model.GameCompleteScoreLabelPosition;
        commonData.Camera = LoadGameTexture(Model.CameraSprite);
        commonData.Tick = LoadGameTexture(Model.TickSprite);

        // A tick sprite only counts as available when the model names one and that file exists in
        // the game's asset folder.
        if (Model.TickSprite == null)
        {
            Model.IsTickSpriteAvailable = false;
        }
        else
        { 
            Model.IsTickSpriteAvailable = File.Exists( Path.Combine( Model.AssetPath, Model.TickSprite ) );
        }

        commonData.Unlock = Model.LevelUnlockImage.LoadTextureFromDisk();

        CommonUI.SetLevelImages(commonData);
    }

    /// <summary>
    /// Returns null for a null name, so optional sprites such as the camera and tick images simply
    /// give no texture.
    /// </summary>
    public Texture2D LoadGameTexture( string name, bool readable = false ) {
		if( name == null ) {
			return null;
		}

		string path = Path.Combine(Model.AssetPath, name);
        return path.LoadTextureFromDisk(readable);
    }

    public Texture2D LoadPackTexture(string name)
    {
        if (name == null)
        {
            return null;
        }

        string path = Path.Combine( ChildManager.CurrentChild.CurrentContent.Pack.assetPath, name);
        return path.LoadTextureFromDisk();
    }

	/// <summary>
	/// Waits the given number of seconds and then calls StartGame.
	/// </summary>
	private IEnumerator StartIntroWithDelay( float delay )
	{
		yield return new WaitForSeconds( delay );
		StartGame ();
	}

	/// <summary>
	/// Video, story and sticker content go straight to a delayed StartGame. Other content with more
	/// than one level shows the level chooser, and content with a single level selects level 0 at
	/// once.
	/// </summary>
	public virtual void Intro()
	{
		ContentState = ContentStateTypes.Intro;
		Content content = ChildManager.CurrentChild.CurrentContent;
		if (content.Type == "video" || content.Type == "story" || content.Type == "sticker") {
			StartCoroutine( StartIntroWithDelay( IntroDelay ) );
			return;
		}

		int stickerCount = ChildManager.CurrentChild.Stickers.Count(s => s.ContentTitle == content.Title);
		if (Model.Levels.Count > 1) {
			if (Model.LevelsUnlocked) {
				CommonUI.UnlockedLevel = 3;
			} else {
				// Each sticker earned for this content unlocks one more level: with 1 sticker,
				// levels 1 and 2 are open.
				CommonUI.UnlockedLevel = stickerCount + 1;
			}
			CommonUI.NumberOfStickers = stickerCount;
			CommonUI.ShowChooseLevel();
			// The unlock particle plays on the chooser child at index stickerCount, which is the
			// newest unlocked button (child 1 when one sticker is owned); from 3 stickers on, it
			// is skipped.
			if (stickerCount <= 2) {
				PlayParticleAt(CommonUI.transform.Find("ChooseLevelPanel").GetChild(stickerCount), Model.LevelUnlockParticle);
			}
		} else {
			SelectLevel (0);
		}
	}
	
	/// <summary>
	/// Indexes Model.Levels by LevelNum, which is -1 until SelectLevel runs.
	/// </summary>
	public LevelModel CurrentLevel
	{
		get{ return Model.Levels[LevelNum];}
	}
	
	/// <summary>
	/// A new level goes through LoadLevelData, which is empty here and overridden by subclasses.
	/// Picking the same level again skips loading and goes straight to OnLoadLevelDataCompleted.
	/// </summary>
	public void SelectLevel(int level)
	{
		LevelSelected = level;
		LastLevelNum = LevelNum;
		LevelNum = level;

		if (LevelNum != LastLevelNum) {
			LoadLevelData ();
		} else {
			OnLoadLevelDataCompleted();
		}
	}
	
	/// <summary>
	/// Compares the same numbers SelectLevel set: a new level goes through LevelReady, a repeated
	/// one goes straight to RevealLevel.
	/// </summary>
	public void OnLoadLevelDataCompleted()
	{
		if (LevelNum != LastLevelNum) {
			LevelReady ();
		}
		else {
			RevealLevel ();
		}
	}
	
	/// <summary>
	/// Video content never starts here. Multi-level content goes through the overridable
	/// RevealLevel, and single-level content starts at once.
	/// </summary>
	public virtual void LevelReady()
	{
		Content content = ChildManager.CurrentChild.CurrentContent;
		if (content.Type != "video") {
			if (Model.Levels.Count > 1) {
				RevealLevel ();
			} else {
				StartGame ();
			}
		}
	}
	
	public virtual void RevealLevel()
	{
		StartGame ();
	}

	public virtual void StartGame()
	{
		// Clears the update flag, sets the state to Playing, and shows only the Game panel.
		UnscheduleUpdate();
		ContentState = ContentStateTypes.Playing;
		CommonUI.HideStickers();

		Splash.Hide();
		EndBoard.Hide();
		Game.Show();
		
		Content content = ChildManager.CurrentChild.CurrentContent;
		int numTimesPlayed = ChildManager.CurrentChild.NumberOfContentLogsForContent( content );
		// The help voice-over plays only while the content has fewer than 4 play logs, i.e. on
		// counts 0 to 3.
		if( numTimesPlayed < 4 ){
			PlayVO("vo_help");
		}
		
		var analyticsType = ChildManager.CurrentChild.CurrentContent.DMOAnalyticsType;
		var dataDetails = new Dictionary<string, object>();
		dataDetails.Add("context", ChildManager.CurrentChild.CurrentContent.Pack.DMOAnalyticsId );
		dataDetails.Add("player_id", ChildManager.CurrentChild.IdNum);
		// Gives "start_video" for video content and "start_game" for every other type.
		dataDetails.Add ("action", "start_" + (analyticsType.Equals("video") ? analyticsType : "game"));
		dataDetails.Add("type", analyticsType);
		dataDetails.Add("message", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
		dataDetails.Add("level", LevelSelected);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("game_action", dataDetails);
	}
	
	/// <summary>
	/// Resets the game over flag and runs Intro again, so multi-level content shows the level
	/// chooser once more.
	/// </summary>
	public void Replay()
	{
		IsGameOver = false;
		Intro ();	
	}
	
	/// <summary>
	/// Coroutine. When the model has a game complete popup, it shows the end board and waits for
	/// the length of "vo_end" before the game over panel appears; without a popup, the panel shows
	/// at once.
	/// </summary>
	public IEnumerator GameOver()
	{	
		CommonUI.IsTickButtonVisible = false;
		CommonUI.IsCameraButtonVisible = false;
		CommonUI.HideClockAndScore();
		IsGameOver = true;
		StopSpotAnimations();
		ContentState = ContentStateTypes.GameOver;
		
		if( Model.GameCompletePopup != null ) {
			ShowGameCompletePopup();
			float wait = SoundManager.Instance.GetGameSoundLength("vo_end");
			yield return new WaitForSeconds( wait );
			
			CommonUI.HideScore();
			CommonUI.HideTryAgain();
			CommonUI.HideWellDoneAnimation();
		}
		
		ShowGameOverPanel();
		
		// Game over analytics event.
		var dataDetails = new Dictionary<string, object>();
		dataDetails.Add("context", ChildManager.CurrentChild.CurrentContent.Pack.DMOAnalyticsId );
		dataDetails.Add("player_id", ChildManager.CurrentChild.IdNum);
		dataDetails.Add("action", "completed_game");
		dataDetails.Add("type", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsType);
		dataDetails.Add("message", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId );
		dataDetails.Add("level", LevelSelected);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("game_action", dataDetails);
	}
	
	public void PlayLocalVO( string voname ) {
	}	
	
	/// <summary>
	/// Plays the named clip through SoundManager.PlayGameSound.
	/// </summary>
	public void PlayVO(string voname)
	{
		SoundManager.Instance.PlayGameSound(voname);
	}
	
	public float GetVOLength(string voname)
	{
		return SoundManager.Instance.GetGameSoundLength(voname);
	}
	
	/// <summary>
	/// Rubout, sequence and placement games always play the end voice-over. Other types play it and
	/// show the score, or on a score of 0 play the wrong answer sound and show "try again". The
	/// listed types also get the well-done animation with particles.
	/// </summary>
	public virtual void ShowGameCompletePopup()
	{
		CommonUI.ShowStickers();

		Splash.Hide();
		CommonUI.HideClockAndScore();
		ShowEndBoardIn();

		String type = ChildManager.CurrentChild.CurrentContent.Type;

		if (type != "ruboutgame" && type != "sequencegame" && type != "placementgame")
		{
			if( CommonUI.Score.CurrentScore == 0 ) {
                SoundManager.Instance.PlaySound((int)SoundEffectType.Alert_WrongAnswer, true);
                CommonUI.ShowTryAgain();
			}
			else
			{
				PlayVO("vo_end");
				CommonUI.ShowScore();
			}
		}
		else {
			PlayVO("vo_end"); 
		}

		if (type == "catchinggame" || type == "ruboutgame" || type == "whackamole" || type == "placementgame" || type == "sequencegame")
		{
			CommonUI.StartWellDoneAnimation();
			PlayParticleAt(CommonUI.transform.Find("WellDone"), WellDoneParticleAsset);
		}
	}

	private void ShowEndBoardIn()
	{
		EndBoard.Show();
        StartCoroutine(AnimateEndBoardIn());
    }

    /// <summary>
    /// Fades the end board background from transparent to white over one second of Time.time. Lerp
    /// clamps past 1, and the colour is set to full white at the end in case the last frame landed
    /// short.
    /// </summary>
    IEnumerator AnimateEndBoardIn()
    {
        Image image = EndBoard.transform.Find("Background").GetComponent<Image>();        
        float time = Time.time;
        float totalTime = 1f;
        float timePassed = 0;
        do
        {
            image.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, timePassed / totalTime);
            
            yield return new WaitForEndOfFrame();
            timePassed = Time.time - time;
        } while (timePassed < totalTime);
        image.color = Color.white;
    }

    private void ShowEndBoardOut()
	{
		EndBoard.Hide();
	}
	
	public void TouchBegan( Vector2 point )
	{
	}
	
	/// <summary>
	/// Resets the panels to the splash view and starts the Loading coroutine, which leads into
	/// Intro after one second.
	/// </summary>
	public void ShowSplash()
	{
		CommonUI.HideStickers();

        Splash.Show ();
        Game.Hide ();
        CommonUI.HideClockAndScore();

        EndBoard.Hide();
        StartCoroutine(Loading());
    }
	
	/// <summary>
	/// Rebuilds the spot animation objects for the current level and returns early, with a log, if
	/// the layer or the prefab is missing.
	/// </summary>
	public void BuildSpotAnimations()
	{
		Transform spotAnimationsGO = transform.Find("Game/SpotAnimations");
		if( spotAnimationsGO == null || SpotAnimationPrefab == null ) {
			Debug.Log( "No SpotAnimations or SpotAnimationPrefab layer in scene." );
			return;
		}
		
        // Old spot objects are removed first, so calling this again does not stack duplicates.
        spotAnimationsGO.gameObject.DeleteAllChildren ();
		
        foreach (XAnimation spotAnim in CurrentLevel.SpotAnimations)
        {
			GameObject go = GameObject.Instantiate( SpotAnimationPrefab );
            RectTransform rt = go.GetComponent<RectTransform>();
			// SetParent keeps the world transform by default, so the local scale is reset to one
			// afterwards.
			go.transform.SetParent( spotAnimationsGO );
            rt.anchoredPosition = spotAnim.Position;
            rt.localScale = Vector3.one;

            SpriteLib.UguiAnimationRenderer renderer = go.GetComponent<SpriteLib.UguiAnimationRenderer>();
            foreach (KeyValuePair<string, AnimationUnit> animation in spotAnim.Animations)
            {
                // Frames.x and Frames.y are cast to ints as the frame range, and each frame lasts
                // 0.04 seconds, which is 25 frames per second.
                SpriteLib.AnimationDefinition animationDefinition = SpriteLib.AnimationDefinition.CreateAnimation(SpriteLib.SpriteCache.Instance, animation.Value.FrameName, (int)animation.Value.Frames.x, (int)animation.Value.Frames.y, 0.04f);
                renderer.AddAnimation(animation.Value.AnimationName, animationDefinition);
            }

			// Keeps the controller on the XAnimation so Start and StopSpotAnimations can pause or
			// resume it later.
			spotAnim.Controller = go.GetComponent<SpotAnimationController2> ();
			// Each spot starts playing the first animation in its dictionary.
			string key = spotAnim.Animations.First().Key;
			renderer.PlayAnimation(key, null);
        }
    }
	
	public void StartSpotAnimations()
	{

		foreach( XAnimation anim in CurrentLevel.SpotAnimations ) {
			if( anim != null && anim.Controller != null ){
				anim.Controller.IsPaused = false;
			}
		}
	}
	
	/// <summary>
	/// Any exception while pausing is logged and swallowed, so GameOver carries on.
	/// </summary>
	public void StopSpotAnimations()
	{
		try {
			foreach( XAnimation anim in CurrentLevel.SpotAnimations ) {
				if( anim != null && anim.Controller != null ){
					anim.Controller.IsPaused = true;
				}
			}
		} catch( Exception e ) {
			Debug.Log( e.Message );
		}
	}

	public void PlaySpotAnimations(string name)
	{
		
	}
	
	/// <summary>
	/// Awards stickers in order: with 3 stickers in the content and 1 owned, contentStickers[1] is
	/// given and saved. Sticker content never awards one, and once all are owned only the well-done
	/// panel shows.
	/// </summary>
	public void ShowGameOverPanel()
	{
		EndBoard.Hide();
		
		Game.Show ();
		
		Content content = ChildManager.CurrentChild.CurrentContent;
		int stickerCount = ChildManager.CurrentChild.Stickers.Count(s => s.ContentTitle == content.Title);
		Sticker[] contentStickers = content.Stickers.ToArray();
		bool newStickerAwarded = stickerCount < contentStickers.Length;
		
		if (content.Type == "sticker")
		{
			newStickerAwarded = false;
		}
		
		if (newStickerAwarded)
		{
            Sticker sticker = contentStickers[stickerCount];
			ChildManager.CurrentChild.AddStickersObject(sticker);
			ChildManager.CurrentChild.SaveOwnedStickers();
			CommonUI.ShowWellDoneSticker();
			SpriteLib.SpriteFrame frame = SpriteLib.SpriteCache.Instance.GetFrameByName(sticker.Image);
			CommonUI.ShowAwardedSticker(frame);
			PlayParticleAt(CommonUI.transform.Find("WellDoneStickerPanel"), StickerParticleAsset);
			
			//metric call for sticker awarded.
			string id =  String.Concat(ChildManager.CurrentChild.Name, ChildManager.CurrentChild.IdNum);
			
			var dataDetails = new Dictionary<string, object>();
			dataDetails.Add("context", ChildManager.CurrentChild.CurrentContent.Pack.DMOAnalyticsId );
			dataDetails.Add("player_id", id);
			dataDetails.Add ("action", "sticker_award");
			dataDetails.Add("type", sticker.Image);
			dataDetails.Add("message", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId );
			dataDetails.Add("level", LevelSelected);
			DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("game_action", dataDetails);
            SoundManager.Instance.PlaySound((int)SoundEffectType.Interface_WellDoneSticker, true);
		}
		else
		{
			CommonUI.ShowWellDone();
			SoundManager.Instance.PlaySound((int)SoundEffectType.Interface_WellDone, true);
			AddStickers();
		}
	}
	
	/// <summary>
	/// Only refreshes CommonUI's sticker count for the current content, counted by title.
	/// </summary>
	private void AddStickers()
	{
		Content content = ChildManager.CurrentChild.CurrentContent;
		int stickerCount = ChildManager.CurrentChild.Stickers.Count(s => s.ContentTitle == content.Title);
		
		CommonUI.NumberOfStickers = stickerCount;		
	}
	
	//Custom particle support
	
	private void PlayParticleAt( Transform parent, TextAsset asset ) {
		GameObject particleGO = Instantiate( Particle ); 
        CustomParticleSystem particle = particleGO.GetComponent<CustomParticleSystem>();
        particleGO.transform.SetParent(parent, false);
		particleGO.transform.SetAsLastSibling ();
		particle.EmitterFile = asset;
		particle.InitFromFile ();
		particle.emitterOrigin = parent.gameObject;
		particle.resetSystem ();
		
		StartCoroutine( ParticleDone(  particleGO ));
	}

	/// <summary>
	/// Same as the TextAsset overload, but reads the emitter file from disk as raw bytes.
	/// </summary>
	private void PlayParticleAt( Transform parent, string path ) {
		GameObject particleGO = Instantiate( Particle ); 
        CustomParticleSystem particle = particleGO.GetComponent<CustomParticleSystem>();
		particleGO.transform.SetParent(parent, false);
		particleGO.transform.SetAsLastSibling ();
        particle.InitWithByteArray(File.ReadAllBytes(path));
        particle.emitterOrigin = parent.gameObject;
		particle.resetSystem ();

		StartCoroutine( ParticleDone(  particleGO ));
	}

	/// <summary>
	/// Stops and disables the particle system before destroying its object two seconds after it
	/// starts.
	/// </summary>
	private IEnumerator ParticleDone( GameObject go )
	{
		yield return new WaitForSeconds( 2.0f );
		go.GetComponent<CustomParticleSystem> ().stopSystem ();
		go.GetComponent<CustomParticleSystem> ().Disable ();
		Destroy (go);
	}
	
	//Update Scheduling
	public void ScheduleUpdate()
	{
		IsUpdateScheduled = true;		
	}

	public void UnscheduleUpdate()
	{
		IsUpdateScheduled = false;
	}
}
