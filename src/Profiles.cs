/*
 * Runs the profile screen as a state machine over the State enum: pick a profile, type a name,
 * pick a list avatar or take a camera photo, confirm it, delete a profile, or go on to the pack
 * menu. UI callbacks call ChangeState, which records the previous and current state and usually
 * calls UpdateView. UpdateView shows the panel for the new state, then hides the panel of the
 * previous one, so each transition depends on both values. Profiles are created and deleted
 * through ChildManager. Photo avatars are saved as JPG files under persistentDataPath/Photos. Page
 * views and button presses are logged to analytics as string-keyed dictionaries.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using Disney.DMOAnalytics;

public class Profiles : SceneMonoSingleton<Profiles>
{
    /// <summary>
    /// The declaration order matters: on Escape, Update falls back to CurrentState - 1, so
    /// reordering these values changes where Back leads.
    /// </summary>
    public enum State
    {
        None,
        SelectProfile,
        EnterName,
        SelectAvatar,
        PhotoAvatar,
        ConfirmAvatar,
        DeleteProfile,
        SelectPack,
    }

    public Image profileAvatar;
    public Text profileName;
    public InputField profileNameInputField;
    public GameObject exitPrompt;

    /// <summary>
    /// Index into ChildManager's imageSpriteList for the chosen avatar. It is -1 when a camera
    /// photo is used, and it resets to the last list index after a profile is created.
    /// </summary>
    private int avatarIndex;
    /// <summary>
    /// File name, not a path, of the photo inside the Photos folder; it is emptied whenever a list
    /// avatar is picked.
    /// </summary>
    private string photoName;

    private List<ProfileEntry> profileEntries = new List<ProfileEntry>();
    private int deleteProfileIndex;

    private State CurrentState { get; set; }
    private State PreviousState {get; set; }
    /// <summary>
    /// Time.time when ChangeState last ran; DeleteProfile and DeleteProfileCancel use it to time
    /// their guards.
    /// </summary>
    private float StateTime { get; set; }

    private WebCamTexture webCamTexture;
    private Texture2D destTex;

    /// <summary>
    /// The name panel's Accept button, shown only while the typed name is non-empty.
    /// </summary>
    private GameObject inputFieldValidate;

    public Animator background;
    private Animator topAnimator;
    private Animator bottomAnimator;
    private Animator nameAnimator;
    private Animator pictureAnimator;
    private Transform pictureTransform;
    private Animator deleteAnimator;
    private Transform deleteTransform;
    public SunController Sun;

    /// <summary>
    /// Reads -1 when no id has been stored yet; the setter calls PlayerPrefs.Save at once so the
    /// value survives an app kill.
    /// </summary>
    public int LastPlayedId
    {
        get
        {
            return PlayerPrefs.GetInt("LastPlayerId", -1);
        }

        set
        {
            PlayerPrefs.SetInt("LastPlayerId", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Re-entering the current state is ignored, except for PhotoAvatar, where a repeat call reruns
    /// the camera permission check in UpdateView. StateTime is stamped after the view update. With
    /// updateView false, the caller must call UpdateView itself once its own data is ready.
    /// </summary>
    public void ChangeState(State newState, bool updateView = true)
    {
        if (newState == CurrentState && newState != State.PhotoAvatar)
        {
            return;
        }

        PreviousState = CurrentState;
        CurrentState = newState;

        if (updateView)
        {
            UpdateView();
        }

        StateTime = Time.time;
    }

    /// <summary>
    /// avatarIndex starts at the last sprite index. Profile entries are collected from the children
    /// of "Center" in hierarchy order, which is the order ShowProfileButtons staggers them in.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        avatarIndex = ChildManager.Instance.imageSpriteList.Count - 1;
        InitAnimators();

        profileEntries = new List<ProfileEntry>();

        foreach (Transform child in transform.Find("Center"))
        {
            ProfileEntry entry = child.GetComponent<ProfileEntry>();
            profileEntries.Add(entry);
        }

        inputFieldValidate = transform.Find("Name").Find("Accept").gameObject;
    }

    private bool AnimatorsInitialized = false;
    /// <summary>
    /// The bottom bar comes from "BottomKFTU" or "Bottom" depending on Configuration.IsKFTU. A
    /// background animator already assigned in the inspector is kept.
    /// </summary>
    private void InitAnimators() {
        // get animators
        if(background == null) {
            background = transform.Find("Background").GetComponent<Animator>();
            }
        topAnimator = transform.Find("Top").GetComponent<Animator>();
        if(Configuration.IsKFTU) {
            bottomAnimator = transform.Find("BottomKFTU").GetComponent<Animator>();
        }
        else {
            bottomAnimator = transform.Find("Bottom").GetComponent<Animator>();
        }
        nameAnimator = transform.Find("Name").GetComponent<Animator>();
        pictureTransform = transform.Find("Picture");
        pictureAnimator = pictureTransform.GetComponent<Animator>();
        deleteTransform = transform.Find("Delete");
        deleteAnimator = deleteTransform.GetComponent<Animator>();

        AnimatorsInitialized = true;
    }

    void Start()
    {
        RefreshUI(true);
    }

    int LastHomeMessageIndex = 0; 

    /// <summary>
    /// A valid deep link takes priority and skips all state handling. Otherwise resetStates forces
    /// SelectProfile; if the screen is already there, ChangeState returns early and only the home
    /// message index advances.
    /// </summary>
    public void RefreshUI(bool resetStates)
    {
        if (DeepLinkManager.Instance.IsDeeplinkValid)
        {
            DeepLinkManager.Instance.handleDeeplinkCallback();
        }
        else
        {
            if (resetStates)
            {
                ChangeState(State.SelectProfile);
            }

            if (CurrentState == State.SelectProfile)
            {
                GetNextHomeMessage();
            }
        }
    }

    /// <summary>
    /// Cycles through CoreData.HomeMessage with a post-incremented counter. For example, with 3
    /// messages, calls 1 to 4 return items 0, 1, 2, 0. It returns null when there are none.
    /// </summary>
    private HomeMessage GetNextHomeMessage()
    {
        if (CoreData.HomeMessage.Count > 0)
        {
            return CoreData.HomeMessage[LastHomeMessageIndex++ % CoreData.HomeMessage.Count];
        }

        return null;
    }

    public void ToggleBackgroundMusic (bool on)
    {
        SoundManager.Instance.ToggleBackgroundMusic(on);
    }

    /// <summary>
    /// Taps are ignored until every profile button's inflate animation has finished, unless a deep
    /// link is being handled. An empty slot (GetChild returns null) starts profile creation. An
    /// existing child becomes CurrentChild, and its index is stored as LastPlayedId before moving
    /// to SelectPack.
    /// </summary>
    public void NewProfileName(int index)
    {
        if ( InflateAnimationHasFinished() || DeepLinkManager.Instance.IsDeeplinkValid ) {
            if (CurrentState == State.SelectProfile) {
                Child child = ChildManager.Instance.GetChild(index);

                if (child == null) {
                    ChangeState(State.EnterName);

                    Dictionary<string,object> ets = new Dictionary<string,object>();
                    ets.Add("location", Constants.PAGE_VIEW_CREATE_PROFILE_NAME);
                    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);
                }
                else {

                    Dictionary<string,object> ets = new Dictionary<string,object>();
                    ets.Add("button_pressed", "select_profile");
                    ets.Add("from_location", Constants.PAGE_VIEW_CHOOSE_PROFILE);
                    ets.Add("to_location", Constants.PAGE_VIEW_PACK_MENU);
                    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", ets);

                    
                    ChildManager.CurrentChild = child;
                    LastPlayedId = index;

                    ChangeState(State.SelectPack);
                    // The player id is the name and IdNum concatenated; for example, "Ann" with
                    // IdNum 2 gives "Ann2".
                    string playerId = child.Name + child.IdNum;
                    ets.Clear();
                    ets = new Dictionary<string,object>();
                    ets.Add("player_id", playerId);
                    ets.Add("player_name", child.Name);
                    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("player_info", ets);
                }

                // play tap audio
                SoundManager.Instance.PlayEffect(Effects.Click2);
            }
        }   
    }

    /// <summary>
    /// Sets both states directly instead of calling ChangeState, so StateTime is not updated.
    /// Setting PreviousState to EnterName makes UpdateView hide the name panel and the background.
    /// </summary>
    public void NewProfileNameBack()
    {
        CurrentState = State.SelectProfile;
        PreviousState = State.EnterName;
        profileNameInputField.text = string.Empty;
        UpdateView();
    }

    public void NewProfileAvatar()
    {
        ChangeState(State.SelectAvatar);

        Dictionary<string,object> ets = new Dictionary<string,object>();
        ets.Add("location", Constants.PAGE_VIEW_CREATE_PROFILE_AVATAR);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);
    }

    /// <summary>
    /// From ConfirmAvatar it returns to SelectAvatar. If the confirm screen came from a photo, the
    /// photo file just written by TakeSelfie is deleted first. From any other state it goes back to
    /// EnterName, and UpdateView then hides the picture panel because PreviousState is
    /// SelectAvatar.
    /// </summary>
    public void NewProfileAvatarBack()
    {
        if(CurrentState == State.ConfirmAvatar)
        {
            if (PreviousState == State.PhotoAvatar)
            {
                ChangeState(State.SelectAvatar);

                string photosFolder = Application.persistentDataPath + "/Photos";
                if (Directory.Exists(photosFolder))
                {
                    string filePath = photosFolder + "/" + photoName;
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            else
            {
                ChangeState(State.SelectAvatar);
            }
        }
        else
        {
            ChangeState(State.EnterName);
        }
    }

    public void AvatarPictureSelected(int index)
    {
        // Index 0 is the photo slot and opens the camera; any positive index goes straight to
        // confirmation. In both cases the sprite at that index is shown in the preview.
        ChangeState(index > 0 ? State.ConfirmAvatar : State.PhotoAvatar);

        profileAvatar.sprite = ChildManager.Instance.imageSpriteList[index];
        profileName.text = profileNameInputField.text;

        avatarIndex = index;
        photoName = String.Empty;
    }

    /// <summary>
    /// Called by TakeSelfie after the JPG is written. It stops and releases the camera, closes the
    /// Selfie panel and builds the preview sprite from the file. avatarIndex -1 marks the avatar as
    /// a photo, which DeleteProfile relies on later.
    /// </summary>
    public void AvatarPhotoCreated(string photoPath)
    {
        ChangeState(State.ConfirmAvatar);

        webCamTexture.Stop();
        webCamTexture = null;
        transform.Find("Selfie").gameObject.SetActive(false);

        byte[] imageData = File.ReadAllBytes(photoPath);
        profileAvatar.sprite = SpriteUtils.CreateSprite(imageData);
        profileName.text = profileNameInputField.text;

        avatarIndex = -1;
    }

    /// <summary>
    /// The state changes without a view update so the new child is saved, added and shown in
    /// refreshed entries before UpdateView animates them in. Because PreviousState is
    /// ConfirmAvatar, UpdateView plays the completion sound and closes the picture panel and
    /// background. The fields are cleared only afterwards.
    /// </summary>
    public void CreateNewProfile()
    {
        ChangeState(State.SelectProfile, false);

        Child newChild = new Child();
        newChild.Name = profileName.text;
        newChild.Photo = photoName;
        newChild.ImageIdx = avatarIndex;
        newChild.Save();

        ChildManager.Instance.AddChild(newChild);

        Dictionary<string,object> ets = new Dictionary<string,object>();
        string playerId = newChild.Name + newChild.IdNum;
        ets.Add("player_id", playerId);
        ets.Add("player_name", profileName.text);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("player_info", ets);

        foreach (ProfileEntry entry in profileEntries)
        {
            entry.Refresh();
        }

        UpdateView();
        
        profileName.text = string.Empty;
        profileNameInputField.text = string.Empty;

        avatarIndex = ChildManager.Instance.imageSpriteList.Count - 1;
    }

    /// <summary>
    /// Taps within 0.5 s of the last state change are ignored. The delete panel's avatar and name
    /// are filled before UpdateView shows it. ImageIdx -1 means a photo profile, whose bytes are
    /// read from the Photos folder.
    /// </summary>
    public void DeleteProfile(int profileIndex)
    {
        if (Time.time - StateTime <= 0.5f)
        {
            return;
        }

        Child child = ChildManager.Instance.GetChild(profileIndex);

        ChangeState(State.DeleteProfile, false);

        deleteProfileIndex = profileIndex;

        string photosFolder = Application.persistentDataPath + "/Photos";
        byte[] imageData = null;
        if (Directory.Exists(photosFolder))
        {
            string filePath = photosFolder + "/" + child.Photo;
            if (File.Exists(filePath))
            {
                imageData = File.ReadAllBytes(filePath);
            }
        }
            
        if (child.ImageIdx != -1)
        {
            deleteTransform.Find("Profile").Find("Avatar").GetComponent<Image>().sprite = ChildManager.Instance.imageSpriteList[child.ImageIdx];
        }
        else
        {
            deleteTransform.Find("Profile").Find("Avatar").GetComponent<Image>().sprite = SpriteUtils.CreateSprite(imageData);
        }

        deleteTransform.Find("Profile").Find("Name").GetComponent<Text>().text = child.Name;

        // play tap audio
        SoundManager.Instance.PlayEffect(Effects.Click2);

        UpdateView();
    }

    public void DeleteProfileCancel()
    {
        // Holds the cancel until 0.7 s after the delete state was entered. For example, entered at
        // t=10.0 and cancelled at 10.3 gives delta 0.4, so it runs at 10.7; cancelled at 11.0
        // gives -0.3, clamped to 0.
        var delta = (StateTime + 0.7f) - Time.time;
        
        if (delta < 0)
        {
            delta = 0;
        }

        Invoke("DeleteProfileCancelDelayed", delta);
    }

    public void DeleteProfileCancelDelayed()
    {
        ChangeState(State.SelectProfile);
    }

    /// <summary>
    /// The state is set first without a view update; the entries are refreshed after the child is
    /// removed, so the buttons that reappear reflect the deletion.
    /// </summary>
    public void DeleteProfileAccept()
    {
        ChangeState(State.SelectProfile, false);

        ChildManager.Instance.DeleteChild(deleteProfileIndex);

        foreach (ProfileEntry entry in profileEntries)
        {
            entry.Refresh();
        }

        UpdateView();

        deleteProfileIndex = -1;
    }

    public void SelectPackageBack()
    {
        MenuController.Instance.ChangeScreenTo(MenuController.Screen.Profiles);
    }

    public void EndEditListener(string s)
    {
    }
    
    public void InputFieldValueChanged(string s)
    {
        inputFieldValidate.SetActive(s.Length > 0);
    }

    /// <summary>
    /// Each entry starts 0.1 s after the previous one: 0, 0.1, 0.2 and so on.
    /// </summary>
    void ShowProfileButtons()
    {
        float delay = 0.0f;
        foreach (ProfileEntry entry in profileEntries)
        {
            StartCoroutine(entry.Animate(delay, true, false));
            delay += 0.1f;
        }
    }

    /// <summary>
    /// Returns true only when every entry reports finished, and also when there are no entries.
    /// </summary>
    bool InflateAnimationHasFinished() {
        bool finish = true;
        foreach (ProfileEntry entry in profileEntries) {
            if (!entry.HasInflateFinished()) {
                finish = false;
            }
        }   
        return finish;
    }

    void FadeProfileButtons()
    {
        // Guarded because Unity cannot start coroutines on a GameObject that is inactive in the
        // hierarchy.
        if (gameObject.activeInHierarchy)
        {
            foreach (ProfileEntry entry in profileEntries)
            {
                StartCoroutine(entry.Animate(0, false, true));
            }
        }
    }

    /// <summary>
    /// Callback when the fade-out ends; it leaves for the pack menu only if a profile was picked,
    /// so fades for other states stay on this screen.
    /// </summary>
    public void FadeProfileButtonsFinished()
    {
        if (CurrentState == State.SelectPack)
        {
            MenuController.Instance.ChangeScreenTo(MenuController.Screen.PackMenu);
        }
    }

    /// <summary>
    /// Switches the picture panel between the avatar list (false) and the confirm view with preview
    /// and accept/reject buttons (true). Showing the confirm view also logs its page view.
    /// </summary>
    private void EnableConfirmAvatarSelectItems(bool show)
    {
        if (show)
        {
            pictureTransform.Find("Text").gameObject.SetActive(false);
            pictureTransform.Find("ScrollView").gameObject.SetActive(false);

            pictureTransform.Find("Profile").gameObject.SetActive(true);
            pictureTransform.Find("Confirm").gameObject.SetActive(true);
            pictureTransform.Find("Reject").gameObject.SetActive(true);
            pictureTransform.Find("Accept").gameObject.SetActive(true);

            Dictionary<string, object> ets = new Dictionary<string, object>();
            ets.Add("location", Constants.PAGE_VIEW_CREATE_PROFILE_CONFIRM);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);
        }
        else
        {
            pictureTransform.Find("Text").gameObject.SetActive(true);
            pictureTransform.Find("ScrollView").gameObject.SetActive(true);

            pictureTransform.Find("Profile").gameObject.SetActive(false);
            pictureTransform.Find("Confirm").gameObject.SetActive(false);
            pictureTransform.Find("Reject").gameObject.SetActive(false);
            pictureTransform.Find("Accept").gameObject.SetActive(false);
        }
    }
    
    public void OpenStore(int idFrom = 0)
    {
        // A non-null topAnimator means InitAnimators has run, so the bars can be animated out
        // before the scene loads.
        if (topAnimator != null)
        {
            FadeProfileButtons();
            topAnimator.SetBool("show", false);
            bottomAnimator.SetBool("show", false);
        }
        SoundManager.Instance.StopSound(Sounds.Profile_Choose);
        ParentsAreaLayer.PackToBuy = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("ParentsArea");
    }

    public void OpenKFTUHelp()
    {
        // These static flags are set before the scene load so the SettingsAndHelp scene opens on
        // help.
        SettingsAndHelp.IsSettingsVisible = false;
        SettingsAndHelp.IsHelpVisible = true;

        Dictionary<string,object> ets = new Dictionary<string,object>();
        ets.Add("button_pressed", "app_help");
        // The source page is inferred from the state: SelectProfile means the profile chooser, and
        // any other state is logged as the pack menu.
        if (CurrentState == State.SelectProfile) {
            ets.Add("from_location", Constants.PAGE_VIEW_CHOOSE_PROFILE);
        } else {
            ets.Add("from_location", Constants.PAGE_VIEW_PACK_MENU); 
        }
        ets.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", ets);

        UnityEngine.SceneManagement.SceneManager.LoadScene("SettingsAndHelp");
    }

    public void OpenKFTUSettings()
    {
        // Same flow as OpenKFTUHelp, with the flags reversed so the settings page opens.
        SettingsAndHelp.IsSettingsVisible = true;
        SettingsAndHelp.IsHelpVisible = false;

        Dictionary<string,object> ets = new Dictionary<string,object>();
        ets.Add("button_pressed", "settings");
        if (CurrentState == State.SelectProfile) {
            ets.Add("from_location", Constants.PAGE_VIEW_CHOOSE_PROFILE);
        } else {
            ets.Add("from_location", Constants.PAGE_VIEW_PACK_MENU); 
        }
        ets.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", ets);

        UnityEngine.SceneManagement.SceneManager.LoadScene("SettingsAndHelp");
    }
    
    /// <summary>
    /// Returns true at the first front-facing camera and false when there are no devices at all.
    /// </summary>
    private bool IsFrontFacingCameraPresent()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
            
        if(devices.Length <= 0)
        {
            return false;
        }

        for (int i = 0; i < devices.Length; i++)
        {
            Debug.Log (devices[i].name);
            if (devices[i].isFrontFacing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the Selfie panel and starts a front-facing camera into its RawImage. It does not check
    /// permission itself; UpdateView's PhotoAvatar case and UpdateCameraView decide when to call
    /// it.
    /// </summary>
    private void SetupPhotoShoot()
    {
        transform.Find("Selfie").gameObject.SetActive(true);

        WebCamDevice[] devices = WebCamTexture.devices;
        for (int i = 0; i < devices.Length; i++)
        {
            Debug.Log (devices[i].name);
            if (devices[i].isFrontFacing)
            {
                webCamTexture = new WebCamTexture(devices[i].name);
                transform.Find("Selfie").Find("WebCamTexture").GetComponent<RawImage>().texture = webCamTexture;
                webCamTexture.Play();
            }
        }

        Dictionary<string,object> ets = new Dictionary<string,object>();
        ets.Add("location", Constants.PAGE_VIEW_CREATE_PROFILE_TAKE_PHOTO);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);
    }

    public void TakeSelfie()
    {
        SoundManager.Instance.PlayEffect(Effects.Camera);
        
        RectTransform overlayRectTransform = transform.Find("Selfie").Find("Overlay").GetComponent<RectTransform>();

        // Converts the overlay, which is sized for a 768-pixel-high screen, into camera pixels for
        // a centred crop. For example, a 1024x768 screen, a 640x480 camera and a 400x400 overlay
        // give scale 1.6 and factor 1, so x=195, y=115 and w=h=250.
        float wScale = (float)Screen.width / (float)webCamTexture.width;
        float hScale = (float)Screen.height / (float)webCamTexture.height;

        float overlayScalingFactor = Screen.height / 768f;

        int x = Mathf.FloorToInt((Screen.width - (overlayRectTransform.sizeDelta.x * overlayScalingFactor)) / 2.0f / wScale);
        int y = Mathf.FloorToInt((Screen.height - (overlayRectTransform.sizeDelta.y * overlayScalingFactor)) / 2.0f / hScale);
        int w = Mathf.FloorToInt(overlayRectTransform.sizeDelta.x * overlayScalingFactor / wScale);
        int h = Mathf.FloorToInt(overlayRectTransform.sizeDelta.y * overlayScalingFactor / hScale);

        destTex = new Texture2D(w, h);

        Color[] c = webCamTexture.GetPixels(x, y, w, h);

        if (SystemInfo.deviceModel.Equals("Amazon KFAPWA") || SystemInfo.deviceModel.Equals("Amazon KFSAWI"))
        {   
            // Flip and invert the texture data coordinate if the captured image is upside down
            if (webCamTexture.videoRotationAngle == 180)
            {
                // Reversing the whole pixel array swaps both row and column order, which rotates
                // the crop by 180 degrees; this runs only on the two listed device models when the
                // camera reports 180.
                for (int i = 0; i < c.Length / 2; i++)
                {
                    int j = c.Length - i - 1;
                    Color temp = c[i];
                    c[i] = c[j];
                    c[j] = temp;
                }
            } 
        }

        destTex.SetPixels(c);
        destTex.Apply();
        
        string photosFolder = Application.persistentDataPath + "/Photos";
        if (!Directory.Exists(photosFolder))
        {
            Directory.CreateDirectory(photosFolder);
        }

        // The name is made unique by the current time value, and photoName keeps it for
        // CreateNewProfile or for deletion on Back.
        photoName = "photo" + DateTimeUtils.TimeIntervalSince1970 + ".jpg";
        string photoPath = photosFolder + "/" + photoName;

        byte[] imageData = destTex.EncodeToJPG();
        File.WriteAllBytes(photoPath, imageData);

        AvatarPhotoCreated(photoPath);
    }

    public void PhotoShootBack()
    {
        // Acts only while a camera texture exists; the texture is stopped but the field keeps its
        // reference.
        if(webCamTexture != null)
        {
            ChangeState(State.SelectAvatar);
            webCamTexture.Stop();
            transform.Find("Selfie").gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // On the listed device models, the preview is rotated every frame to follow the camera's
        // reported rotation angle.
        if (SystemInfo.deviceModel.Equals("Amazon KFAPWA") || SystemInfo.deviceModel.Equals("Amazon KFSAWI"))
        {   
            if (webCamTexture != null)
                {
                    transform.Find("Selfie").Find("WebCamTexture").localRotation = Quaternion.Euler(0, 0, webCamTexture.videoRotationAngle);
                }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SoundManager.Instance.PlayEffect(Effects.Back);

            if (CurrentState == State.SelectProfile)
            {
                // On the profile chooser, Escape toggles the exit prompt instead of leaving.
                exitPrompt.SetActive(exitPrompt.activeInHierarchy ? false : true);
                exitPrompt.GetComponent<ExitPrompt>().SetURL(string.Empty);
            }
            else if (CurrentState == State.DeleteProfile)
            {
                DeleteProfileCancel();
            } 
            else if (CurrentState == State.SelectPack)
            {
                SelectPackageBack();
            }
            else if (CurrentState == State.PhotoAvatar)
            {
                PhotoShootBack();
            }
            else if (CurrentState == State.ConfirmAvatar)
            {
                NewProfileAvatarBack();
            }
            else
            {
                // Reached for states without a dedicated handler, such as EnterName or
                // SelectAvatar. It steps back one enum value; for example, SelectAvatar (3)
                // becomes EnterName (2).
                ChangeState(CurrentState == State.SelectProfile ? State.SelectProfile : CurrentState - 1);
            }
        }
    }

    /// <summary>
    /// Starts the camera directly, skipping the permission query made in UpdateView; the string
    /// argument is ignored.
    /// </summary>
    public void UpdateCameraView(string dummy)
    {
        SetupPhotoShoot();
        SoundManager.Instance.PlaySound(Sounds.Profile_Photo);
    }

    /// <summary>
    /// The first switch opens the view for CurrentState, and the second closes the view for
    /// PreviousState. Some closes depend on the destination. For example, the background stays up
    /// when moving from EnterName to SelectAvatar, but is hidden when EnterName returns to
    /// SelectProfile.
    /// </summary>
    private void UpdateView()
    {
        switch (CurrentState)
        {
            case State.SelectProfile:
            {
                Dictionary<string,object> ets = new Dictionary<string,object>();
                ets.Add("location", Constants.PAGE_VIEW_CHOOSE_PROFILE);
                DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);  

                Sun.EnsureHidden();
                topAnimator.SetBool("show", true);
                bottomAnimator.SetBool("show", true);
                ShowProfileButtons();
                if (PreviousState == State.ConfirmAvatar)
                {
                    SoundManager.Instance.PlaySound(Sounds.Profile_Complete);
                }
                else
                {
                    SoundManager.Instance.PlaySound(Sounds.Profile_Choose);
                }

                // Each return to the chooser advances the home message index.
                GetNextHomeMessage();

                break;

            }
            case State.EnterName:
            {

                Dictionary<string,object> ets = new Dictionary<string,object>();
                ets.Add("button_pressed", "new_profile");
                ets.Add("from_location", Constants.PAGE_VIEW_CHOOSE_PROFILE);
                ets.Add("to_location", Constants.PAGE_VIEW_CREATE_PROFILE);
                DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", ets);  

                Sun.EnsureHidden();
                nameAnimator.SetBool("show", true);
                background.SetBool ("show", true);

                FadeProfileButtons();

                profileNameInputField.ActivateInputField();
                SoundManager.Instance.PlaySound(Sounds.Profile_Name);

                break;
            }

            case State.SelectAvatar:
            {                
                Sun.EnsureVisible();
                pictureAnimator.SetBool("show", true);

                SoundManager.Instance.PlaySound(Sounds.Profile_Picture);
                
                // Without a front camera, the first item of the avatar list is hidden so the photo
                // option cannot be chosen.
                if(!IsFrontFacingCameraPresent())
                {
                    pictureTransform.Find("ScrollView").Find("Content").GetChild(0).gameObject.Hide();
                }
               
                pictureTransform.Find("ScrollView").Find("Content").GetComponent<Animation>().Play();

                break;
            }

            case State.PhotoAvatar:
            {
                // Camera permission is checked through the Android activity via JNI. When it is
                // missing, the request is made and the camera is not started here; ChangeState
                // lets PhotoAvatar be entered again to retry.
                AndroidJavaClass jc = new AndroidJavaClass("com.disney.disneyjuniorplay.plugins.DJPMainActivity");
                AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getInstance");
                bool hasPermission = jo.Call<bool>("HasCameraPermission");
                Debug.Log("Camera permission: " + hasPermission);
                if (hasPermission) {
                    Debug.Log ("Camera permission granted");
                    SetupPhotoShoot();
                    SoundManager.Instance.PlaySound(Sounds.Profile_Photo);
                } else {
                    Debug.Log("Requesting camera permission...");
                    jo.Call("RequestCameraPermission");
                }
                break;
            }

            case State.ConfirmAvatar:
            {
                Sun.EnsureVisible();
                EnableConfirmAvatarSelectItems(true);

                SoundManager.Instance.PlaySound(Sounds.Profile_Photo_Cofirm);

                break;
            }

            case State.DeleteProfile:
            {
                Sun.EnsureVisible();
                
                background.SetBool("show", true);
                deleteAnimator.SetBool("show", true);

                FadeProfileButtons();

                break;
            }

            case State.SelectPack:
            {
                Sun.EnsureVisible();
                FadeProfileButtons();
                break;
            } 
        }

        switch (PreviousState)
        {
            case State.SelectProfile:
            {
                topAnimator.SetBool("show", false);
                bottomAnimator.SetBool("show", false);

                break;
            }

            case State.EnterName:
            {
                nameAnimator.SetBool("show", false);
                
                if (CurrentState == State.SelectProfile)
                {
                    background.SetBool ("show", false);
                }

                break;
            }

            case State.SelectAvatar:
            {
                // The picture panel is closed only when going back to the name step; moving
                // forward to PhotoAvatar or ConfirmAvatar keeps it open.
                if (CurrentState == State.EnterName)
                {
                    pictureAnimator.SetBool("show", false);
                }

                break;
            }

            case State.ConfirmAvatar:
            {
                // Always restores the avatar list. Only a finished profile (CurrentState
                // SelectProfile) also closes the picture panel and the background.
                EnableConfirmAvatarSelectItems(false);

                if (CurrentState == State.SelectProfile)
                {
                    pictureAnimator.SetBool("show", false);
                    background.SetBool ("show", false);
                }

                break;
            }

            case State.DeleteProfile:
            {
                deleteAnimator.SetBool("show", false);
                background.SetBool ("show", false);
                
                break;
            }

            case State.SelectPack:
            {
                break;
            }

            case State.PhotoAvatar:
            {
                break;
            }
        }
    }
}
