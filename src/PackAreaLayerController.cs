/*
 * Runs the pack area screen for the current child's current pack. Awake connects the carousel's
 * selection callback, and Start loads the pack. Loading a pack streams its music and voice clips,
 * sets three images from files and fills the carousel. It also logs a page view. Choosing an item
 * within the pack's content opens that item's game scene. An index past the end opens the parents
 * area to buy the linked pack. Escape, or the back button handler, returns to the pack menu and
 * restores normal background music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

using UnityEngine.Analytics;
using Disney.DMOAnalytics;
using System.Collections.Generic;
using System.Linq;

public class PackAreaLayerController : SceneMonoSingleton<PackAreaLayerController> {

  private PackAreaCarouselController _Carousel;



  protected override void Awake() {
    base.Awake();

    _Carousel = transform.Find("Carousel/ScrollView").GetComponent<PackAreaCarouselController>();
    // Carousel selections arrive in OnItemSelected as an index.
    _Carousel.OnItemSelected = this.OnItemSelected;

  }

  public void Start() {

    // Requires ChildManager.CurrentChild and its CurrentPack to be set before this scene object
    // starts.
    LoadPack(ChildManager.CurrentChild.CurrentPack);
  }
  
  void OnDisable()
  {
    // Destroys the objects created for streamed sounds and empties both tracking lists, so no pack
    // clips outlive this screen.
    foreach (GameObject source in SoundManager.Instance.streamingSoundObjects)
    {
      Destroy(source);
    }
    
    SoundManager.Instance.streamingSoundObjects.Clear();
    SoundManager.Instance.streamingSoundIds.Clear();
  }

  public void HandleBackButton()
  {
    MenuController.Instance.ChangeScreenTo(MenuController.Screen.PackMenu);
    
    // The player id joins the child's name and numeric id with no separator.
    var playerName = ChildManager.CurrentChild.Name + ChildManager.CurrentChild.IdNum;

    
    var dictionary = new System.Collections.Generic.Dictionary<string, object>();
    dictionary.Add("player_id", playerName);
    dictionary.Add("button_pressed", "back");
    dictionary.Add("from_location", Constants.PAGE_VIEW_PACK_AREA);
    dictionary.Add("to_location", Constants.PAGE_VIEW_PACK_MENU);
    
    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dictionary);
    AnalyticsTimer.Instance.StopTimePack();
    SoundManager.Instance.StopStreamBackgroundMusic();
    // Regular background music resumes only if the music setting is on.
    if (SoundManager.Instance.IsBackgroundMusic()) SoundManager.Instance.PlayBackgroundMusic();
  }

  public void LoadPack(Pack pack) {

    // Sound files are resolved under the assets server's pack folder, while images in LoadImage
    // come from pack.assetPath.
    var packFolder = AssetsServer.Default.GetPackPath(pack.packId);

    var voFilePath = Path.Combine(packFolder, pack.vo_intro);
    var voBrand = Path.Combine(packFolder, pack.vo_brand);
    var soundFilePath = Path.Combine(packFolder, "music.mp3");

    // The regular background music is stopped before the pack's own music is streamed. After that,
    // the brand clip and the intro clip are streamed as separate coroutines.
    SoundManager.Instance.StopBackgroundMusic();
    StartCoroutine(SoundManager.Instance.StreamBackgroundMusicFromFile(soundFilePath));
    StartCoroutine(SoundManager.Instance.StreamSoundThenStop(voBrand, pack.vo_brand, 0f));
    StartCoroutine(SoundManager.Instance.StreamSoundThenStop(voFilePath, pack.vo_intro, 4.0f));
    // The music toggle mirrors the current setting instead of keeping its own state.
    transform.Find("Music").GetComponent<Toggle>().isOn = SoundManager.Instance.IsBackgroundMusic();

    LoadImage(pack, "Background", "bg.jpg");
    LoadImage(pack, "Title", "titleImage.png");
    LoadImage(pack, "Foreground", "foreground.png");

    _Carousel.LoadPack(pack);
    
    var playerName = ChildManager.CurrentChild.Name + ChildManager.CurrentChild.IdNum;

    var dictionary = new System.Collections.Generic.Dictionary<string, object>();
    dictionary.Add("player_id", playerName);
    dictionary.Add("location", Constants.PAGE_VIEW_PACK_AREA);
    
    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", dictionary);
  }

  private void LoadImage(Pack pack, string childName, string imageFileName) {

    Image image = transform.Find(childName).gameObject.GetComponent<Image>();

    string assetPath = System.IO.Path.Combine(pack.assetPath, imageFileName);
    // When the file is missing, the sprite is cleared and the image is made fully transparent, so
    // nothing is drawn.
    if (System.IO.File.Exists(assetPath)) {

      var fileData = System.IO.File.ReadAllBytes(assetPath);
      image.sprite = SpriteUtils.CreateSprite(fileData);
      image.color = Color.white;

      if (childName == "Foreground") {
        // Foreground images are shown at their native size
        image.SetNativeSize();
      }

    }
    else {
      image.sprite = null;
      image.color = new Color(0, 0, 0, 0);
    }

  }

  private void OnItemSelected(int index) {
    Pack pack = ChildManager.CurrentChild.CurrentPack;
    
    // Any index at or past the end of the content list stands for the store slot. With 5 items,
    // index 5 opens the store for pack.link_pack. The linked shop item may be null when no item
    // matches.
    if (index < pack.Content.ToList().Count) {
      var content = pack.Content.ToList()[index];
      content.Pack = pack;
      ChildManager.CurrentChild.CurrentContent = content;
      
      GoItem(content);
    
    } else {
    
      ParentsAreaLayer.PackToBuy = CoreData.PackShopItems.FirstOrDefault(psi => psi.packId == pack.link_pack);

      var dictionary = new System.Collections.Generic.Dictionary<string, object>();
      dictionary.Add("button_pressed", "store_gamescroll");
      dictionary.Add("from_location", ChildManager.CurrentChild.CurrentPack.DMOAnalyticsId);
      dictionary.Add("to_location", string.Empty);
      DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dictionary);
      
      SceneManager.LoadScene("ParentsArea");
    } 
  }

  private void GoItem(Content c) {

    // GetSceneForGameType returns null for an unknown type, which is then passed straight to
    // LoadScene.
    var sceneName = GetSceneForGameType(c.Type);
    Debug.Log("Loading scene: " + sceneName);

    var playerName = ChildManager.CurrentChild.Name + ChildManager.CurrentChild.IdNum;
    
    var dictionary = new System.Collections.Generic.Dictionary<string, object>();
    dictionary.Add("player_id", playerName);
    dictionary.Add("button_pressed", "content");
    dictionary.Add("from_location", Constants.PAGE_VIEW_PACK_AREA);
    dictionary.Add("to_location", ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId);
    
    DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dictionary);
    
    // The content timer starts before the scene load, so the timed span includes loading.
    AnalyticsTimer.Instance.StartTimeContent();
    SceneManager.LoadScene(sceneName);
  }
  
  /// <summary>
  /// Maps each supported content type string to its scene name and returns null for anything else.
  /// </summary>
  public static string GetSceneForGameType(string gameType) {

    if (gameType == "whackamole") { return "GameWhackAMole"; } 
    else if (gameType == "placementgame") { return "GamePlacement"; } 
      else if (gameType == "ruboutgame") { return "GameRubOut"; } 
        else if (gameType == "sequencegame") { return "GameSequence"; }
        else if (gameType == "catchinggame") { return "GameCatching"; }
    
    else if (gameType == "video") { return "GameVideo"; } 
    else if (gameType == "sticker") { return "GameSticker"; } 
    else { return null; } 
  }

  void Update() {

    // Unity maps the Android back button to KeyCode.Escape, so either one leads back to the pack
    // menu.
    if (Input.GetKeyDown(KeyCode.Escape)) { HandleBackButton(); }
  }

}
