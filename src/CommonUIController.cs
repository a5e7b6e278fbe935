/*
 * Drives the shared in-game overlay. Awake caches child objects by path, and SetLevelImages
 * restyles them from a CommonUILevelData. Popup panels are opened and closed through a stack, so
 * closing one reopens the panel beneath it. Modal panels pause content, dim the screen and hide
 * the back, help, camera and tick buttons, and ResetComponentsVisibility undoes this on every
 * close. Button clicks arrive as integer codes in OnPanelButtonClick, which closes panels, logs
 * navigation analytics and raises LevelSelected, ContentPaused or UIActionGenerated for the owning
 * game; Escape presses in Update go through the same paths.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Disney.DMOAnalytics;
using SmartLocalization;
using SmartLocalization.Deprecated;
using SpriteLib;
using UnityEngine.UI;

public class CommonUIController : MonoBehaviour
{
    public delegate void LevelSelectedEventHandler(int level);
    public delegate void ContentPausedEventHandler(bool paused);
    public delegate void UIActionGeneratedEventHandler(UIActions action);
    public enum UIActions
    {
        LeaveGame,
        GoToStickers,
        Continue,
        Camera,
        Tick,
    }


    /// <summary>
    /// These are child objects cached by path in Awake, and every method below assumes Awake has
    /// run.
    /// </summary>
    GameObject BackButton;
    GameObject HelpButton;
    GameObject SemitransparentBackground;
    GameObject Stickers;
    GameObject TickButton;
    GameObject CameraButton;
    /// <summary>
    /// There are five sticker slots, matched to the children Sticker1 to Sticker5; this length sets
    /// how many slots UpdateNumberOfStickers lights or dims.
    /// </summary>
    Image[] StickerImages = new Image[5];
    Image ProgressBarFill;
    GameObject ProgressBar;
    /// <summary>
    /// Index i holds the button and the lock icon for ChooseLevelPanel/Level(i+1).
    /// </summary>
    Button[] LevelButtons = new Button[3];
    GameObject[] LevelLockedIcon = new GameObject[3];

    PanelAnimatorController ChooseLevelController;
    PanelAnimatorController HelpController;
    PanelAnimatorController LeaveGameController;
    PanelAnimatorController WellDoneController;
    PanelAnimatorController WellDoneStickerController;
    Image WellDoneStickerImage;

    public ClockController Clock;
    public ScoreController Score;

    /* Help Animations */
    public bool IsVerticalHelpMovement;

    /// <summary>
    /// Holds the open panels with the one on screen at the top; panels underneath are hidden but
    /// kept so they can be reopened when the top one closes.
    /// </summary>
    Stack<PanelAnimatorController> VisiblePanels = new Stack<PanelAnimatorController>();

    #region UI properties
    #region UI properties with side effects
    int _NumberOfStickers = 0;
    public int NumberOfStickers
    {
        get { return this._NumberOfStickers; }
        set
        {
            this._NumberOfStickers = value;
            UpdateNumberOfStickers();
        }
    }

    /// <summary>
    /// Slots below the count are opaque and the rest are half transparent. For example, 2 stickers
    /// gives alphas 1, 1, 0.5, 0.5, 0.5; a count above 5 lights every slot, and zero or less dims
    /// all of them.
    /// </summary>
    void UpdateNumberOfStickers()
    {
        for (int i = 0; i < StickerImages.Length; i++)
        {
            float alpha = (i < NumberOfStickers) ? 1.0f : 0.5f;
            this.StickerImages[i].color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
    }

    int _UnlockedLevel = 0;
    public int UnlockedLevel
    {
        get { return this._UnlockedLevel; }
        set
        {
            this._UnlockedLevel = value;
            UpdateUnlockedLevel();
        }
    }

    /// <summary>
    /// Buttons are compared 1-based against UnlockedLevel. With UnlockedLevel = 2, Level1 and
    /// Level2 are interactable while Level3 is disabled and shows its lock; 0 locks all three.
    /// </summary>
    void UpdateUnlockedLevel()
    {
        for (int i = 0; i < LevelButtons.Length; i++)
        {

            bool isLocked = (i + 1) > UnlockedLevel;
            this.LevelButtons[i].interactable = !isLocked;
            this.LevelLockedIcon[i].SetActive(isLocked);
        }
    }
    #endregion

    public void ShowStickers()
    {
        Stickers.Show();
    }

    public void HideStickers()
    {
        Stickers.Hide();
    }

    public void StartWellDoneAnimation()
    {
        var obj = transform.Find("WellDone");
        obj.gameObject.SetActive(true);
        obj.GetComponent<WellDoneAnimatorController>().StartAnimation();
    }

    public void HideWellDoneAnimation()
    {
        var obj = transform.Find("WellDone");
        obj.gameObject.SetActive(false);
    }

    public void ShowTryAgain()
    {
        var obj = transform.Find("TryAgain");
        obj.gameObject.SetActive(true);
    }

    public void HideTryAgain()
    {
        var obj = transform.Find("TryAgain");
        obj.gameObject.SetActive(false);
    }

    public void ShowScore()
    {
        var obj = transform.Find("Score");
        obj.gameObject.SetActive(true);
    }

    public void HideScore()
    {
        var obj = transform.Find("Score");
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// The backing flag keeps the wanted state even while ShowPanel has hidden the button, so
    /// ResetComponentsVisibility can show it again.
    /// </summary>
    public bool IsTickButtonVisible
    {
        get
        {
            return _IsTickButtonVisible;
        }
        set
        {
            _IsTickButtonVisible = value;
            if (value)
            {
                TickButton.Show();
            }
            else
            {
                TickButton.Hide();
            }
        }
    }

    public bool IsCameraButtonVisible
    {
        get
        {
            return _IsCameraButtonVisible;
        }
        set
        {
            _IsCameraButtonVisible = value;
            if (value)
            {
                CameraButton.Show();
            }
            else
            {
                CameraButton.Hide();
            }
        }
    }

    bool _IsTickButtonVisible;

    bool _IsCameraButtonVisible;

    #endregion

    #region UI Logic

    /// <summary>
    /// Must run before any property setter or panel method, since those use the arrays and
    /// references filled here. A child path that is not found makes Find return null, and the
    /// chained call then throws.
    /// </summary>
    void Awake()
    {
        BackButton = this.transform.Find("Back").gameObject;
        HelpButton = this.transform.Find("Help").gameObject;
        SemitransparentBackground = this.transform.Find("SemitransparentBackground").gameObject;
        Stickers = this.transform.Find("Stickers").gameObject;
        TickButton = this.transform.Find("Tick").gameObject;
        CameraButton = this.transform.Find("Camera").gameObject;

        ChooseLevelController = this.transform.Find("ChooseLevelPanel").GetComponent<PanelAnimatorController>();
        HelpController = this.transform.Find("HelpPanel").GetComponent<PanelAnimatorController>();
        LeaveGameController = this.transform.Find("LeaveGamePanel").GetComponent<PanelAnimatorController>();
        WellDoneController = this.transform.Find("WellDonePanel").GetComponent<PanelAnimatorController>();
        WellDoneStickerController = this.transform.Find("WellDoneStickerPanel").GetComponent<PanelAnimatorController>();
        WellDoneStickerImage = this.transform.Find("WellDoneStickerPanel").Find("Sticker").GetComponent<Image>();

        for (int i = 0; i < StickerImages.Length; i++)
        {
            StickerImages[i] = this.transform.Find("Stickers/Sticker" + (i + 1)).GetComponent<Image>();
        }

        for (int i = 0; i < LevelButtons.Length; i++)
        {
            LevelButtons[i] = this.transform.Find("ChooseLevelPanel/Level" + (i + 1)).GetComponent<Button>();
            LevelLockedIcon[i] = this.transform.Find("ChooseLevelPanel/Level" + (i + 1) + "/Lock").gameObject;
        }

        InitProgressBar();
    }

    void Start()
    {
        // Start runs after every Awake, so all cached references exist when the overlay is put
        // into its no-panel state.
        ResetComponentsVisibility();
    }

    public void Update()
    {
        // If the back button is visible, no modal panel is open, so Escape asks to leave; Choose
        // Level is non-modal, so Escape there opens Leave Game on top of it. Otherwise Escape
        // closes Leave Game or Help, acts as the exit button (-10) on either Well Done panel, and
        // does nothing on other panels.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (BackButton.GetIsVisible())
            {
                /* If backbutton is shown, no panel is open, then show the LeaveGamePanel */
                ShowLeaveGame();
            }
            else if (VisiblePanels.Count > 0)
            {
                var currentPanel = VisiblePanels.Peek();

                if (currentPanel == LeaveGameController || currentPanel == HelpController)
                {
                    HideCurrentPanel();
                }
                else if (currentPanel == WellDoneController || currentPanel == WellDoneStickerController)
                {
                    OnPanelButtonClick(-10);
                }
            }
        }
    }

    /// <summary>
    /// Returns to the unpaused, undimmed look. Camera and tick are re-shown only when their flags
    /// are true; a false flag leaves those buttons untouched.
    /// </summary>
    public void ResetComponentsVisibility()
    {
        RaiseContentPaused(false);
        SemitransparentBackground.Hide();
        BackButton.Show();
        HelpButton.Show();

        if (_IsCameraButtonVisible)
        {
            IsCameraButtonVisible = true;
        }

        if (_IsTickButtonVisible)
        {
            IsTickButtonVisible = true;
        }
    }
    #endregion

    #region Toggling Popup Panels
    public void ShowHelp()
    {
        // Logs a navigation event with the current content's analytics id before the panel opens.
        var info = new Dictionary<string, object>();
        info.Add("button_pressed", "help_game");
        info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
        info.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);

        ShowPanel(HelpController);
        // The overlay animation starts after ShowPanel, using the content Type as the game code
        // and IsVerticalHelpMovement as isVertical.
        var helpOverlay = HelpController.transform.Find("HelpOverlay").GetComponent<HelpOverlayAC>();
        var gameCode = ChildManager.CurrentChild.CurrentContent.Type;
        var isVertical = IsVerticalHelpMovement;
        helpOverlay.StartAnimation(gameCode, isVertical);
    }

    public void ShowPause()
    {
        // Unlike ShowHelp, this opens Help only when no panel is open, and it logs no analytics.
        if (VisiblePanels.Count == 0)
        {
            ShowPanel(HelpController);
            var helpOverlay = HelpController.transform.Find("HelpOverlay").GetComponent<HelpOverlayAC>();
            var gameCode = ChildManager.CurrentChild.CurrentContent.Type;
            var isVertical = IsVerticalHelpMovement;
            helpOverlay.StartAnimation(gameCode, isVertical);
        }
    }

    public void ShowChooseLevel()
    {
        // Choose Level is non-modal: content is not paused, nothing is dimmed, and back and help
        // stay visible, but camera and tick are still hidden.
        ShowPanel(ChooseLevelController, false);
    }

    public void ShowLeaveGame()
    {
        var info = new Dictionary<string, object>();
        info.Add("button_pressed", "back_endgame");
        info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
        info.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);

        ShowPanel(LeaveGameController);
    }

    public void ShowWellDone()
    {
        ShowPanel(WellDoneController);
    }

    /// <summary>
    /// Only sets the sticker sprite and its size; ShowWellDoneSticker opens the panel.
    /// </summary>
    public void ShowAwardedSticker(SpriteFrame sf)
    {

        WellDoneStickerImage.SetSprite(sf);
        WellDoneStickerImage.SetNativeSize();
    }

    public void ShowWellDoneSticker()
    {
        ShowPanel(WellDoneStickerController);
    }

    void ShowPanel(PanelAnimatorController panel, bool isModal = true)
    {

        // Hides the current top panel without popping it, so it comes back when this one closes.
        // For example, opening Help over Choose Level gives the stack [ChooseLevel, Help] with
        // only Help shown. This step runs ResetComponentsVisibility, which raises
        // ContentPaused(false) before the modal branch raises true.
        HidePreviousPanel();
        if (isModal)
        {
            RaiseContentPaused(true);
            SemitransparentBackground.Show();

            BackButton.Hide();
            HelpButton.Hide();
        }

        // Camera and tick are hidden for every panel, modal or not, and their flags stay as they
        // were.
        CameraButton.Hide();
        TickButton.Hide();

        panel.Show();
        VisiblePanels.Push(panel);
    }



    #region Panel actions

    public void HideHelp()
    {
        HidePanel(HelpController);
    }

    public void HideChooseLevel()
    {
        HidePanel(ChooseLevelController);
    }

    public void HideLeaveGame()
    {
        HidePanel(LeaveGameController);
    }

    public void HideWellDone()
    {
        HidePanel(WellDoneController);
    }

    public void HideWellDoneSticker()
    {
        HidePanel(WellDoneStickerController);
    }

    public void HideCurrentPanel()
    {
        // Does nothing when no panel is open.
        if (VisiblePanels.Count > 0)
        {
            HidePanel(VisiblePanels.Peek());
        }
    }

    void HidePanel(PanelAnimatorController panel, bool andRestorePrevious = true)
    {
        // Every close first restores the no-panel look, and a reopened panel then reapplies its
        // own modal state.
        ResetComponentsVisibility();

        panel.Hide();
        // When false, as when called from HidePreviousPanel, the panel stays on the stack.
        // Otherwise the top entry is popped whichever panel was passed; Stack.Pop throws on an
        // empty stack, so this should be called only while a panel is open.
        if (andRestorePrevious)
        {
            VisiblePanels.Pop();
            ReshowPreviousPanel();
        }
    }

    protected void ReshowPreviousPanel()
    {
        if (VisiblePanels.Count > 0)
        {
            // Pops rather than peeks because ShowPanel pushes the panel again. For example,
            // closing Help over Choose Level leaves [ChooseLevel], not two copies.
            var nextPanelToOpen = VisiblePanels.Pop();
            // Modality is not stored, so it is rebuilt here: only Choose Level reopens non-modal,
            // and every other panel reopens modal.
            bool isModal = nextPanelToOpen != ChooseLevelController;
            ShowPanel(nextPanelToOpen, isModal);
        }
    }

    void HidePreviousPanel()
    {
        if (VisiblePanels.Count > 0)
        {
            var panel = VisiblePanels.Peek();
            HidePanel(panel, false);
        }
    }


    #endregion

    #region On Button Clicks


    /// <summary>
    /// Codes 0 to 2 are zero-based level indices passed unchanged to LevelSelected. -2 closes Leave
    /// Game, -3 confirms leaving, and -10 exits from a Well Done panel and is also sent by Escape.
    /// -11 and -23 go to stickers from different panels, -12 continues, and -21 (camera) and -22
    /// (tick) raise actions without touching panels. Any other value is only logged.
    /// </summary>
    public void OnPanelButtonClick(int buttonIndex)
    {
        /* Level buttons */
        if (buttonIndex == 0 || buttonIndex == 1 || buttonIndex == 2)
        {
            HideChooseLevel();
            RaiseLevelSelected(buttonIndex);
            /* Leave game buttons */
        }
        else if (buttonIndex == -2)
        {
            HideLeaveGame();
        }
        else if (buttonIndex == -3)
        {
            HideLeaveGame();
            RaiseUIActionGenerated(UIActions.LeaveGame);

            /* Dict DMOAnalytics : quit, page_view_games_and_challenges  */
            var info = new Dictionary<string, object>();
            info.Add("button_pressed", "quit");
            // Quit and -10 log DMOAnalyticsType as from_location with the pack area as
            // destination, while the help, back and sticker events use DMOAnalyticsId.
            info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsType);
            info.Add("to_location", Constants.PAGE_VIEW_PACK_AREA);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);
        }
        else if (buttonIndex == -10)
        {
            HideCurrentPanel();
            RaiseUIActionGenerated(UIActions.LeaveGame);

            /* DMOAnalytics: back_2pack, page_view_games_and_challenges  */
            var info = new Dictionary<string, object>();
            info.Add("button_pressed", "back_2pack");
            info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsType);
            info.Add("to_location", Constants.PAGE_VIEW_PACK_AREA);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);

            /* Stickers buttons */
        }
        else if (buttonIndex == -11)
        {
            HideCurrentPanel();
            RaiseUIActionGenerated(UIActions.GoToStickers);

            /* Dict DMOAnalytics: sticker_icon, page_view_games_and_challenges.$game_id (for 2 game panel Sticker count and Score) */
            var info = new Dictionary<string, object>();
            info.Add("button_pressed", "sticker_icon");
            info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
            info.Add("to_location", string.Empty);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);

        }
        else if (buttonIndex == -12)
        {
            HideCurrentPanel();
            RaiseUIActionGenerated(UIActions.Continue);
            /* Camera & Tick buttons */
        }
        else if (buttonIndex == -21)
        {
            // Camera and tick are hidden while any panel is open, so these codes leave the panel
            // stack alone.
            RaiseUIActionGenerated(UIActions.Camera);
        }
        else if (buttonIndex == -22)
        {
            RaiseUIActionGenerated(UIActions.Tick);
        }
        else if (buttonIndex == -23)
        {
            HideCurrentPanel();
            RaiseUIActionGenerated(UIActions.GoToStickers);

            /* Dict DMOAnalytics: sticker_character, page_view_games_and_challenges.$game_id (for character complete/sticker panel) */
            var info = new Dictionary<string, object>();
            info.Add("button_pressed", "sticker_character");
            info.Add("from_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
            info.Add("to_location", string.Empty);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", info);
        }
        else
        {
            Debug.Log("CommonUIController: Unknown button pressed: " + buttonIndex);
        }
    }
    #endregion

    #region Events
    /* Event controller */
    public event LevelSelectedEventHandler LevelSelected;
    protected void RaiseLevelSelected(int level)
    {
        // Copying the delegate first keeps the null check and the call on the same subscriber
        // list, even if a handler unsubscribes in between; the two raisers below do the same.
        var handler = LevelSelected;
        if (handler != null)
        {
            handler(level);
        }
    }

    public event ContentPausedEventHandler ContentPaused;
    /// <summary>
    /// Each modal ShowPanel raises this with true and every ResetComponentsVisibility with false,
    /// so false can fire several times in a row.
    /// </summary>
    protected void RaiseContentPaused(bool paused)
    {
        var handler = ContentPaused;
        if (handler != null)
        {
            handler(paused);
        }
    }

    public event UIActionGeneratedEventHandler UIActionGenerated;
    protected void RaiseUIActionGenerated(UIActions action)
    {
        var handler = UIActionGenerated;
        if (handler != null)
        {
            handler(action);
        }
    }
    #endregion

    #endregion

    #region Level look setup
    /// <summary>
    /// These are the child paths restyled by SetLevelImages; they must match the hierarchy searched
    /// in Awake.
    /// </summary>
    const string CHOOSE_LEVEL_BUTTON_TEXTURE_1_PATH = "ChooseLevelPanel/Level1";
    const string CHOOSE_LEVEL_BUTTON_TEXTURE_2_PATH = "ChooseLevelPanel/Level2";
    const string CHOOSE_LEVEL_BUTTON_TEXTURE_3_PATH = "ChooseLevelPanel/Level3";
    const string PANEL_CHOOSE_LEVEL_PATH = "ChooseLevelPanel";
    const string TITLE_CHOOSE_LEVEL_PATH = "ChooseLevelPanel/Title";
    const string PANEL_HELP_PATH = "HelpPanel";
    const string PANEL_HELP_CONTENT_PATH = "HelpPanel/Content";
    const string PANEL_HELP_CLOSE_PATH = "HelpPanel/Close";
    const string TITLE_HELP_PATH = "HelpPanel/Title";
    const string TITLE_QUIT_NO_PATH = "LeaveGamePanel/No";
    const string TITLE_QUIT_YES_PATH = "LeaveGamePanel/Yes";
    const string PANEL_LEAVE_GAME_PATH = "LeaveGamePanel";
    const string TITLE_LEAVE_GAME_PATH = "LeaveGamePanel/Title";
    const string PANEL_WELL_DONE_PATH = "WellDonePanel";
    const string TITLE_WELL_DONE_PATH = "WellDonePanel/Title";
    const string BUTTON_WELL_DONE_EXIT_GAME_PATH = "WellDonePanel/ExitGame";
    const string BUTTON_WELL_DONE_GO_TO_STICKERS_PATH = "WellDonePanel/GoToStickers";
    const string BUTTON_WELL_DONE_CONTINUE_PATH = "WellDonePanel/Continue";
    const string PANEL_WELL_DONE_STICKER_PATH = "WellDoneStickerPanel";
    const string TITLE_WELL_DONE_STICKER_PATH = "WellDoneStickerPanel/Title";
    const string BUTTON_GAME_OVER_EXIT_GAME_PATH = "WellDoneStickerPanel/ExitGame";
    const string BUTTON_GAME_OVER_GO_TO_STICKERS_PATH = "WellDoneStickerPanel/GoToStickers";
    const string BUTTON_GAME_OVER_CONTINUE_PATH = "WellDoneStickerPanel/Continue";

    const string TICK_PATH = "Tick";
    const string CAMERA_PATH = "Camera";
    const string LEVEL_LOCKED_ICON_PATH = "ChooseLevelPanel/Level1/Lock";
    const string LEVEL_2_LOCKED_ICON_PATH = "ChooseLevelPanel/Level2/Lock";
    const string LEVEL_3_LOCKED_ICON_PATH = "ChooseLevelPanel/Level3/Lock";

    const string WELLDONE_PATH = "WellDone";
    const string GAME_COMPLETE_SCORE_PATH = "Score";

    internal void Hide()
    {
        gameObject.Hide();
    }

    internal void Show()
    {
        gameObject.Show();
    }

    /// <summary>
    /// IntroPanel is reused as the background of Choose Level, Leave Game and Well Done, and
    /// TitleColor colours every panel title. The same exit, stickers and continue textures go to
    /// both Well Done panels, and one Unlock texture goes to all three lock icons.
    /// </summary>
    internal void SetLevelImages(CommonUILevelData levelData)
    {
        /* Panel choose Level */
        SetImageTexture(CHOOSE_LEVEL_BUTTON_TEXTURE_1_PATH, levelData.Button1);
        SetImageTexture(CHOOSE_LEVEL_BUTTON_TEXTURE_2_PATH, levelData.Button2);
        SetImageTexture(CHOOSE_LEVEL_BUTTON_TEXTURE_3_PATH, levelData.Button3);
        SetImageTexture(PANEL_CHOOSE_LEVEL_PATH, levelData.IntroPanel);
        SetTextColor(TITLE_CHOOSE_LEVEL_PATH, levelData.TitleColor);

        /* Panel Help */
        SetImageTexture(PANEL_HELP_PATH, levelData.HelpPanel);
        SetImageTexture(PANEL_HELP_CONTENT_PATH, levelData.Help);
        SetImageTexture(PANEL_HELP_CLOSE_PATH, levelData.HelpClose);
        SetImageTexture("HelpPanel/HelpOverlay", levelData.HelpOverlay);
        SetTextColor(TITLE_HELP_PATH, levelData.TitleColor);

        /* Panel Leave Game */
        SetImageTexture(PANEL_LEAVE_GAME_PATH, levelData.IntroPanel);
        SetImageTexture(TITLE_QUIT_YES_PATH, levelData.QuitYes);
        SetImageTexture(TITLE_QUIT_NO_PATH, levelData.QuitNo);
        SetTextColor(TITLE_LEAVE_GAME_PATH, levelData.TitleColor);
        /* Panel Well DOne */
        SetImageTexture(PANEL_WELL_DONE_PATH, levelData.IntroPanel);
        SetImageTexture(BUTTON_WELL_DONE_EXIT_GAME_PATH, levelData.ExitGame);
        SetImageTexture(BUTTON_WELL_DONE_GO_TO_STICKERS_PATH, levelData.GoToStickers);
        SetImageTexture(BUTTON_WELL_DONE_CONTINUE_PATH, levelData.Continue);
        SetTextColor(TITLE_WELL_DONE_PATH, levelData.TitleColor);

        /* Panel Stickers */
        SetImageTexture(PANEL_WELL_DONE_STICKER_PATH, levelData.GameOverPanel);
        SetImageTexture(BUTTON_GAME_OVER_EXIT_GAME_PATH, levelData.ExitGame);
        SetImageTexture(BUTTON_GAME_OVER_GO_TO_STICKERS_PATH, levelData.GoToStickers);
        SetImageTexture(BUTTON_GAME_OVER_CONTINUE_PATH, levelData.Continue);
        SetTextColor(TITLE_WELL_DONE_STICKER_PATH, levelData.TitleColor);

        /* View Overrrides*/
        SetImageTextureAndPosition(WELLDONE_PATH, levelData.WellDone, Cocos2DToScreenPosition(levelData.WellDonePosition));
        SetImageTexture(TICK_PATH, levelData.Tick);
        SetImageTexture(CAMERA_PATH, levelData.Camera);
        SetImageTexture(LEVEL_LOCKED_ICON_PATH, levelData.Unlock);
        SetImageTexture(LEVEL_2_LOCKED_ICON_PATH, levelData.Unlock);
        SetImageTexture(LEVEL_3_LOCKED_ICON_PATH, levelData.Unlock);


        // The score label is only moved; its text is not set here.
        var scoreRect = this.transform.Find(GAME_COMPLETE_SCORE_PATH).GetComponent<RectTransform>();
        scoreRect.anchoredPosition = Cocos2DToScreenPosition(levelData.GameCompleteScoreLabelPosition);
    }

    /// <summary>
    /// Subtracts half the difference between game-screen size and screen size. For example, pos
    /// (100, 50) with GameScreen 1136x640 and Screen 1024x768 gives a difference of (112, -128),
    /// half of that is (56, -64), and the result is (44, 114).
    /// </summary>
    static Vector2 Cocos2DToScreenPosition(Vector2 pos)
    {
        var deviceResolution = Configuration.Resolution;
        /* (0, 0) in Camera Coordinate System is placed at the center of the screen */
        return pos - new Vector2(
            deviceResolution.GameScreenWidth - deviceResolution.ScreenWidth,
            deviceResolution.GameScreenHeight - deviceResolution.ScreenHeight) / 2;
    }

    void SetImageTexture(string name, Texture2D texture)
    {
        // Throws when no child matches the path, because Find returns null and its result is used
        // directly.
        transform.Find(name).GetComponent<Image>().SetTexture(texture);
    }

    void SetImageTextureAndPosition(string name, Texture2D texture, Vector2 position)
    {
        var obj = transform.Find(name);
        obj.GetComponent<Image>().SetTexture(texture);
        obj.GetComponent<Image>().SetNativeSize();
        obj.GetComponent<RectTransform>().anchoredPosition = position;
    }

    void SetTextColor(string name, Color color)
    {
        transform.Find(name).GetComponent<Text>().color = color;
    }

    #endregion

    #region Clock and Score in 2 games
    public void ShowClockAndScore()
    {
        var gameCode = ChildManager.CurrentChild.CurrentContent.Type;
        // Clock and score are shown only for the whackamole and catchinggame content types, and
        // other types leave them as they are; HideClockAndScore hides them regardless of type.
        if (gameCode == "whackamole" || gameCode == "catchinggame")
        {
            Clock.Show();
            Score.Show();
        }
    }

    public void HideClockAndScore()
    {
        Clock.Hide();
        Score.Hide();
    }

    #endregion

    #region Progress Bar
    /// <summary>
    /// Called from Awake, so ShowProgressBar works before Start.
    /// </summary>
    void InitProgressBar()
    {
        this.ProgressBar = this.transform.Find("ProgressBar").gameObject;
        this.ProgressBarFill = this.transform.Find("ProgressBar/Fill").GetComponent<Image>();
    }

    public void ShowProgressBar(float progressAmount)
    {
        this.ProgressBar.Show();
        // fillAmount runs from 0 to 1, so 0.25 fills a quarter of the bar.
        this.ProgressBarFill.fillAmount = progressAmount;
    }

    public void HideProgressBar()
    {
        this.ProgressBar.Hide();
    }

    #endregion
}
