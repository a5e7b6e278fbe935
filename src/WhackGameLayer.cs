/*
 * Runs a whack-a-mole round. Init loads music and voice clips, LoadLevelDataCor loads each item's
 * animations while filling the progress bar, and StartGame resets score and time, fills
 * AvailablePos with every position index and starts a once-a-second countdown. Each frame
 * UpdateGame counts NextMole down and either spawns a new Mole on a free position or, in AlwaysOn
 * mode, raises an existing one. A mole plays in, then idle for a random wait, then out, and its
 * position's Collectable flag marks when a touch can hit it. When TimeLeft drops below zero,
 * TimeUp sends shown moles off and ends the game.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using UnityEngine.EventSystems;
using SmartLocalization;
using SpriteLib;

public class WhackGameLayer : ContentLayer, IPointerDownHandler
{
	public List<Mole> Moles = new List<Mole>();
	public List<int> AvailablePos = new List<int>();

	public GameObject MoleAnimationPrefab;
	public GameObject MolePrefab;
	private int EncCount;
	public bool IsPaused = false;

	private WhackLevelModel CurrentLevel { get { return (WhackLevelModel)base.CurrentLevel; } }
	private WhackGame WhackGameModel { get { return (WhackGame)this.Model; } }

	private float NextMole;
	private int WrongCount;
	public int HitCount;
	public int MissCount;

	public int TimeLeft;
	public float TimePassed;
	
	#region ScreenFlow
	
	public override void Init(){
		base.Init();
		EncCount = 0;
		WrongCount = 0;
		Moles = new List<Mole>();
		AvailablePos = new List<int>();
		ShowSplash();
		StartCoroutine (SoundManager.Instance.StreamBackgroundMusicFromFile(WhackGameModel.Music));
		LoadSounds();

		// Removed again in OnDestroy, so the common UI's pause reaches CommonUI_ContentPaused only
		// while this layer exists.
		CommonUI.ContentPaused += CommonUI_ContentPaused;
	}

	private void OnDestroy()
	{
		CommonUI.ContentPaused -= CommonUI_ContentPaused;

		if (SoundManager.HasInstance)
		{
			SoundManager.Instance.StopStreamBackgroundMusic();
			SoundManager.Instance.UnloadGameSounds();
		}
	}
	private void LoadSounds()
	{
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_avoid",WhackGameModel.vo_avoid, 1.0f));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_intro",WhackGameModel.vo_intro, 1.0f));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_help",WhackGameModel.vo_help, 1.0f));
		StartCoroutine(SoundManager.Instance.LoadGameSound("vo_end",WhackGameModel.vo_end, 1.0f));
		
		StartCoroutine(SoundManager.Instance.LoadGameSound("clockEndSound",WhackGameModel.ClockEndSound, 1.0f));
		
		// Keys are numbered from 1 (vo_wrong1, vo_wrong2, ...) to match the rotating counters
		// HitMole uses to pick a clip.
		var i = 1;
		foreach(string s in WhackGameModel.vo_wrong)
		{
			StartCoroutine(SoundManager.Instance.LoadGameSound("vo_wrong" + i,s, 1.0f));
			i++;
		}
		
		i = 1;
		foreach(string s in WhackGameModel.vo_encourage)
		{
			StartCoroutine(SoundManager.Instance.LoadGameSound("vo_encourage" + i,s, 1.0f));
			i++;
		}
	}
	public override void LevelReady()
	{
		WhackLevelModel lvl = this.CurrentLevel;
		
		if (LastLevelNum >= 0 && LastLevelNum != LevelNum)
		{
			WhackLevelModel lastLevel = (WhackLevelModel)this.Model.Levels[LastLevelNum];
			
			if (lvl.Foreground != lastLevel.Foreground){
			}
		}
		
		CommonUI.Score.SetScore(0);
		
		base.LevelReady();
	}

	private void PlayParticleAt(GameObject origin, bool hit)
	{
		// Each call creates a new particle object and reads the hit or miss file from disk;
		// ParticleDone stops and destroys it two seconds later.
		var particle = Instantiate(Particle);
		var game = transform.Find("Game");
		particle.transform.SetParent(game,false);
		particle.transform.SetAsLastSibling();
		if(hit){
			particle.GetComponent<CustomParticleSystem>().InitWithByteArray(File.ReadAllBytes(WhackGameModel.ParticleHit));
		}else{
			particle.GetComponent<CustomParticleSystem>().InitWithByteArray(File.ReadAllBytes(WhackGameModel.ParticleMiss));
		}
		particle.GetComponent<CustomParticleSystem>().emitterOrigin = origin;
		particle.GetComponent<CustomParticleSystem>().resetSystem();
		StartCoroutine(ParticleDone(particle));
	}
	IEnumerator ParticleDone(GameObject go){
		yield return new WaitForSeconds(2f);
		go.GetComponent<CustomParticleSystem>().stopSystem();
		go.GetComponent<CustomParticleSystem>().Disable();
		Destroy(go);
	}
	public override void LoadGameData()
	{
		base.LoadGameData();

		CommonUI.Clock.LoadBackgroundImage(WhackGameModel.Timer);
		CommonUI.Score.LoadBackgroundImage(WhackGameModel.Score);
	}
	
	protected override void LoadLevelData()
	{
		base.LoadLevelData();
		StartCoroutine(LoadLevelDataCor());
	}
	
	public IEnumerator LoadLevelDataCor()
	{
		// Base loading fills the first quarter of the bar, clock frames bring it to 0.3, and the
		// items share the remaining 0.7: with 10 items, after the fifth the bar shows 0.3 + 0.5 ×
		// 0.7 = 0.65.
		yield return StartCoroutine(this.LoadLevelDataBaseCor(p =>{
			this.CommonUI.ShowProgressBar(p*0.25f);
		}));
		CommonUI.ShowProgressBar(0.25f);
		CommonUI.Clock.LoadFrames();
		CommonUI.ShowProgressBar(0.3f);

		int loadedAnimationsCount = 0;
		foreach (var animation in WhackGameModel.Items)
		{
			animation.LoadAnimation();
			yield return new WaitForSeconds(0.001f);
			loadedAnimationsCount++;
			CommonUI.ShowProgressBar(0.3f+((float)loadedAnimationsCount/WhackGameModel.Items.Count*0.7f));
		}

		CommonUI.ShowProgressBar(1f);

		yield return new WaitForEndOfFrame();
		this.OnLoadLevelDataCompleted();
		this.CommonUI.HideProgressBar();
	}
	#endregion

	#region Mole logic
	private void RemoveMole(Mole mole)
	{
		Destroy (mole.GameObject);
		Moles.Remove(mole);
	}
	private void RemoveAllMoles()
	{
		foreach (var t in Moles) {
			Destroy (t.GameObject);
		}
		Moles.Clear ();
	}
	private void WaitForNextMole()
	{
		NextMole = UnityEngine.Random.Range(CurrentLevel.MinGap,CurrentLevel.MaxGap);
	}
	private void AddMole() 
	{
		// The gap is reset first, so even when no position is free the next attempt waits a fresh
		// random interval.
		WaitForNextMole ();
		var lvl = CurrentLevel;
		var ap = GetAvailablePositions (lvl);
		if (ap.Count > 0) {
			var index = UnityEngine.Random.Range (0, ap.Count);
			var positionIndex = ap [index];
			// The chosen position stays out of AvailablePos until MoleOff adds it back.
			AvailablePos.Remove (positionIndex);
			var wp = lvl.Positions [positionIndex];
			index = GetRandomAllowedItem (index, wp);
			var moleData = wp.Items [index];

			var anim = WhackGameModel.Items.FirstOrDefault (item => item.Name == (string) moleData["name"]);
			var go = Instantiate (MoleAnimationPrefab);
			var animations = transform.Find ("Game/MoleAnimations");
			go.transform.SetParent (animations);
			var animRenderer = go.GetComponent<UguiAnimationRenderer> ();
			foreach (var name in new List<string>{"out", "in", "idle", "collect", "off"}) {
				var animationUnit = anim.GetAnimationByName (name);
				if (animationUnit != null) {
					var def = animationUnit.AnimationDefinition;
					animRenderer.AddAnimation (name, def);
				}
			}
			var mole = new Mole {
				GameObject = go,
				Tag = positionIndex,
				UserObject = moleData,
				Anim = anim,
				Position = new Vector2(wp.Position.x,wp.Position.y)
			};
			var rect = go.GetComponent<RectTransform> ();
			rect.anchoredPosition = mole.Position;
			rect.localScale = Vector3.one;

			// The mole starts hidden; in AlwaysOn mode it stays so until UpdateGame picks its
			// position and calls BringMoleOn.
			mole.RunAction ("off");
			Moles.Add (mole);

			if (!WhackGameModel.AlwaysOn) {
				BringMoleOn (mole);
			}
		}
	}

	/// <summary>
	/// Collects the indexes of items in wp whose itemRef no live mole carries and returns one of
	/// them at random.
	/// </summary>
	private int GetRandomAllowedItem(int index, WhackPosition wp)
	{
		var allowedItems = new List<int>();
		for (var i = 0; i < wp.Items.Count; i++) {
			var empty = true;
			var item = wp.Items [i];
			var itemRef = (string)item ["itemRef"];


			for (var j = 0; j < Moles.Count; j++) {
				var mole = Moles [j];
				var moleData = mole.UserObject;
				var moleRef = (string)moleData ["itemRef"];
				if (itemRef == moleRef) {
					empty = false;
				}
			}
			if (empty) {
				allowedItems.Add (i);		
			}
		}
		return allowedItems [UnityEngine.Random.Range (0, allowedItems.Count)];
	}

	/// <summary>
	/// A listed position counts as free only if none of its items shares an itemRef with any live
	/// mole; with no moles, every listed position is free.
	/// </summary>
	private List<int> GetAvailablePositions(WhackLevelModel lvl)
	{
		var availablePositions = new List<int>();
		for (var j = 0; j < AvailablePos.Count; j++)
		{
			var wpInd = AvailablePos[j];
			var wp = lvl.Positions[wpInd];
			var empty = true;
			
			if (Moles.Count > 0)
			{
				for (var i = 0; i < wp.Items.Count; i++)
				{
					var item = wp.Items[i];
					var itemRef = (string) item["itemRef"];
					for (var k = 0; k < Moles.Count; k++)
					{
						var mole = Moles[k];
						var moleData = mole.UserObject;
						var moleRef = (string) moleData["itemRef"];
						if (itemRef == moleRef)
						{
							empty = false;
						}
					}
				}
			}
			if (empty)
			{
				availablePositions.Add(wpInd);
			}
		}
		return availablePositions;
	}
	
	public void BringMoleOn(Mole mole)
	{
		// Collectable stays false during the in animation, so touches cannot hit the mole until
		// MoleOn runs from the animation's callback.
		mole.PlayAnimation("in",()=>MoleOn(mole));
		SoundManager.Instance.PlayGameSound("in_" + mole.Anim.Name);
		var wp = CurrentLevel.Positions[mole.Tag];
		wp.Collectable = false;
		wp.Entering = false;
		mole.WasHit = false;
	}
	
	public void MoleOn(Mole mole)
	{
		var lvl = CurrentLevel;
		// The idle time is random between the level's MinWait and MaxWait; the coroutine is kept
		// so MoleOff can stop it.
		var time = UnityEngine.Random.Range(lvl.MinWait,lvl.MaxWait);
		mole.Waiting = StartCoroutine(AwaitSendMoleOff(mole,time));
		var wp = lvl.Positions[mole.Tag]; 
		wp.Collectable = true;
		wp.Entering = false;
	}

	private IEnumerator AwaitSendMoleOff(Mole mole, float time)
	{
		mole.PlayAnimation("idle");
		yield return new WaitForSeconds(time);
		SendMoleOff(mole);
	}

	public void SendMoleOff(Mole mole)
	{
		// A good mole that was hit is already leaving through its collect animation, so a later
		// timed send-off must not play out over it.
		if(mole.WasHit){
			return;
		}
		mole.PlayAnimation("out",()=>MoleOff(mole));
		CurrentLevel.Positions[mole.Tag].Collectable = false;
	}
	
	public void MoleOff(Mole mole)
	{
		StopCoroutine(mole.Waiting);
		// Returning the position lets it be picked again; in AlwaysOn mode the mole object is kept
		// and reused rather than destroyed.
		AvailablePos.Add(mole.Tag);
		if (!WhackGameModel.AlwaysOn){
			RemoveMole(mole);
		}
	}

	public void HitMole(Mole mole)
	{
		var moleData = mole.UserObject;

		mole.PlayAnimation("collect",()=>MoleOff(mole));
		
		var lvl = CurrentLevel;
		var wp = lvl.Positions[mole.Tag];
		wp.Collectable = false;

		// Score and extra time come from the item data; HitCount grows by the item's score, which
		// may be zero.
		var extraScore = moleData.Get<int>("score");
		var extraTime = moleData.Get<int>("extraTime");
		HitCount += extraScore;
		if(extraScore>=1){
			this.CommonUI.Score.SetScore(HitCount);
		}
		if(extraTime>0){
			TimeLeft+=extraTime;
			CreateClockAnimationWithTime(TimeLeft);
		}
		// Encouragement plays when a scoring hit leaves the score on a multiple of EncourageRate,
		// cycling through the numbered clips: with three clips, the fourth encouragement plays
		// vo_encourage1 again.
		if(HitCount % lvl.EncourageRate == 0 && extraScore>0 && Model.vo_encourage.Count > 0){

			EncCount++;
			if(EncCount>Model.vo_encourage.Count){
				EncCount=1;
			}
			SoundManager.Instance.PlayGameSound("vo_encourage"+EncCount);
		}
				
		// A bad item sends every other shown or entering mole off, delays the next spawn by the
		// level's penalty, and plays idle on this mole with SendMoleOff as its follow-up.
		if (!(bool)moleData["good"]) {
			foreach (Mole moleInLoop in Moles)
			{
				if (moleInLoop != mole)
				{
					var tempWp = lvl.Positions[moleInLoop.Tag];
					if (tempWp.Collectable || tempWp.Entering)
					{
						SendMoleOff(moleInLoop);
					}
				}
			}

			NextMole = lvl.Penalty;
			mole.StopAllActions();
			mole.RunAction("idle", 0f);
			mole.RunAction("idle", 
			               lvl.Penalty,
			               SendMoleOff);

			PlayParticleAt(mole.GameObject, false);
			if(WhackGameModel.vo_wrong.Count > 0){
				WrongCount++;
				if(WrongCount>WhackGameModel.vo_wrong.Count){
					WrongCount=1;
				}
				SoundManager.Instance.PlayGameSound("vo_wrong"+WrongCount);
			}
			PlaySpotAnimations("miss");
		} else {
			
			PlayParticleAt(mole.GameObject, true);
			mole.WasHit = true;
			PlaySpotAnimations("hit");
		}
		SoundManager.Instance.PlayGameSound("collect_" + mole.Anim.Name);
	}

	public override void StartGame()
	{
		var watch = System.Diagnostics.Stopwatch.StartNew ();

		base.StartGame();
		var lvl = CurrentLevel;
		HitCount = 0;
		this.CommonUI.Score.SetScore(HitCount);
		MissCount = 0;
		IsPaused = false;
		TimeLeft = lvl.Time;
		RemoveAllMoles();
		AvailablePos.Clear();
		for (int i = 0; i < lvl.Positions.Count; i++)
		{
			AvailablePos.Add(i);
		}
		// In AlwaysOn mode every position gets a hidden mole up front, then AvailablePos is
		// refilled so UpdateGame can choose which of them to raise.
		if (WhackGameModel.AlwaysOn)
		{
			while (AvailablePos.Count > 0)
			{
				AddMole();
			}
			for (int i = 0; i < lvl.Positions.Count; i++)
			{
				AvailablePos.Add(i);
			}
		}
		
		foreach (var anim in WhackGameModel.Items) {
			// Per-item in and collect sounds are loaded under keys built from the item name, the
			// same keys BringMoleOn and HitMole play.
			StartCoroutine (SoundManager.Instance.LoadGameSound ("in_" + (anim.Name), SceneMonoSingleton<PackManager>.Instance.GetFullPathForMiniGameAssetName(ChildManager.CurrentChild.CurrentPack.packId, ChildManager.CurrentChild.CurrentContent.Path, anim.GetSoundByAnimationName ("in")), 1.0f));
			StartCoroutine (SoundManager.Instance.LoadGameSound ("collect_" + (anim.Name), SceneMonoSingleton<PackManager>.Instance.GetFullPathForMiniGameAssetName(ChildManager.CurrentChild.CurrentPack.packId, ChildManager.CurrentChild.CurrentContent.Path, anim.GetSoundByAnimationName ("collect")), 1.0f));
		}
		
		WaitForNextMole();
		// Overrides the random gap so the first mole comes after one second.
		NextMole = 1f;
		StartSpotAnimations();
		// OneSecPassed lowers TimeLeft once a second, skipping while paused.
		this.InvokeRepeating("OneSecPassed",1.0f,1.0f);
		this.CommonUI.ShowClockAndScore();
		this.CommonUI.Score.SetScore(0);
		CreateClockAnimationWithTime(this.TimeLeft);
		this.ScheduleUpdate();
		Debug.Log ("WhackGameLayer.StartGame: "+watch.ElapsedMilliseconds);
	}

	private void CreateClockAnimationWithTime(int time)
	{
		// The clock starts from the seconds already used, and the end warning is rescheduled for
		// five seconds before time runs out: with 30 seconds left it plays in 25 seconds.
		CommonUI.Clock.StartFrom(CurrentLevel.Time - TimeLeft);
		CancelInvoke("PlayClockEnd");
		Invoke("PlayClockEnd",TimeLeft-5);
	}

	public void TimeUp()
	{
		this.CancelInvoke("OneSecPassed");
		CleanIt();
		
		var lvl = CurrentLevel;

		// Only moles still shown or entering are sent off here.
		for (var i = 0; i < Moles.Count; i++)
		{
			Mole mole = Moles[i];
			var wp = lvl.Positions[mole.Tag];
			if (wp.Collectable || wp.Entering)
			{
				SendMoleOff(mole);
			}
		}
		
		this.UnscheduleUpdate();
		
		ChildManager.CurrentChild.LogContent();
		
		StartCoroutine(GameOver());
	}
	private void OneSecPassed()
	{
		if (this.IsPaused) {
			return;
		}
		this.TimeLeft--;
	}
	public void Update () {
		this.UpdateGame(Time.deltaTime);
	}
	
	public void UpdateGame(float dt)
	{
		if (!this.IsUpdateScheduled)
		{
			return;
		}
		if (this.IsPaused) {
			return;
		}
		
		this.TimePassed += dt;
		
		// TimeUp runs only once TimeLeft is negative, so play continues through the second at
		// zero.
		if (this.TimeLeft < 0)
		{
			this.TimeUp();
			return;
		}
		
		
		this.NextMole -= dt;
		if (this.NextMole < 0)
		{
			if (this.WhackGameModel.AlwaysOn)
			{
				if (AvailablePos.Count > 0)
				{
					// A random free position is taken and any mole tagged with it is raised;
					// MoleOff later returns the position.
					var ind = UnityEngine.Random.Range(0, AvailablePos.Count);
					var positionIndex = AvailablePos[ind];
					AvailablePos.RemoveAt(ind);
					for (var j = 0; j < Moles.Count; j++)
					{
						var moleInLoop = Moles[j];
						if (moleInLoop.Tag == positionIndex)
						{
							this.BringMoleOn(moleInLoop);
						}
					}
				}

				this.WaitForNextMole();
			}
			else
			{
				this.AddMole();
			}
		}
	}

	#endregion
	#region COLLISION
	public void TouchBegan(Vector2 point)
	{
		if (this.IsPaused)
			return;
		var lvl = CurrentLevel;

		foreach (var mole in Moles)
		{
			var wp = lvl.Positions[mole.Tag];
			// Every collectable mole whose hit area contains the point is hit, so overlapping
			// areas can score several moles with one touch.
			if (wp.Collectable && wp.HitArea.Contains(point))
			{
				this.HitMole(mole);
			}
		}
	}
	#endregion
	#region EXTRA
	private void PlayClockEnd(){
		SoundManager.Instance.PlayGameSound("clockEndSound");
	}
	public void CleanIt(){
		
	}
	#endregion EXTRA
	#region EVENTSYSTEM
	public void OnPointerDown (PointerEventData eventData) {
		Vector2 screenPosition = new Vector2();
		screenPosition = eventData.position;
		RectTransform rect = GetComponent<RectTransform>();
		// The local point is measured from the rect's pivot; adding pivot times size moves the
		// origin to its lower-left corner: with pivot (0.5, 0.5) and size 1024×768, the centre
		// becomes (512, 384).
		RectTransformUtility.ScreenPointToLocalPointInRectangle (rect, screenPosition, Camera.main, out screenPosition);
		screenPosition += new Vector2(rect.pivot.x*rect.sizeDelta.x,rect.pivot.y * rect.sizeDelta.y);
		TouchBegan(screenPosition);
	}
	private Vector2 ConvertToGameObjectPosition(Vector2 v)
	{
		var touchInWorld = Camera.main.ScreenToWorldPoint(new Vector3(v.x,v.y,0));
		return new Vector2(touchInWorld.x,touchInWorld.y);
	}
	#endregion EVENTSYSTEM

	private void CommonUI_ContentPaused (bool pause)
	{
		if (pause) {
			CancelInvoke ("PlayClockEnd");
		} else {
			// On resume, the end warning is rescheduled only if more than five seconds remain.
			if (this.TimeLeft > 5) {
				Invoke ("PlayClockEnd", TimeLeft - 5);
			}
		}
		this.IsPaused = pause;
		CommonUI.Clock.IsPaused = pause;
	}
}

#region Mole
/// <summary>
/// One spawned item: its data dictionary, its position index in Tag, its animation object and
/// whether it was hit.
/// </summary>
public class Mole
{
	public Dictionary<string, object> UserObject;
	public int Tag;
	public Vector2 Position;
	public GameObject GameObject;
	public XAnimation Anim;
	public bool WasHit;
	public Coroutine Waiting; // the wait before it goes off by itself; stopped when it goes off

	public void StopAllActions()
	{
	}
	/// <summary>
	/// Plays the named animation and passes the renderer a callback that hands this mole to
	/// thenCall.
	/// </summary>
	public void RunAction(string actionName, float forTime = 0, System.Action<Mole> thenCall = null, bool loop = true)
	{
		this.GameObject.GetComponent<UguiAnimationRenderer>().PlayAnimation(
			actionName, () => { if (thenCall != null) { thenCall(this); } });
	}
	internal void PlayAnimation (string animationName, Action continueWith = null)
	{
		// Does nothing once the game object is gone.
		if (GameObject != null) {
			GameObject.GetComponent<UguiAnimationRenderer>().PlayAnimation(animationName, continueWith);
		}
	}
}
#endregion Mole
