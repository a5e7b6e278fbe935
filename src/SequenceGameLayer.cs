/*
 * Runs a memory-sequence minigame: the player watches the level's items animate in a random order
 * and then taps them back in that order. LoadLevelItems (or LevelReady) builds one item object per
 * level item and a centred row of icon backs. StartGame picks TargetSequence and schedules
 * PlaySequence with InvokeRepeating, which reveals one icon per step; EndPlaySequence then hides
 * the unanswered icons and enables input. OnPointerUp checks each tap against
 * TargetSequence[SequenceNum] and hands off to CorrectPress or IncorrectPress. After the last
 * correct tap, CompletedSequence, PlayCompleteSequence, EndPlayCompleteSequence and GameEnd run in
 * turn, with SequenceNum and IsPlaying shared by playback and input throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SpriteLib;

public class SequenceGameLayer : ContentLayer, IPointerDownHandler, IPointerUpHandler {
  
  /// <summary>
  /// Selects the target alpha in RunAction: In fades to fully opaque, Out to fully transparent.
  /// </summary>
  enum Fade {
    In, 
    Out
  }
  
  /// <summary>
  /// SequenceNum is both the playback step and the player's next step to answer. LastSequenceNum is
  /// the step input resumes from after a playback. WrongCount cycles through the numbered vo_wrong
  /// clips.
  /// </summary>
  int                       LastSequenceNum,
                            SequenceNum,
                            SelectedItem,
                            WrongCount;
  
  /// <summary>
  /// Gates OnPointerUp: true only while waiting for a tap, false during playback and during the
  /// FadeDuration delay after each tap.
  /// </summary>
  bool                      IsPlaying;
  
  public GameObject         SequenceIcon,
                            SequenceItem;
    
  List<XAnimation>          SequenceItems                     =   new List<XAnimation>();
  /// <summary>
  /// Indices into CurrentLevel.SequenceItems, one per sequence step; the same index selects the
  /// object in Items.
  /// </summary>
  List<int>                 TargetSequence                    =   new List<int>();
  /// <summary>
  /// Receives the same item indices as TargetSequence, in the same order.
  /// </summary>
  List<int>                 Icons                             =   new List<int>();
  List<GameObject>          IconBacks                         =   new List<GameObject>();
  /// <summary>
  /// Item GameObjects in the order of CurrentLevel.SequenceItems; each is named after its
  /// animation, which GetItemIndexByName and the "actionA_" sound keys depend on.
  /// </summary>
  List<GameObject>          Items                             =   new List<GameObject>();
  
  const float               FadeDuration                      =   0.3f;
  
  Transform                 replayButton;
    
  /// <summary>
  /// Set before LoadLevelItems does any work, so later calls return at once.
  /// </summary>
  bool                      LevelItemsLoaded                  =   false;
  
  SequenceGame SequenceGameModel {
    get {
      return (SequenceGame)Model;
    }
  }
  
  SequenceLevelModel CurrentLevel {
    get {
      return (SequenceLevelModel)base.CurrentLevel;
    }
  }

  /// <summary>
  /// Subtracts half the game size, then half of any excess of game size over screen size. Example:
  /// game 1024x768 and screen 960x768 gives pos - (512,384) - (32,0).
  /// </summary>
  static Vector2 Cocos2DToScreenPosition(Vector2 pos) {
    DeviceResolution res = Configuration.Resolution;

    Vector2 gameSize = new Vector2(Configuration.Resolution.GameScreenWidth, Configuration.Resolution.GameScreenHeight);

    //then translate for pivot
    return pos - gameSize / 2f - new Vector2((res.GameScreenWidth - res.ScreenWidth), (res.GameScreenHeight - res.ScreenHeight) ) / 2f;
  }

  /// <summary>
  /// The replay button is located by its child name "Replay", scaled to 0.75 and kept hidden until
  /// the first playback ends.
  /// </summary>
  public override void Init() {
    base.Init();

    replayButton = Game.transform.Find("Replay");
    
    Texture2D texture = TextureUtils.LoadTextureFromDisk(SequenceGameModel.ReplaySprite, false);
    Image image = replayButton.GetComponent<Image>();
    image.SetTexture(texture);
    image.SetNativeSize();
    image.GetComponent<RectTransform>().anchoredPosition = Cocos2DToScreenPosition(SequenceGameModel.ReplaySpritePosition);
    replayButton.localScale = new Vector3(0.75f, 0.75f, 1.0f);
    
    replayButton.gameObject.Hide();
    
    IsPlaying         =   false;
    
    ShowSplash();
    
    StartCoroutine(SoundManager.Instance.StreamBackgroundMusicFromFile(SequenceGameModel.Music));
    LoadSounds();
  }
  
  /// <summary>
  /// The wrong and encourage clips are keyed from 1 upward, e.g. "vo_wrong1", "vo_wrong2", matching
  /// the "vo_wrong" + WrongCount lookup in OnPointerUp.
  /// </summary>
  void LoadSounds() {
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_intro", SequenceGameModel.vo_intro, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_help", SequenceGameModel.vo_help, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_end", SequenceGameModel.vo_end, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_turn1", SequenceGameModel.vo_turn1, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_turn2", SequenceGameModel.vo_turn2, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_turn2_init", SequenceGameModel.vo_turn2_init, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_correct_1", SequenceGameModel.vo_correct_1, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_correct_2", SequenceGameModel.vo_correct_2, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_correct_3", SequenceGameModel.vo_correct_3, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_correct_4", SequenceGameModel.vo_correct_4, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_try_again_1", SequenceGameModel.vo_try_again_1, 1f));
    StartCoroutine(SoundManager.Instance.LoadGameSound("vo_try_again_2", SequenceGameModel.vo_try_again_2, 1f));
    
    int n = 1;
    foreach(string str in SequenceGameModel.vo_wrong) {
      StartCoroutine(SoundManager.Instance.LoadGameSound("vo_wrong" + n, str, 1f));  
      n++;
    }
    
    n = 1;
    foreach(string str in SequenceGameModel.vo_encourage) {
      StartCoroutine(SoundManager.Instance.LoadGameSound("vo_encourage" + n, str, 1f));
      n++;
    }
  }
  
  /// <summary>
  /// Skips stopping and unloading when no SoundManager instance exists.
  /// </summary>
  void OnDestroy() {
    if (SoundManager.HasInstance) {
      SoundManager.Instance.StopStreamBackgroundMusic();
      SoundManager.Instance.UnloadGameSounds();
    }
  }

  /// <summary>
  /// Returns true when either index is negative, when the item counts differ, or when any name in
  /// l1 is missing from l2. The check is by name membership only, so {a,a,b} and {a,b,b} count as
  /// the same.
  /// </summary>
  bool LevelItemsDifferentTo(int l1, int l2) {
    if (l1 < 0 || l2 < 0) {
      return true;
    }

    SequenceLevelModel model1 = (SequenceLevelModel)Model.Levels[l1];
    SequenceLevelModel model2 = (SequenceLevelModel)Model.Levels[l2];
    
    if (model1.SequenceItems.Count != model2.SequenceItems.Count) {
      return true;
    }
    
    foreach (XAnimation item1 in model1.SequenceItems) {
      bool found = false;
      foreach (XAnimation item2 in model2.SequenceItems) {
        if (item1.Name == item2.Name) {
          found = true;
        }
      }
      
      if (!found) {
        return true;
      }
    }
    
    return false;
  }

  /// <summary>
  /// Only SequenceLength is compared; a negative index always counts as different.
  /// </summary>
  bool LevelLengthDifferentTo(int l1, int l2) {
    if (l1 < 0 || l2 < 0) {
      return true;
    }
    
    SequenceLevelModel model1 = (SequenceLevelModel)Model.Levels[l1];
    SequenceLevelModel model2 = (SequenceLevelModel)Model.Levels[l2];
    
    if (model1.SequenceLength != model2.SequenceLength) {
      return true;
    }
    
    return false;
  }

  /// <summary>
  /// CrossFadeAlpha is called with ignoreTimeScale false, so the fades follow Time.timeScale.
  /// </summary>
  void RunAction(Image image, Fade action) {
    switch (action) {

    case Fade.In:
      image.CrossFadeAlpha(1f, FadeDuration, false);
      break;

    case Fade.Out:
      image.CrossFadeAlpha(0f, FadeDuration, false);
      break;

    }
  }
  
  public override void LoadGameData() {
    base.LoadGameData();
  }

  protected override void LoadLevelData() {
    base.LoadLevelData();
    StartCoroutine(LoadLevelDataCor());
  }

  /// <summary>
  /// The base load fills the bar from 0 to 0.25; LoadLevelItems fills it from 0.3 to 1.0.
  /// </summary>
  public IEnumerator LoadLevelDataCor() {
    yield return StartCoroutine(LoadLevelDataBaseCor(p => CommonUI.ShowProgressBar(p * 0.25f)));

    CommonUI.ShowProgressBar(0.25f);
    CommonUI.Clock.LoadFrames();

    CommonUI.ShowProgressBar(0.3f);
    yield return StartCoroutine(LoadLevelItems());

    CommonUI.ShowProgressBar(1f);
    yield return new WaitForEndOfFrame();
      
    OnLoadLevelDataCompleted();
    CommonUI.HideProgressBar();
  }

  IEnumerator LoadLevelItems() {
    if (LevelItemsLoaded) {
      yield break;
    }
    
    LevelItemsLoaded = true;

    // The previous level's animations are cleaned only when a previous level exists, differs from
    // this one and uses a different set of item names.
    if (LevelItemsDifferentTo(LevelNum, LastLevelNum) && LastLevelNum >= 0 && LastLevelNum != LevelNum) {
      SequenceLevelModel model = (SequenceLevelModel)Model.Levels[LastLevelNum];

      foreach (XAnimation xanim in model.SequenceItems) {
        xanim.CleanAnimation();
      }
    }

    if (SequenceItems != null) {
      while (SequenceItems.Count > 0) {
        SequenceItems.RemoveAt(0);
      }
      
      SequenceItems = null;
    }
    
    SequenceItems = new List<XAnimation>();
    int loadedAnimationsCount = 0;
    
    // Each item is loaded, instantiated, given every animation from its model, placed at the model
    // position and started on "idle". It waits one frame per item so the progress bar updates.
    // Example: after 2 of 4 items the bar shows 0.3 + 0.5 * 0.7 = 0.65.
    foreach (XAnimation xanim in CurrentLevel.SequenceItems) {
      xanim.LoadAnimation();
      
      GameObject go = GameObject.Instantiate(SequenceItem);
      go.name = xanim.Name;
      go.transform.SetParent(Game.transform.Find("Container"), false);
      Items.Add(go);
      
      UguiAnimationRenderer ar = go.GetComponent<UguiAnimationRenderer>();
      foreach (var data in xanim.Animations.Values) {
        AnimationUnit anim = xanim.GetAnimationByName(data.AnimationName);
        AnimationDefinition def = anim.AnimationDefinition;
        ar.AddAnimation(data.AnimationName, def);
      }
      
      go.GetComponent<RectTransform>().anchoredPosition = xanim.Position;
      ar.PlayAnimation("idle");
      SequenceItems.Add(xanim);

      yield return new WaitForEndOfFrame();

      loadedAnimationsCount++;
      CommonUI.ShowProgressBar(0.3f + ((float)loadedAnimationsCount/(float)CurrentLevel.SequenceItems.Count) * 0.7f);
    }
    
    // The icon row is rebuilt only when the sequence length changes.
    if (LevelLengthDifferentTo(LevelNum, LastLevelNum)) {
      if (IconBacks != null) {
        while (IconBacks.Count > 0) {
          GameObject.Destroy(IconBacks[0]);
          IconBacks.RemoveAt(0);
        }
        
        IconBacks = null;
      }
      
      IconBacks = new List<GameObject>();
      float totalWidth = 0, gap = SequenceGameModel.IconGap, itemWidth = 0;
      for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
   
        SpriteFrame frame = SceneMonoSingleton<SpriteCache>.Instance.GetFrameByName("icon_blank.png");
        GameObject go = GameObject.Instantiate(SequenceIcon);
        go.name = "SequenceIcon";
        go.transform.SetParent(Game.transform.Find("Container"), false);   
        Image image = go.GetComponent<Image>();
        image.SetSprite(frame);
        image.SetNativeSize();
        IconBacks.Add(go);
        
        // All icon backs use the same blank sprite at native size, so the last one's width stands
        // for every icon.
        itemWidth = go.GetComponent<RectTransform>().sizeDelta.x;
      }
      
      // Distance from the first icon's anchor to the last one's. Example: 4 icons, width 100, gap
      // 20 gives 3 * 120 = 360. With a 1024-wide layer, x positions are 332, 452, 572 and 692,
      // symmetric about 512.
      totalWidth = ((CurrentLevel.SequenceLength - 1) * (itemWidth + gap));
      
      float rw = Game.GetComponent<RectTransform>().rect.width;
      
      for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
        
        Vector2 pos = new Vector2(rw/2 -(totalWidth/2) + ( i * (itemWidth + gap)), SequenceGameModel.IconY);
        IconBacks[i].GetComponent<RectTransform>().anchoredPosition = pos;
      }
    }
  }
  
  /// <summary>
  /// Does the same model cleanup, reload and icon-row rebuild as LoadLevelItems, but creates no
  /// item objects and shows no progress, then hands on to base.LevelReady.
  /// </summary>
  public override void LevelReady() {
    if (LevelItemsDifferentTo(LevelNum, LastLevelNum) && LastLevelNum >= 0 && LastLevelNum != LevelNum) {
      SequenceLevelModel model = (SequenceLevelModel)Model.Levels[LastLevelNum];

      foreach (XAnimation xanim in model.SequenceItems) {
        xanim.CleanAnimation();
      }
    }

    if (SequenceItems != null) {
      while (SequenceItems.Count > 0) {
        SequenceItems.RemoveAt(0);
      }
      
      SequenceItems = null;
    }
    
    SequenceItems = new List<XAnimation>();
    
    foreach (XAnimation xanim in CurrentLevel.SequenceItems) {
      xanim.LoadAnimation();
      SequenceItems.Add(xanim);
    }
    
    if (LevelLengthDifferentTo(LevelNum, LastLevelNum)) {
      if (IconBacks != null) {
        while (IconBacks.Count > 0) {
          GameObject.Destroy(IconBacks[0]);
          IconBacks.RemoveAt(0);
        }
        
        IconBacks = null;
      }
      
      IconBacks = new List<GameObject>();
      float totalWidth = 0, gap = SequenceGameModel.IconGap, itemWidth = 0;
      for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
   
        SpriteFrame frame = SceneMonoSingleton<SpriteCache>.Instance.GetFrameByName("icon_blank.png");
        GameObject go = GameObject.Instantiate(SequenceIcon);
        go.name = "SequenceIcon";
        go.transform.SetParent(Game.transform.Find("Container"), false);   
        Image image = go.GetComponent<Image>();
        image.SetSprite(frame);
        image.SetNativeSize();
        IconBacks.Add(go);
        
        itemWidth = go.GetComponent<RectTransform>().sizeDelta.x;
      }
      
      totalWidth = ((CurrentLevel.SequenceLength - 1) * (itemWidth + gap));
      
      float rw = Game.GetComponent<RectTransform>().rect.width;
      
      for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
        
        Vector2 pos = new Vector2(rw/2 -(totalWidth/2) + ( i * (itemWidth + gap)), SequenceGameModel.IconY);
        IconBacks[i].GetComponent<RectTransform>().anchoredPosition = pos;
      }
    }

    base.LevelReady();
  }

  /// <summary>
  /// WrongCount and LastSequenceNum are reset before base.StartGame, so a new game starts input
  /// from step 0 and the wrong-answer clips from the first one.
  /// </summary>
  public override void StartGame() {
    WrongCount		  = 0;
    LastSequenceNum   = 0;
    base.StartGame();
    
    TargetSequence.Clear();
    
    for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
      Image backImage = IconBacks[i].GetComponent<Image>();
      RunAction(backImage, Fade.In);
    }
    
    if (Icons != null) {
      Icons.Clear();
      Icons = null;
    }
    
    Icons = new List<int>();
    List<int> unusedItems = new List<int>();


    // Items are drawn from a pool without replacement, and the pool is refilled when empty.
    // Example: length 5 with 3 items gives a permutation of 0..2 followed by two distinct items
    // from a fresh pool.
    for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
      if (unusedItems.Count <= 0) {
        for (int j = 0; j < CurrentLevel.SequenceItems.Count; j++) {
          unusedItems.Add(j);
        }
      }
      int random = UnityEngine.Random.Range(0, int.MaxValue);
      int index = (random % unusedItems.Count);
      int selectedVal = unusedItems[index];
      unusedItems.RemoveAt(index);

      TargetSequence.Add(selectedVal);

      Image iconImage = IconBacks[i].transform.Find("Icon").GetComponent<Image>();
      SpriteFrame frame = SceneMonoSingleton<SpriteCache>.Instance.GetFrameByName("icon_" + CurrentLevel.SequenceItems[selectedVal].Name + ".png");
      iconImage.SetSprite(frame);
      iconImage.SetNativeSize();
      
      Icons.Add(selectedVal);
      // Each icon gets its item's sprite but starts faded out; PlaySequence reveals it at its
      // step.
      RunAction(iconImage, Fade.Out);
    }

    // The per-item playback sound is loaded under "actionA_" plus the item name, the key that
    // PlaySequence and OnPointerUp play.
    foreach (XAnimation xAnim in CurrentLevel.SequenceItems) {
      StartCoroutine(SoundManager.Instance.LoadGameSound("actionA_" + xAnim.Name, 
                                                         PackManager.Instance.GetFullPathForMiniGameAssetName(ChildManager.CurrentChild.CurrentPack.packId, 
                                                                                                              ChildManager.CurrentChild.CurrentContent.Path,
                                                                                                              xAnim.GetSoundByAnimationName("actionA")), 
                                                         1f));
    }
    
    StartCoroutine(SoundManager.Instance.LoadGameSound("endSound_" + LevelNum, CurrentLevel.EndSound, 1f));

    Content currentContent = ChildManager.CurrentChild.CurrentContent;
    int contentLogsCount = ChildManager.CurrentChild.NumberOfContentLogsForContent(currentContent);
    // The 4 s delay before the first playback applies only while this content has fewer than 4
    // logged plays.
    if (contentLogsCount < 4) {
      StartCoroutine(StartPlaybackWithDelay());
    } else {
      StartPlayback();
    }
  }

  IEnumerator StartPlaybackWithDelay() {
    yield return new WaitForSeconds(4f);
    StartPlayback();
  }

  void ShowIcon(int index) {    
    Image iconImage = IconBacks[index].transform.Find("Icon").GetComponent<Image>();
    RunAction(iconImage, Fade.In);
  }
  
  void HideIcon(int index) {
    Image iconImage = IconBacks[index].transform.Find("Icon").GetComponent<Image>();
    RunAction(iconImage, Fade.Out);
  }
  
  /// <summary>
  /// SequenceNum is not reset here, so playback replays only the steps from the player's current
  /// progress onward. Saving it in LastSequenceNum lets EndPlaySequence hide only those icons and
  /// resume input at the same step.
  /// </summary>
  public void ReplaySequence() {
    LastSequenceNum = SequenceNum;
    IsPlaying = false;
    replayButton.gameObject.Hide();
    
    StartPlayback();
  }

  void StartPlayback() {
    IsPlaying   =   false;
    // The first step plays after 1 s, then one step every SequenceGap seconds until PlaySequence
    // cancels the repeat.
    InvokeRepeating("PlaySequence", 1f, CurrentLevel.SequenceGap);
  }
  
  /// <summary>
  /// Each tick plays one step: it animates the target item, shows a particle, plays its sound and
  /// reveals its icon. The tick after the last step ends the playback instead.
  /// </summary>
  void PlaySequence() {
    if (SequenceNum == TargetSequence.Count) {
      SequenceNum = 0;
      EndPlaySequence();
      
      CancelInvoke("PlaySequence");
    } else {
      int itemIndex = TargetSequence[SequenceNum];
      UguiAnimationRenderer ar = Items[itemIndex].GetComponent<UguiAnimationRenderer>();
      ar.PlayAnimation("actionA");

      PlayParticleAt(itemIndex, true);

      // Items[itemIndex].name equals the model name set in LoadLevelItems, so this matches the key
      // loaded in StartGame.
      SoundManager.Instance.PlayGameSound("actionA_" + Items[itemIndex].name);
      ShowIcon(SequenceNum);
      SequenceNum++;
    }
  }
  
  /// <summary>
  /// Resets SequenceNum from the playback position back to the player's progress and opens input.
  /// Icons before LastSequenceNum stay visible as already answered.
  /// </summary>
  void EndPlaySequence() {
    SequenceNum = LastSequenceNum;
    IsPlaying = true;
    
    for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
      if (i >= LastSequenceNum) {
        HideIcon(i);
      }
    }
    
    replayButton.gameObject.Show();
  }
  
  /// <summary>
  /// Runs FadeDuration after a correct tap. It either reopens input for the next step or, after the
  /// last step, hides the replay button and starts the finale.
  /// </summary>
  void CorrectPress() {
    SequenceNum++;
    if (SequenceNum < TargetSequence.Count) {
      IsPlaying = true;
    } else {
      replayButton.gameObject.Hide();
      CompletedSequence();
    }
  }
  
  /// <summary>
  /// SequenceNum is left unchanged, so the player retries the same step.
  /// </summary>
  void IncorrectPress() {
    IsPlaying = true;
  }
  
  void CompletedSequence() {
    for (int i = 0; i < CurrentLevel.SequenceLength; i++) {
      HideIcon(i);
      Image backImage = IconBacks[i].GetComponent<Image>();
      RunAction(backImage, Fade.Out);
    }
    
    // The finale waits for the icon and back fades to finish before animating the items.
    Invoke("PlayCompleteSequence", FadeDuration);
    SoundManager.Instance.PlayGameSound("endSound_" + LevelNum);
  }
  
  /// <summary>
  /// Animates every item at once and repeats once per sequence step, since SequenceNum equals
  /// TargetSequence.Count on entry. Example: 3 steps give runs at 3→2, 2→1 and 1→0. The interval is
  /// the last item's "actionA" length.
  /// </summary>
  void PlayCompleteSequence() {
    float actionALength = 0;
    for (int i = 0; i < SequenceItems.Count; i++) {
      PlayParticleAt(i, true);
      UguiAnimationRenderer ar = Items[i].GetComponent<UguiAnimationRenderer>();
      actionALength = ar.GetAnimationLength("actionA");
      ar.PlayAnimation("actionA");
    }
    
    SequenceNum--;
    if (SequenceNum > 0) {
      Invoke("PlayCompleteSequence", actionALength);
    } else {
      EndPlayCompleteSequence();
    }
  }
  
  void EndPlayCompleteSequence() {
    foreach (GameObject go in Items) {
      if (go.GetComponent<UguiAnimationRenderer>() != null) {
        UguiAnimationRenderer ar = go.GetComponent<UguiAnimationRenderer>();
        ar.PlayAnimation("idle");
      }
    }
    
    // Returns all items to "idle", then ends the game after one more SequenceGap.
    Invoke("GameEnd", CurrentLevel.SequenceGap);
  }
  
  void GameEnd() {
    ChildManager.CurrentChild.LogContent();
    StartCoroutine(GameOver());
  }

  /// <summary>
  /// Loads the right or wrong particle definition from the file path in the model. If that file
  /// does not exist, the new object is destroyed and nothing plays.
  /// </summary>
  void PlayParticleAt(int index, bool right) {
    GameObject go = GameObject.Instantiate(Particle);
    go.transform.SetParent(Items[index].transform, false);
    go.transform.SetAsLastSibling();
    
    if (right) {
      if (System.IO.File.Exists(SequenceGameModel.RightParticles)) {
        go.GetComponent<CustomParticleSystem>().InitWithByteArray(System.IO.File.ReadAllBytes(SequenceGameModel.RightParticles));
      } else {
        GameObject.Destroy(go);
        return;
      }
    } else {
      if (System.IO.File.Exists(SequenceGameModel.WrongParticles)) {
        go.GetComponent<CustomParticleSystem>().InitWithByteArray(System.IO.File.ReadAllBytes(SequenceGameModel.WrongParticles));
      } else {
        GameObject.Destroy(go);
        return;
      }
    }
    go.GetComponent<CustomParticleSystem>().resetSystem();
    StartCoroutine(ParticleDone(go));
  }
  
  /// <summary>
  /// Each particle object lives for a fixed 2 s before being stopped, disabled and destroyed.
  /// </summary>
  IEnumerator ParticleDone(GameObject go) {
    yield return new WaitForSeconds(2.0f);
    go.GetComponent<CustomParticleSystem>().stopSystem();
    go.GetComponent<CustomParticleSystem>().Disable();
    GameObject.Destroy(go);
  }
  
  /// <summary>
  /// Left empty, but Unity sends OnPointerUp only to an object that handled the matching
  /// pointer-down, so this handler is still needed.
  /// </summary>
  public void OnPointerDown(PointerEventData eventData) {

  }

  /// <summary>
  /// Returns the index of the first object in Items with this name, or Items.Count if none matches.
  /// </summary>
  int GetItemIndexByName(string name) {
    int n = 0;
    foreach (GameObject go in Items) {
      if (go.name == name) break;
      n++;
    }
    
    return n;
  }

  public void OnPointerUp(PointerEventData eventData) {
    if (IsPlaying) {
      RectTransform r = GetComponent<RectTransform>();

      Vector2 localPoint;
      localPoint = new Vector2();
      RectTransformUtility.ScreenPointToLocalPointInRectangle(r, eventData.position, Camera.main, out localPoint);
      // Moves the origin from the pivot to the rect's bottom-left corner, where the hit areas are
      // defined. Example: pivot (0.5,0.5) and size 1024x768 add (512,384), so a tap at the centre
      // becomes (512,384).
      localPoint = localPoint + new Vector2(r.pivot.x * r.sizeDelta.x, r.pivot.y * r.sizeDelta.y);

      foreach (XAnimation item in SequenceItems) {
        if (item.HitArea.Contains(localPoint)) {
          int targetIndex =  TargetSequence[SequenceNum];
          SelectedItem = GetItemIndexByName(item.Name);
          
          if (targetIndex == SelectedItem) {
            ShowIcon(SequenceNum);
            Items[SelectedItem].GetComponent<UguiAnimationRenderer>().PlayAnimation("actionA");
            Invoke("CorrectPress", FadeDuration);
            SoundManager.Instance.PlayGameSound("actionA_" + item.Name);
            PlayParticleAt(SelectedItem, true);

          } else {
            Items[SelectedItem].GetComponent<UguiAnimationRenderer>().PlayAnimation("wrong");
            Invoke("IncorrectPress", FadeDuration);

            // WrongCount wraps back to the first clip. Example: with 3 clips, successive wrong
            // taps play vo_wrong1, 2, 3, 1.
            if (SequenceGameModel.vo_wrong.Count > 0) {
              WrongCount++;
              if (WrongCount > SequenceGameModel.vo_wrong.Count) {
                WrongCount = 1;
              }
              SoundManager.Instance.PlayGameSound("vo_wrong" + WrongCount);
            }
            // The wrong-answer particle appears on the item that should have been tapped, not on
            // the one tapped.
            PlayParticleAt(targetIndex, false);
          }
          
          IsPlaying = false;
        }
      }
    }
  }
}
