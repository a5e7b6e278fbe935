/*
 * Singleton that owns the app's audio sources. Localized voice clips and looping background music
 * share one list indexed by the Sounds ids, and short effects sit in another list. Voice clips
 * loaded at runtime from files are kept in a dictionary keyed by string. Awake builds voice clips,
 * then music, then effects, and only the voice clips are rebuilt when the language changes.
 * Coroutines stream audio files from disk as replacement background music or as one-off sounds.
 * Playback follows two persisted switches, background music and voice comments, and toggling
 * either one also logs an analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Disney.DMOAnalytics;

public class SoundManager : AppMonoSingleton<SoundManager>
{
    /// <summary>
    /// Indexed by the Sounds constants: indices 0 to 23 hold voice clips and Background_Music (24)
    /// holds the music source.
    /// </summary>
    private List<AudioSource> sounds = new List<AudioSource>();
    /// <summary>
    /// Indexed by the Effects constants.
    /// </summary>
    private List<AudioSource> effects = new List<AudioSource>();
    /// <summary>
    /// Runtime-loaded sounds keyed by a caller-supplied id; LoadGameSound fills it and
    /// UnloadGameSounds empties it.
    /// </summary>
    private Dictionary<string, AudioSource> gameSounds = new Dictionary<string,AudioSource>();
    /// <summary>
    /// Ids of one-off streams still in progress, used to drop repeat requests for the same id.
    /// </summary>
    public List<string> streamingSoundIds = new List<string>();
    /// <summary>
    /// Created lazily and reused by every background-music stream.
    /// </summary>
    private GameObject StreamAudioSource = null;
	/// <summary>
	/// Objects created for one-off streams, each removed when its clip finishes.
	/// </summary>
	public List<GameObject> streamingSoundObjects = new List<GameObject>();
    
    /// <summary>
    /// Length in seconds that GetGameSoundLength reports whenever a real clip length does not
    /// apply.
    /// </summary>
    private const float WAIT_VALUE = 4.0f; // If no game sound exist we need to wait for something...
    
    protected override void Awake ()
    {
        base.Awake ();
        
        // Register change language event handler
        SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;

        // Add all sounds and effects
        CreateSoundsForCurrentLanguage(); 
        // Order matters here: voice clips must fill indices 0 to 23 before the music source is
        // appended, so that Add places it at Background_Music.
        CreateBackgroundMusicComponent();
        CreateEffects();
        // Starts music only if the persisted setting is on; on a first run the default of on is
        // written.
        if (IsBackgroundMusic()) PlayBackgroundMusic();
    }
    
    private void CreateSoundsForCurrentLanguage()
    {
        // Takes at most the first 24 entries, so the music source at index 24 survives a language
        // change. On the first call the list is empty, Mathf.Min(0, 24) is 0, and nothing is
        // destroyed.
        Component[] comps = sounds.GetRange(0, Mathf.Min(sounds.Count, Sounds.Background_Music)).ToArray();

        // Delete previous audio sources
        foreach(Component comp in comps)
        {
            Destroy(comp.gameObject);
        }
        
        CreateSoundComponent(Sounds.Intro, "Intro");
        CreateSoundComponent(Sounds.Profile_Choose, "Profile_Choose");
        CreateSoundComponent(Sounds.Profile_Name, "Profile_Name");
        CreateSoundComponent(Sounds.Profile_Picture, "Profile_Picture");
        CreateSoundComponent(Sounds.Profile_Complete, "Profile_Complete");
        CreateSoundComponent(Sounds.Profile_Photo, "Profile_Photo");
        CreateSoundComponent(Sounds.Profile_Photo_Cofirm, "Photo_Confirm");
        CreateSoundComponent(Sounds.Camera_Roll, "Camera_Roll");
        CreateSoundComponent(Sounds.Game_Again, "Game_Again");
        CreateSoundComponent(Sounds.Game_NextActivity, "Game_NextActivity");
        CreateSoundComponent(Sounds.Game_Quit, "Game_Quit");
        CreateSoundComponent(Sounds.Game_Sticker, "Game_Sticker");
        CreateSoundComponent(Sounds.Game_TryAgain, "Game_TryAgain");
        CreateSoundComponent(Sounds.Menu_Help, "Menu_Help");
        CreateSoundComponent(Sounds.Pack_Menu_Intro, "Pack_Menu_Intro");
        CreateSoundComponent(Sounds.Pin_Unlock, "Pin_Unlock");
        CreateSoundComponent(Sounds.Pin_Unlock_Pack, "Pin_Unlock_Pack");
        CreateSoundComponent(Sounds.Stickers_Collected, "Stickers_Collected");
        CreateSoundComponent(Sounds.Stickers_Exit, "Stickers_Exit");
        CreateSoundComponent(Sounds.Stickers_Help1, "Stickers_Help1");
        CreateSoundComponent(Sounds.Stickers_Help2, "Stickers_Help2");
        CreateSoundComponent(Sounds.Stickers_Intro2, "Stickers_Intro2");
        CreateSoundComponent(Sounds.Stickers_Locked, "Stickers_Locked");
        CreateSoundComponent(Sounds.Stickers_Title, "Stickers_Title");
    }
    
    /// <summary>
    /// Pads the list with nulls up to soundId, then stores a new child source at that index,
    /// replacing any earlier reference. The clip comes from the localization manager under "Sound_"
    /// plus the file name, so it follows the current language.
    /// </summary>
    private void CreateSoundComponent(int soundId, string file, float volume = 1.0f)
    {
        while (soundId >= sounds.Count)
        {
            sounds.Add(null);
        }

        GameObject audioObj = new GameObject("Sound_" + file);
        audioObj.transform.parent = gameObject.transform;
        AudioSource audioSource = audioObj.AddComponent<AudioSource>();
        audioSource.clip = SmartLocalization.LanguageManager.Instance.GetAudioClip("Sound_" + file);
        audioSource.volume = volume;
        
        // insert into list
        sounds[soundId] = audioSource;
    }
    
    /// <summary>
    /// Checks HasInstance before touching the language manager's Instance during teardown.
    /// </summary>
    void OnDestroy()
    {
         if (SmartLocalization.LanguageManager.HasInstance) {
            SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }    
    }
    
    private void OnChangeLanguage(SmartLocalization.LanguageManager thisLanguageManager)
    {
        // Different sounds for each language
        CreateSoundsForCurrentLanguage();
    }

    private void CreateEffects()
    {
        CreateEffect(Effects.Back, "SndBack");
        CreateEffect(Effects.Camera, "SndCamera");
        CreateEffect(Effects.Click, "SndClick");
        CreateEffect(Effects.Click2, "SndClick2");
        CreateEffect(Effects.Click3, "SndClick3");
    }

    /// <summary>
    /// Uses the same padding scheme as CreateSoundComponent, but clips load from Resources/Effects
    /// and do not depend on the language.
    /// </summary>
    private void CreateEffect(int effectId, string file)
    {
        while (effectId >= effects.Count)
        {
            effects.Add(null);
        }
        
        GameObject audioObj = new GameObject("Effects_" + file);
        audioObj.transform.parent = gameObject.transform;
        AudioSource audioSource = audioObj.AddComponent<AudioSource>();
        audioSource.clip = (AudioClip) Resources.Load("Effects/" + file);
        
        // insert into list
        effects[effectId] = audioSource;
    }
    
    /// <summary>
    /// Appends instead of assigning by index, so the list must already hold entries 0 to 23. The
    /// new source loops.
    /// </summary>
    private void CreateBackgroundMusicComponent()
    {
        GameObject audioObj = new GameObject("Music/Background");
        audioObj.transform.parent = gameObject.transform;
        AudioSource audioSource = audioObj.AddComponent<AudioSource>();
        audioSource.clip = (AudioClip) Resources.Load("Music/Background");
        audioSource.loop = true;
        audioSource.playOnAwake = true;
        sounds.Add(audioSource);
    }

    public IEnumerator StreamBackgroundMusicFromFile(string path) {
        sounds[Sounds.Background_Music].Stop(); // Stop the standard background music playing
        StopStreamBackgroundMusic(); // Stop the last stream playing
        
        if (path == null) {
            yield break;
        }
        
        FileInfo fi = new FileInfo(path);
        if (!File.Exists(fi.FullName))
        {
            yield break;
        }
        
        WWW www = new WWW("file:///" + fi.FullName);
        while (!www.GetAudioClip().isReadyToPlay) {
            yield return null;
        }
        
        if (StreamAudioSource == null) {
            StreamAudioSource = new GameObject("StreamAudioSource");
            StreamAudioSource.transform.parent = gameObject.transform;
            StreamAudioSource.AddComponent<AudioSource>();
        }
        
        AudioSource sas = StreamAudioSource.GetComponent<AudioSource>();
        // GetAudioClip(false) requests a 2D clip; its name is copied from the default clip.
        sas.clip = www.GetAudioClip(false);
        sas.clip.name = www.GetAudioClip().name;
        sas.loop = true;
        sas.volume = 0.25f;
        
        if (IsBackgroundMusic()) {
            sas.Play();
        }
    }
    
    
    /// <summary>
    /// Coroutine for a one-off sound. It ends if the id is already streaming; otherwise it records
    /// the id, waits the optional delay in seconds, loads the file and plays it once on a new child
    /// object. When playback ends, the object is destroyed and the id released, so the same id can
    /// play again.
    /// </summary>
    public IEnumerator StreamSoundThenStop(string path, string id, float delay = 0.0f) {
        yield return null;
        if (streamingSoundIds.Contains(id)) {
            yield break;
        }
        
        streamingSoundIds.Add(id);
        
        if (path == null) {
            yield break;
        }

        if (delay != 0.0f) {
            yield return new WaitForSeconds(delay);
        }
        
        FileInfo fi = new FileInfo(path);
        if (!File.Exists(fi.FullName))
        {
            yield break;
        }
        
        WWW www = new WWW("file:///" + fi.FullName);
        while (!www.GetAudioClip().isReadyToPlay) {
            yield return null;   
        }
        
        GameObject streamSourceObject = new GameObject("StreamAudioSourceObject");
        streamSourceObject.transform.parent = gameObject.transform;
		streamingSoundObjects.Add(streamSourceObject);
        AudioSource sas = streamSourceObject.AddComponent<AudioSource>();
        sas.clip = www.GetAudioClip(false);
        sas.clip.name = www.GetAudioClip().name;
        sas.loop  = false;
        sas.volume = 0.25f;
        sas.Play();
        
        // Polled each frame, so the cleanup below runs only after the clip stops.
        while (sas.isPlaying) {
            yield return null;
        }

		streamingSoundObjects.Remove(streamSourceObject);
        Destroy(streamSourceObject);
        streamingSoundIds.Remove(id);
    }
    
    /// <summary>
    /// Stops the stream but keeps its object for reuse by the next StreamBackgroundMusicFromFile
    /// call.
    /// </summary>
    public void StopStreamBackgroundMusic() {
        if (StreamAudioSource != null) {
            StreamAudioSource.GetComponent<AudioSource>().Stop();
        }
    }
    
    /// <summary>
    /// Acts only on the built-in music source. It persists the choice as 1 or 0 under
    /// BackgroundMusic and logs a navigation_action event with music_on or music_off.
    /// </summary>
    public void ToggleBackgroundMusic(bool on)
    {
        if (on)
        {
            PlayBackgroundMusic();
            PlayerPrefs.SetInt("BackgroundMusic", 1);
            
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("button_pressed", "music_on");
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", context);
        }
        else
        {
            StopBackgroundMusic();
            PlayerPrefs.SetInt("BackgroundMusic", 0);
            
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("button_pressed", "music_off");
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", context);
        }
    }
    
    /// <summary>
    /// Guards against restarting music that is already playing.
    /// </summary>
    public void PlayBackgroundMusic()
    {
        if (!sounds[Sounds.Background_Music].isPlaying)
        {
            sounds[Sounds.Background_Music].Play();
        }
    }
    
    public void StopBackgroundMusic()
    {
        if (sounds[Sounds.Background_Music].isPlaying)
        {
            sounds[Sounds.Background_Music].Stop();
        }
    }
    
    /// <summary>
    /// Persists the voice-comment switch and logs voice_on or voice_off. Turning it off also stops
    /// any voice clip now playing, leaving music and effects alone.
    /// </summary>
    public void ToggleVoiceOver(bool on)
    {
        PlayerPrefs.SetInt("AudioComments", on ? 1 : 0);
        
        if (on) {
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("button_pressed", "voice_on");
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", context);
        } else {
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("button_pressed", "voice_off");
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", context);
        }
        
        // Stop all sounds when audio comment is off
        if (!on) {
            StopAllSounds();
        }
    }
    
    /// <summary>
    /// A missing key means a first run, so it writes 1 and reports on. IsAudioCommentOn follows the
    /// same rule for AudioComments.
    /// </summary>
    public bool IsBackgroundMusic() {
        if ( ! PlayerPrefs.HasKey("BackgroundMusic"))
        {
            PlayerPrefs.SetInt("BackgroundMusic", 1);
            return true;
        }
        
        return PlayerPrefs.GetInt("BackgroundMusic") == 1 ? true : false;
    }
    
    public bool IsAudioCommentOn() {
        
        if ( ! PlayerPrefs.HasKey("AudioComments"))
        {
            PlayerPrefs.SetInt("AudioComments", 1);
            return true;
        }
        
        return PlayerPrefs.GetInt("AudioComments") == 1 ? true : false;
    }
    
    /// <summary>
    /// Ignores the call while the same effect is still playing instead of restarting it.
    /// </summary>
    public void PlayEffect(int effectId)
    {
        if (!effects[effectId].isPlaying)
        {
            effects[effectId].Play();
        }
    }

    public float GetSoundLength(int soundId) {
        return sounds[soundId].clip.length;
    }
    
    /// <summary>
    /// Sounds are treated as voice clips by default and are suppressed while voice comments are
    /// off; Camera_Roll never plays. A new clip first stops every other source in the sounds list
    /// except music, so only one voice clip plays at a time. Calling again for the clip already
    /// playing does nothing.
    /// </summary>
    public void PlaySound(int soundId, bool isAudioComment = true) {

        // Not functional yet
        if (soundId == Sounds.Camera_Roll)
            return;

        // If there is no audio comment and the sound is an audio comment
        bool isAudioCommentOn = IsAudioCommentOn();
        if (isAudioComment && !isAudioCommentOn)
            return;
        
        if (!sounds[soundId].isPlaying)
        {   
            StopAllSounds();
            sounds[soundId].Play();
        }
    }
    
    public void StopSound(int soundId)
    {
        if (sounds[soundId].isPlaying)
        {
            sounds[soundId].Stop();
        }
    }
    
    /// <summary>
    /// Skips the background music by reference comparison. Effects, game sounds and streams live in
    /// other collections and keep playing.
    /// </summary>
    public void StopAllSounds()
    {
        foreach (AudioSource source in sounds) {
            if (source.isPlaying && source != sounds[Sounds.Background_Music])
            {
                source.Stop();
            }
        }
    }
    
    /// <summary>
    /// Coroutine that loads an audio file into a new child source named after the id, unlooped and
    /// at the given volume. A null path, an id already present or a missing file ends it without
    /// adding anything. Until it finishes, the id is absent, so PlayGameSound and
    /// GetGameSoundLength treat it as unloaded.
    /// </summary>
    public IEnumerator LoadGameSound(string id, string path, float volume = 1.0f)
    {	
        Debug.Log("Loading game sound with id: " + id + " path: " + path);
        if (path == null) {
            yield break;
        }
        
        if (gameSounds == null) {
            gameSounds = new Dictionary<string,AudioSource>();
        }
        
        if (gameSounds.ContainsKey(id)) {
            Debug.LogWarning(id + " already added");
            yield break;
        }            
        
        FileInfo fi = new FileInfo(path);
        if (!File.Exists(fi.FullName))
        {
            Debug.Log("file does not exist");            
            yield break;
        }
        
        WWW www = new WWW("file:///" + fi.FullName);
        while (!www.GetAudioClip().isReadyToPlay) {
            yield return null;   
        }
        
        GameObject go = new GameObject(id);
        go.transform.parent = gameObject.transform;
        AudioSource audioSource = go.AddComponent<AudioSource>();
        audioSource.clip = www.GetAudioClip(false);
        audioSource.clip.name = id;
        audioSource.loop = false;
        audioSource.volume = volume;
        
        gameSounds.Add(id, audioSource);
    }
    
    public float GetGameSoundLength(string id) {
        // If there is a sound load it and return its length if audioComment is on.
        // If it's off - then return a passive value.
        
        // If no sound - always return a passive audio comment.
        if (gameSounds.ContainsKey(id)) {
            // For example, a loaded 2.5-second clip with voice comments on returns 2.5; with
            // comments off it returns 4.
            if (IsAudioCommentOn()) {
                return gameSounds[id].clip.length;
            } else {
                return WAIT_VALUE;
            }
        } else {
            return WAIT_VALUE;
        }
    }
    
    /// <summary>
    /// Calling Stop before Play restarts the clip from the beginning even if it is already playing.
    /// Unknown ids, or voice comments being off, do nothing.
    /// </summary>
    public void PlayGameSound(string id)
    {
        Debug.Log("id:" + id);
        if (gameSounds.ContainsKey(id) && IsAudioCommentOn())
        {
            gameSounds[id].Stop();
            gameSounds[id].Play();
        }
    }
    
    /// <summary>
    /// Destroys each source's object immediately, then empties the dictionary after the loop so it
    /// is not modified while being enumerated.
    /// </summary>
    public void UnloadGameSounds()
    {
        foreach (KeyValuePair<string, AudioSource> pair in gameSounds) {
            pair.Value.Stop();
            DestroyImmediate(pair.Value.gameObject);
        }
        
        gameSounds.Clear();
    }
}
