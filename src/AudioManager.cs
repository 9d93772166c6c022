/*
 * Keeps one audio hub alive across scene loads: it loads clips from Resources by path, fades a
 * looping background track in over real time and plays short effects through a second source. The
 * mute flag is read from PlayerPrefs in Awake, written by the toggle handler and checked first by
 * PlayBGMusic. Each scene load with an index above 0 starts a two-second fade. A counter lets a
 * newer fade take over, so an older coroutine stops touching the volume.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AudioManager : MonoBehaviour {

	public AudioSource bgMusicSource;
	public float bgMusicVolume = 1f;
	public string bgMusicClipPath = string.Empty;
	private AudioClip bgMusicClip;

	public AudioSource  oneShotAudioSource;

	public string[] whiteFadeAudioClips;
	public string[] shapeNotesPaths;
	public string[] cardboardShapeNotesPaths;

	[System.NonSerialized]
	static public AudioManager Instance;

	public bool musicMuted = false;

	private int lastRandomNumber = 0;

	void  Awake (){
		Instance = this;
		DontDestroyOnLoad(gameObject);

		musicMuted = PlayerPrefs.GetInt("MusicMuted", 0) == 1;
	}

	/// <summary>
	/// Each PlayBGMusic call that reaches playback increments this; a running fade compares it with
	/// its captured copy and stops once a newer call has bumped it.
	/// </summary>
	int playBGMusicID;
	float bgMusicTime;
	public IEnumerator PlayBGMusic(float fadeDuration){
		if(musicMuted){
			yield break;
		}

		if(bgMusicClip == null)
			bgMusicClip = Resources.Load(bgMusicClipPath, typeof(AudioClip)) as AudioClip;

		// Returns without restarting when the clip failed to load, or is already on the source and
		// playing, so repeated scene loads keep the track going.
		if(bgMusicClip == null || (bgMusicClip == bgMusicSource.clip && bgMusicSource.isPlaying)){
			yield break;
		}

		playBGMusicID++;
		int internalID = playBGMusicID;

		bgMusicSource.clip = bgMusicClip;
		bgMusicSource.loop = true;
		bgMusicSource.Play();
		
		float startTime = Time.realtimeSinceStartup;
		float time = 0;
		
		// Real time makes the fade ignore Time.timeScale; with fadeDuration 2, after 0.5 s the
		// volume is bgMusicVolume*0.25, and a duration of 0 skips the loop entirely.
		while(time < fadeDuration && playBGMusicID == internalID){
			bgMusicSource.volume = bgMusicVolume*(time/fadeDuration);
			
			
			time = Time.realtimeSinceStartup - startTime;
			
			yield return null;
		}
		
		// Only the newest call sets full volume; a superseded one leaves the volume to the newer
		// fade.
		if(playBGMusicID == internalID){
			bgMusicSource.volume = bgMusicVolume;
		}
		yield break;
	}
	
	public void  PlayOneShotRandom ( string[] clipPaths ,   float volume ){
		int randomNumberPicked = Random.Range(0, clipPaths.Length);
		// Rerolls until the index differs from the previous pick, unless there is only one path;
		// lastRandomNumber is shared by every array passed in, and callers must pass at least one
		// path.
		while(randomNumberPicked == lastRandomNumber && clipPaths.Length > 1){
			randomNumberPicked = Random.Range(0, clipPaths.Length);
		}
		lastRandomNumber = randomNumberPicked;
		PlayOneShot( clipPaths[randomNumberPicked], volume);
	}

	public void  PlayOneShot ( string clipPath ,   float volume ){
		AudioClip clip = Resources.Load(clipPath, typeof(AudioClip)) as AudioClip;
		if(clip == null){
			Debug.LogError("There is no Resources/" + clipPath + " audioclip!!!");
		} else {
			PlayOneShot( clip, volume);
		}
	}

	public void  PlayOneShot ( AudioClip clip ,   float volume ){
		oneShotAudioSource.PlayOneShot( clip, volume );
	}

	public void PlayOneShotRandomCarriedBetweenScenes ( string[] clipPaths ,   float volume ){
		PlayOneShotCarriedBetweenScenes(clipPaths[Random.Range(0, clipPaths.Length)], volume);
	}

	public void  PlayOneShotCarriedBetweenScenes ( string clipPath ,   float volume ){
		AudioClip clip = Resources.Load(clipPath, typeof(AudioClip)) as AudioClip;
		if(clip == null){
			Debug.LogError("There is no Resources/" + clipPath + " audioclip!!!");
		} else {
			PlayOneShotCarriedBetweenScenes( clip, volume);
		}	}

	/// <summary>
	/// Unlike PlayOneShot this makes the clip the source's own clip, so each call cuts off the one
	/// before.
	/// </summary>
	public void  PlayOneShotCarriedBetweenScenes ( AudioClip clip ,   float volume ){
		oneShotAudioSource.clip = clip;	
		oneShotAudioSource.Play();
		oneShotAudioSource.loop = false;
	}

	
	/// <summary>
	/// Scene index 0 gets no music.
	/// </summary>
	public void  OnLevelWasLoaded ( int lvl  ){
		if(lvl > 0){
			StartCoroutine(PlayBGMusic(2));
		}
	}

	/// <summary>
	/// b true means muted; the choice is saved, and unmuting fades the music back in over 0.5 s.
	/// </summary>
	public void  AudioToggleValueChanged ( bool b  ){
		musicMuted = b;
		if(b){
			PlayerPrefs.SetInt("MusicMuted", 1);
			bgMusicSource.Pause();
		} else {
			PlayerPrefs.SetInt("MusicMuted", 0);
			StartCoroutine(PlayBGMusic(0.5f));
		}
	}
}
