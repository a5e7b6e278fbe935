/*
 * Runs a timed catching mini-game in which the player moves a catcher along x by pointer and
 * catches items that spawn at random intervals and fall. Init shows the splash, loads voice clips
 * and subscribes to the pause event. LoadLevelData starts a coroutine that builds the catcher and
 * reports progress, then calls OnLoadLevelDataCompleted. StartGame resets counters, loads each
 * item's sounds and starts the one-second tick and the self-rescheduling FallItem chain. Each
 * frame, UpdateGame tests every live item against the catcher and awards score or time, until
 * TimeUp stops everything; FallingItemsList and IsPaused are shared by spawning, updating, cleanup
 * and the pause handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SpriteLib;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CatchingGameLayer : ContentLayer, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// Read by OneSecPassed, FallItem and UpdateGame; set by the pause event and cleared in
    /// StartGame.
    /// </summary>
    public bool IsPaused;
    public GameObject FallingItem;
    /// <summary>
    /// Seconds remaining, starting at the level Time. With Time 30, spawning stops once it reaches
    /// 0 and TimeUp runs only after it drops to -1, that is after 31 ticks plus any extra time.
    /// </summary>
    int TimeLeft;
    int TimePassed;
    /// <summary>
    /// 1-based index of the last encouragement clip played; it wraps back to 1 after the last clip.
    /// </summary>
    int EncCount = 0;
    /// <summary>
    /// Accumulated score (the sum of item Score values), not a count of catches; it is shown on the
    /// score UI.
    /// </summary>
    int HitCount = 0;
    
    Transform Catcher;
    Transform Container;
    RectTransform CatchingRect;
    UguiAnimationRenderer CatcherAnimR;

    /// <summary>
    /// Items still in play. Caught or missed items leave this list at once but are destroyed later,
    /// when their animation finishes.
    /// </summary>
    List<GameObject> FallingItemsList = new List<GameObject>();

    CatchingGame CatchingGameModel {
        get { return (CatchingGame)Model; }
    }

    /// <summary>
    /// Hides the base property with a typed cast, which throws InvalidCastException if the level is
    /// not a CatchingLevelModel.
    /// </summary>
    new CatchingLevelModel CurrentLevel {
        get { return (CatchingLevelModel)base.CurrentLevel; }
    }
    
    // Use this for initialization
    public override void Init()
    {
        base.Init();
        this.ShowSplash();
        LoadSounds();

        // Unsubscribed in OnDestroy so the event holds no reference to a destroyed layer.
        CommonUI.ContentPaused += CommonUI_ContentPaused;
        
    }

    void OnDestroy()
    {
        CommonUI.ContentPaused -= CommonUI_ContentPaused;
        
        // Only touches the sound manager if an instance exists.
        if (SceneMonoSingleton<SoundManager>.HasInstance)
        {
            SceneMonoSingleton<SoundManager>.Instance.StopStreamBackgroundMusic();
            SceneMonoSingleton<SoundManager>.Instance.UnloadGameSounds();
        }
    }

    void LoadSounds()
    {
        // Encouragement clips are keyed from 1, so three paths become
        // vo_encourage1..vo_encourage3, the names UpdateGame cycles through with EncCount.
        int vo_encIndex = 1;
        // These keys must match the names passed to PlayGameSound later, such as "vo_points" and
        // "clockEndSound".
        string[] soundKeys = { "vo_avoid", "vo_points", "vo_timer", "vo_intro", "vo_help", "vo_end", "clockEndSound" };
        // Each load is its own coroutine and none is awaited.
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[0], CatchingGameModel.vo_avoid));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[1], CatchingGameModel.vo_points));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[2], CatchingGameModel.vo_timer));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[3], CatchingGameModel.vo_intro));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[4], CatchingGameModel.vo_help));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[5], CatchingGameModel.vo_end));
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound(soundKeys[6], CatchingGameModel.ClockEndSound));
        
        foreach (string path in CatchingGameModel.vo_encourage)
        {
            StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound("vo_encourage" + vo_encIndex, path));
            vo_encIndex++;
        }
    }

    public override void LoadGameData()
    {
        base.LoadGameData();
        Debug.Log("Stuff happenin'");

        CommonUI.Clock.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(CatchingGameModel.ClockX, CatchingGameModel.ClockY);
        CommonUI.Clock.LoadBackgroundImage(CatchingGameModel.Timer);
        CommonUI.Score.LoadBackgroundImage(CatchingGameModel.Score);
    }

    protected override void LoadLevelData() {
		base.LoadLevelData();
		
        StartCoroutine(LoadLevelDataCor());
    }

    public IEnumerator LoadLevelDataCor()
    {
        CommonUI.ShowProgressBar(0);

        // The base load reports 0..1, which is scaled into 0..0.25; later steps set 0.5, 0.75 and
        // 1, and each WaitForEndOfFrame gives the bar a frame to draw.
        yield return StartCoroutine(LoadLevelDataBaseCor((p) => CommonUI.ShowProgressBar(p * .25f)));

        CommonUI.ShowProgressBar(.25f);
        yield return new WaitForEndOfFrame();

        CommonUI.Clock.LoadFrames();

        CommonUI.ShowProgressBar(.50f);
        yield return new WaitForEndOfFrame();

        //Assets
        Catcher = Game.transform.Find("Catcher");
        // Transform.Find returns null for a missing child name, so this GetComponent call needs a
        // child named Catcher under Game.
        CatchingRect = Catcher.GetComponent<RectTransform>();
        Container = Game.transform.Find("FallingItemsContainer");
        CatcherAnimR = Catcher.GetComponent<UguiAnimationRenderer>();

        CatchingGameModel.CatcherAnimation.LoadAnimation();

        CommonUI.ShowProgressBar(.75f);
        yield return new WaitForEndOfFrame();

        //Catcher
        foreach (AnimationUnit unit in CatchingGameModel.CatcherAnimation.Animations.Values){
            AnimationUnit resultUnit = CatchingGameModel.CatcherAnimation.GetAnimationByName(unit.AnimationName);
            //populate the animation
            AnimationDefinition animDefinition = resultUnit.AnimationDefinition;
            CatcherAnimR.AddAnimation(unit.AnimationName, animDefinition);
        }
        
        StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.StreamBackgroundMusicFromFile(CatchingGameModel.Music));

        CatchingRect.anchoredPosition = CatchingGameModel.CatcherAnimation.Position;

        Rect hb = CatchingGameModel.CatcherHitBox;

        // Exact float matches on the hitbox x pick one of three fixed catcher sizes; any other
        // value keeps the prefab's sizeDelta. This size is what Intersects uses for catching.
        if (hb.x == -32)
        {
            CatchingRect.sizeDelta = new Vector2(250, 100);
        }
        else if (hb.x == -82.5f)
        {
            CatchingRect.sizeDelta = new Vector2(170, 100);
        }
        else if (hb.x == -18)
        {
            CatchingRect.sizeDelta = new Vector2(200, 100);
        }




        CommonUI.ShowProgressBar(1f);
        yield return new WaitForEndOfFrame();
        // Called only after the catcher is fully set up and the bar shows 1.
        base.OnLoadLevelDataCompleted();
        CommonUI.HideProgressBar();

    }

	public override void LevelReady(){
        CommonUI.Score.SetScore(0);
		
		base.LevelReady();
	}

	public override void StartGame(){
		base.StartGame();
		
		CatchingLevelModel m = CurrentLevel;
		
		// Resets run state so a replay starts fresh.
		IsPaused = false;
		TimeLeft = m.Time;
        HitCount = 0;
        EncCount = 0;

        Catcher.gameObject.Show();

		// Each item's sounds are keyed "catchSound_"+name and "missSound_"+name. UpdateGame plays
		// them using the animation's Name, so the level's "name" must match a
		// CatchingGameFallingAnimation Name.
		foreach (Dictionary<string, object> itemData in m.fallingItems){
			string catchSoundPath = itemData.Get<string>("catchSound");
			string missSoundPath = itemData.Get<string>("missSound");
			string itemName = itemData.Get<string>("name");

            StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound("catchSound_" + itemName, 
                SceneMonoSingleton<PackManager>.Instance.GetFullPathForMiniGameAssetName(
                    ChildManager.CurrentChild.CurrentPack.packId,
                    ChildManager.CurrentChild.CurrentContent.Path,
					catchSoundPath)));

            StartCoroutine(SceneMonoSingleton<SoundManager>.Instance.LoadGameSound("missSound_" + itemName,
                 SceneMonoSingleton<PackManager>.Instance.GetFullPathForMiniGameAssetName(
                     ChildManager.CurrentChild.CurrentPack.packId,
                     ChildManager.CurrentChild.CurrentContent.Path,
			        missSoundPath)));
		}

        
        // First tick after 1 s, then one per second. The string must match the method name, and
        // TimeUp cancels it.
        InvokeRepeating("OneSecPassed", 1, 1);
		// First spawn after 0.4 s; FallItem then schedules itself.
		Invoke("FallItem", .4f);
        
        CommonUI.ShowClockAndScore();
        CommonUI.Score.SetScore(0);
        // The clock counts elapsed time; UpdateGame resyncs it to Time - TimeLeft when extra time
        // changes TimeLeft.
        CommonUI.Clock.StartFrom(0);

        // Sets the flag that UpdateGame checks before doing anything.
        ScheduleUpdate();
        CatcherAnimR.PlayAnimation("idle", null);
    }
	
    /// <summary>
    /// Paused ticks don't count. The clock sound plays whenever the decrement lands exactly on 5,
    /// so extra time that pushes TimeLeft back above 5 can make it play again.
    /// </summary>
    void OneSecPassed()
    {
        if (!IsPaused)
        {
            TimeLeft--;
            if (TimeLeft == 5)
                SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("clockEndSound");
        }
    }

    /// <summary>
    /// Rejection sampling: picks an index from the truncated random value and keeps it only if
    /// Random01 is below that item's chanceOfPlaying, so an item with chance 0.25 survives about
    /// one draw in four. Otherwise it draws again recursively.
    /// </summary>
    int GetItemNumber()
    {
        CatchingLevelModel m = CurrentLevel;
        int index = (int)CatchingGameModel.RandomXY(0, m.fallingItems.Count);

        Dictionary<string, object> itemData = m.fallingItems[index];
        
        if (itemData.Get<float>("chanceOfPlaying") > CatchingGameModel.Random01())
        {
            return index;
        }

        return GetItemNumber();
    }

    /// <summary>
    /// Linear search of the game's item animations by name; returns null if none matches.
    /// </summary>
    CatchingGameFallingAnimation GetItemNamed(string name)
    {
        for (int i = 0; i < CatchingGameModel.fallingItems.Count; i++)
        {
            CatchingGameFallingAnimation item = CatchingGameModel.fallingItems[i];
            if (name == item.Name) {
                return item;
            };
        }
        return null;
    }
	
	/// <summary>
	/// Self-rescheduling spawner. The delay is computed first so a paused call can still
	/// reschedule. Once TimeLeft is below 1 it returns without rescheduling, which ends the chain.
	/// </summary>
	public void FallItem() {
        CatchingLevelModel m = CurrentLevel;
        float delay = CatchingGameModel.RandomXY(m.MinFallDelay, m.MaxFallDelay);

        if (IsPaused)
        {
            Invoke("FallItem", delay);
            return;
        }

        if (TimeLeft < 1) return;

        GameObject g = Instantiate(FallingItem);
        g.name = "FallingItem";
        g.transform.SetParent(Container, false);
        // x is random within the catcher's allowed range; y is the layer's height, so the item
        // starts at the top edge.
        Vector3 p = g.GetComponent<RectTransform>().anchoredPosition;
        p.x = CatchingGameModel.RandomXY(CatchingGameModel.MinXPosition, CatchingGameModel.MaxXPosition);
        p.y = transform.GetComponent<RectTransform>().rect.height;
        g.GetComponent<RectTransform>().anchoredPosition = p;

        int i = GetItemNumber();
        Dictionary<string, object> itemData = m.fallingItems[i];

        CatchingGameFallingAnimation cga = GetItemNamed(itemData.Get<string>("name"));

        FallingItem fi = g.transform.GetComponent<FallingItem>();
        // Speed is random within the item's range times the level's FallAcceleration; for example,
        // 100..200 with 1.5 gives 150..300.
        fi.FallingSpeed = CatchingGameModel.RandomXY(itemData.Get<float>("minFallingSpeed"), itemData.Get<float>("maxFallingSpeed")) * m.FallAcceleration;
        fi.Score = itemData.Get<int>("score");
        fi.ExtraTime = itemData.Get<int>("extraTime");
        fi.CatchSound = itemData.Get<string>("catchSound");
        fi.MissSound = itemData.Get<string>("missSound");
        // Resolved to a full file path, because PlayParticleAt checks File.Exists on it.
        fi.CatchParticle = SceneMonoSingleton<PackManager>.Instance.GetFullPathForMiniGameAssetName(
                            ChildManager.CurrentChild.CurrentPack.packId,
                            ChildManager.CurrentChild.CurrentContent.Path, itemData.Get<string>("catchParticle"));
        fi.animation = cga;
        
        SpriteLib.UguiAnimationRenderer anim = g.transform.GetComponent<UguiAnimationRenderer>();
        // LoadAnimation runs on the shared item model on every spawn, before its animations are
        // copied into this item's renderer.
        cga.LoadAnimation();

        foreach (AnimationUnit unit in cga.Animations.Values)
        {
            AnimationUnit resultUnit = cga.GetAnimationByName(unit.AnimationName);
            //populate the animation
            AnimationDefinition animDefinition = resultUnit.AnimationDefinition;
            anim.AddAnimation(unit.AnimationName, animDefinition);
        }

        anim.PlayAnimation("idle", null);


        FallingItemsList.Add(g);
        
        Invoke("FallItem",  delay);
	}

    public void Update() {
        UpdateGame(Time.deltaTime);
    }

    /// <summary>
    /// The x test passes when the centres are no further apart than the sum of the half widths,
    /// with all values truncated to int. The y test passes when b's bottom edge lies within a's
    /// vertical span, treating anchoredPosition as the centre. Example: a catcher at y 100 with
    /// height 100 spans 50..150, so an item at y 160 with height 40 has its bottom at 140 and hits.
    /// </summary>
    bool Intersects(RectTransform a, RectTransform b) {
        int aWidth = (int)a.sizeDelta.x / 2;
        int bWidth = (int)b.sizeDelta.x / 2;
        int aXPos = (int)a.anchoredPosition.x;
        int bXPos = (int)b.anchoredPosition.x;

        int aHeight = (int)a.sizeDelta.y / 2;
        int bHeight = (int)b.sizeDelta.y / 2;
        int aYPos = (int)a.anchoredPosition.y;
        int bYPos = (int)b.anchoredPosition.y;

        if (aXPos - aWidth - bWidth <= bXPos && aXPos + aWidth + bWidth >= b.anchoredPosition.x)  {
            if (aYPos + aHeight >= (bYPos - bHeight) && aYPos - aHeight <= (bYPos - bHeight)) {    
                return true;
            }
                
            
        }
        return false;
    }

    public void UpdateGame(float dt){

        // Skips frames before ScheduleUpdate and after UnscheduleUpdate.
        if (!IsUpdateScheduled) return;

        if (this.IsPaused) return;

        // Uses < 0, not <= 0, so play continues through the tick that reaches 0.
        if (TimeLeft < 0){
			TimeUp();
			return;
		}

        bool shouldPlayCatcherAnim = false;

        // Iterates backwards because items are removed from the list inside the loop.
        for (int i = FallingItemsList.Count - 1; i >= 0; i--)
        {
            GameObject go = FallingItemsList[i];

            if (Intersects(CatchingRect, go.GetComponent<RectTransform>()))
            {
                int extraTime = go.GetComponent<FallingItem>().ExtraTime;
                int scoreInfo = go.GetComponent<FallingItem>().Score;
                Vector3 particleOrigin = go.transform.position;
                particleOrigin.z = -5f;
                PlayParticleAt(particleOrigin, go.GetComponent<FallingItem>().CatchParticle);
                HitCount += scoreInfo;
                CommonUI.Score.SetScore(HitCount);
                // Score is always added, but only one voice branch runs: a score above 1 plays
                // points, else nonzero extra time adjusts the clock, else encouragement may play.
                if (scoreInfo > 1)
                {
                    SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("vo_points");
                }
                else if (extraTime != 0)
                {
                    TimeLeft += extraTime;
                    // Clamped to the level Time; with Time 60, TimeLeft 58 and extra 5, the result
                    // 63 becomes 60 and the clock restarts from 0 elapsed.
                    TimeLeft = TimeLeft > CurrentLevel.Time ? CurrentLevel.Time : TimeLeft;
                    CommonUI.Clock.StartFrom(CurrentLevel.Time - TimeLeft);
                    PlayClockParticle(particleOrigin, (go.GetComponent<FallingItem>().CatchParticle));
                    if (extraTime < 0)
                        SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("vo_avoid");
                    if (extraTime > 0)
                        SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("vo_timer");
                }
                else if (HitCount % (CurrentLevel.EncourageRate) == 0 && Model.vo_encourage.Count > 0)
                {
                    EncCount++;
                    // Cycles 1..Count, for example 1, 2, 3, 1 with three clips.
                    if (EncCount > Model.vo_encourage.Count)
                    {
                        EncCount = 1;
                    }
                    SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("vo_encourage" + EncCount);
                }
                
                
                shouldPlayCatcherAnim = true;

                UguiAnimationRenderer fallingItemAnim = go.transform.GetComponent<UguiAnimationRenderer>();

                // Destroy waits for the collect animation's callback; removing the item from the
                // list right away stops it being tested again meanwhile.
                fallingItemAnim.PlayAnimation("collect", () => {
                    SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("catchSound_" +
                                                                            go.GetComponent<FallingItem>().animation.Name);
                    Destroy(go);
                });

                FallingItemsList.Remove(go);
                
            }
            else if (go.GetComponent<RectTransform>().anchoredPosition.y < CatchingGameModel.FallEndYPosition)
            {
                UguiAnimationRenderer fallingItemAnim = go.transform.GetComponent<UguiAnimationRenderer>();
                fallingItemAnim.PlayAnimation("miss", () => {
                    SceneMonoSingleton<SoundManager>.Instance.PlayGameSound("missSound_" + go.GetComponent<FallingItem>().animation.Name);


                    Destroy(go);
                });

                FallingItemsList.Remove(go);
            }
           
        }

        // Plays the catcher's collect animation once per frame however many items were caught,
        // then returns to idle.
        if (shouldPlayCatcherAnim) {
            shouldPlayCatcherAnim = false;

            CatcherAnimR.PlayAnimation("collect", () => {
                CatcherAnimR.PlayAnimation("idle", null);
            });
        }
	}
	
	/// <summary>
	/// Hides all items first, then destroys them immediately and empties the list.
	/// </summary>
	public void CleanIt() {
        for (int i = 0; i < FallingItemsList.Count; i++)
        {
            GameObject go = FallingItemsList[i];
            go.Hide();
        }

        Catcher.gameObject.Hide();


        for (int i = FallingItemsList.Count - 1; i >= 0; i--)
        {
            GameObject go = FallingItemsList[i];
            DestroyImmediate(go);
            FallingItemsList.Remove(go);
        }
	}
	
	/// <summary>
	/// UnscheduleUpdate is needed here, because TimeLeft stays negative and UpdateGame would
	/// otherwise call TimeUp again on the next frame.
	/// </summary>
	public void TimeUp() {
		CancelInvoke("OneSecPassed");
		CancelInvoke("FallItem");
        CleanIt();
        UnscheduleUpdate();

        ChildManager.CurrentChild.LogContent();
		StartCoroutine(GameOver());
	}
	
    /// <summary>
    /// The screen point is converted into a pivot-relative local point. Adding pivot times size
    /// moves the origin to the layer's bottom-left; for example, pivot (0.5,0.5) and size 1024x768
    /// add (512,384). Only x changes, clamped to the model's range.
    /// </summary>
    void CatcherMoveToLocation(PointerEventData eventData)
    {

        Vector2 p = CatchingRect.anchoredPosition;
        Vector2 local;
        local = new Vector2();

        RectTransform parentRect = GetComponent<RectTransform>();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, eventData.position, Camera.main, out local); 
        local += new Vector2(parentRect.pivot.x * parentRect.sizeDelta.x, parentRect.pivot.y * parentRect.sizeDelta.y);

        p.x = local.x;
        if (p.x < CatchingGameModel.MinXPosition) p.x = CatchingGameModel.MinXPosition;
        if (p.x > CatchingGameModel.MaxXPosition) p.x = CatchingGameModel.MaxXPosition;

        //do the animation
        float dist = p.x - CatchingRect.anchoredPosition.x;

        // Moves of 5 units or less leave the current animation unchanged.
        if (dist > 5)
        {
            CatcherAnimR.PlayAnimation("moveRight", null);
        }
        if (dist < -5)
        {
            CatcherAnimR.PlayAnimation("moveLeft", null);
        }

        CatchingRect.anchoredPosition = p;
    }

    /// <summary>
    /// Same as PlayParticleAt, plus a half-second flight to the clock. A missing file destroys the
    /// particle before either coroutine starts.
    /// </summary>
    void PlayClockParticle(Vector3 pos, string particlePath)
    {

        GameObject particle = Instantiate(Particle);
        particle.transform.SetParent(Game.transform, false);
        particle.transform.SetAsLastSibling();
        particle.transform.position = pos;

        if (File.Exists(particlePath))
        {
            particle.GetComponent<CustomParticleSystem>().InitWithByteArray(File.ReadAllBytes(particlePath));
        }
        else
        {
            Destroy(particle);
            return;
        }

        particle.GetComponent<CustomParticleSystem>().scale = 0.5f;
        particle.GetComponent<CustomParticleSystem>().resetSystem();

        Vector3 clockPos = new Vector3(CommonUI.Clock.transform.position.x, CommonUI.Clock.transform.position.y, -5);

        StartCoroutine(MoveParticleToPosition(particle, clockPos));
        StartCoroutine(ParticleDone(particle));
    }

    /// <summary>
    /// Lerps by Time.time elapsed over 0.5 s, keeping z at -5; the first frame is placed at the
    /// start position.
    /// </summary>
    IEnumerator MoveParticleToPosition(GameObject go, Vector3 endPosition)
    {
        Vector3 startPosition = go.transform.position;
        float time = Time.time;
        float totalTime = 0.5f;
        float timePassed = 0;
        do
        {
            Vector3 pos = Vector3.Lerp(startPosition, endPosition, timePassed / totalTime);
            pos.z = -5f;
            go.transform.position = pos;
            yield return new WaitForEndOfFrame();
            timePassed = Time.time - time;
            
        } while (timePassed < totalTime);
    }

    void PlayParticleAt(Vector3 pos, string particlePath)
    {

        GameObject particle = Instantiate(Particle);
        particle.transform.SetParent(Game.transform, false);
        particle.transform.SetAsLastSibling();
        particle.transform.position = pos;

        if (File.Exists(particlePath))
        {
            particle.GetComponent<CustomParticleSystem>().InitWithByteArray(File.ReadAllBytes(particlePath));
        } else {
            Destroy(particle);
            return;
        }

        particle.GetComponent<CustomParticleSystem>().scale = 0.5f;
        particle.GetComponent<CustomParticleSystem>().resetSystem();

        StartCoroutine(ParticleDone(particle));
    }

    /// <summary>
    /// Each particle lives 1.5 s from spawn, regardless of its movement.
    /// </summary>
    IEnumerator ParticleDone(GameObject go)
    {
        yield return new WaitForSeconds(1.5f);
        go.GetComponent<CustomParticleSystem>().stopSystem();
        go.GetComponent<CustomParticleSystem>().Disable();
        Destroy(go);
    }

    #region Drag Events
    /// <summary>
    /// All four pointer events snap the catcher to the pointer's x.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        CatcherMoveToLocation(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        CatcherMoveToLocation(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        CatcherMoveToLocation(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        CatcherMoveToLocation(eventData);
    }

    #endregion

    #region Events
    /// <summary>
    /// Pause goes to the flag, the clock and every live FallingItem component, since disabling a
    /// MonoBehaviour stops its Update calls. FallItem spawns nothing while paused, so every item
    /// that exists gets this state.
    /// </summary>
    void CommonUI_ContentPaused(bool pause)
    {
        IsPaused = pause;
        CommonUI.Clock.IsPaused = pause;

        foreach (GameObject f in FallingItemsList)
        {
            f.GetComponent<FallingItem>().enabled = !pause;
        }
    }
    #endregion
}
