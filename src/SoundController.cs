/*
 * Plays music and sound effects through two round-robin pools of AudioSource components created on
 * one listener object, plus an Android native sound pool for a set of files. Clips are looked up
 * by their asset name in the sounds array, and native sounds by file name without the extension.
 * Stopping fades sources out over about two seconds, and sources that are fading are tracked so
 * the pools try not to reuse them. The on/off settings are read from LocalStore in Awake and
 * written back when they are toggled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundController : MonoBehaviour
{
	public static SoundController instance;

	public GameObject AudioListenerObject;

	public AudioClip[] sounds;
	public string[] soundsFileNames;
	public bool isSoundEffectsOn;
	public bool isMusicOn;

	public AudioSource[] soundEffectsSourceSlots;
	public AudioSource[] musicSourceSlots;
	/// <summary>
	/// Sources currently being faded by _FadeOut; the slot pickers and GetAudioSource skip these.
	/// </summary>
	private List<AudioSource> _fadingOutAudios;

	/// <summary>
	/// Set when the menu BGM starts and cleared by StopAllSounds, so PlayBGMIfNotExists starts it
	/// at most once between stops.
	/// </summary>
	private bool isBGMPlaying;

	Dictionary<string, AudioClip> _soundsMap;
	private int soundEffectSlotIndex;
	private int musicSlotIndex;
	private Dictionary<string, int> _soundFileIDMap;

	private AudioSource _gamePlayBGMSource;
	private AudioSource _footstepSource;

	public void Awake()
	{
		instance = this;

		isSoundEffectsOn = LocalStore.instance.isSoundEffectsOn;
		isMusicOn = LocalStore.instance.isMusicOn;

		_fadingOutAudios = new List<AudioSource>();

		_soundsMap = new Dictionary<string, AudioClip>();
		// Keys are clip names; Dictionary.Add throws if two clips share a name.
		for (int i = 0; i < sounds.Length; ++i)
		{
			_soundsMap.Add(sounds[i].name, sounds[i]);
		}

		// The inspector arrays are replaced here with ten effect slots and three music slots, all
		// added to AudioListenerObject.
		soundEffectsSourceSlots = new AudioSource[10];
		for(int i = 0; i < soundEffectsSourceSlots.Length; ++i)
        {
			AudioSource source = AudioListenerObject.AddComponent<AudioSource>();
			soundEffectsSourceSlots[i] = source;
		}

		musicSourceSlots = new AudioSource[3];
		for (int i = 0; i < musicSourceSlots.Length; ++i)
		{
			AudioSource source = AudioListenerObject.AddComponent<AudioSource>();
			musicSourceSlots[i] = source;
		}

		// Starting at -1 makes the first pick return slot 0.
		soundEffectSlotIndex = -1;
		musicSlotIndex = -1;

		AndroidNativeAudio.makePool(16);

		_soundFileIDMap = new Dictionary<string, int>();
		for (int i = 0; i < soundsFileNames.Length; ++i)
		{
			// The key is the text before the first dot, so "button_tap.wav" becomes "button_tap",
			// the name PlaySoundEffect looks up on Android.
			string name = soundsFileNames[i].Split('.')[0];
			int soundID = AndroidNativeAudio.load("Sounds/" + soundsFileNames[i], false);
			_soundFileIDMap.Add(name, soundID);
		}
	}

	private void OnApplicationQuit()
	{
		foreach (KeyValuePair<string, int> soundId in _soundFileIDMap)
        {
			AndroidNativeAudio.unload(soundId.Value);
		}
		AndroidNativeAudio.releasePool();
	}

	/// <summary>
	/// Steps round-robin through the ten effect slots and wraps to 0. If the chosen slot is fading,
	/// it moves one slot further and does not check that slot. With the index at 9 and slot 0
	/// fading, the index wraps to 0 and the result is slot 1.
	/// </summary>
	private AudioSource _GetSoundEffectSource()
	{
		++soundEffectSlotIndex;

		if (soundEffectSlotIndex >= soundEffectsSourceSlots.Length)
		{
			soundEffectSlotIndex = 0;
		}

		if (_fadingOutAudios.Contains(soundEffectsSourceSlots[soundEffectSlotIndex]))
        {
			++soundEffectSlotIndex;
			if (soundEffectSlotIndex >= soundEffectsSourceSlots.Length)
			{
				soundEffectSlotIndex = 0;
			}
		}

		return soundEffectsSourceSlots[soundEffectSlotIndex];
	}

	/// <summary>
	/// Uses the same scheme as the effect slots, over the three music slots.
	/// </summary>
	private AudioSource _GetMusicSource()
	{
		++musicSlotIndex;

		if (musicSlotIndex >= musicSourceSlots.Length)
		{
			musicSlotIndex = 0;
		}

		if (_fadingOutAudios.Contains(musicSourceSlots[musicSlotIndex]))
		{
			++musicSlotIndex;
			if (musicSlotIndex >= musicSourceSlots.Length)
			{
				musicSlotIndex = 0;
			}
		}

		return musicSourceSlots[musicSlotIndex];
	}

	public void PlaySoundEffect(string name, bool loop, float volume)
	{
		if (!isSoundEffectsOn) return;
		if (string.IsNullOrEmpty(name)) return;

		// On Android the tap sound goes through the native pool, so PlaySound's loop
		// handling is not applied to it.
		if (Application.platform == RuntimePlatform.Android && name == "button_tap")
        {
			PlaySoundByNative(name, volume);
		}
		else
        {
			PlaySound(GetSoundByName(name), loop, volume, false);
		}
	}

	public AudioSource PlayMusic(AudioClip clip, bool loop, float volume)
	{
		return PlaySound(clip, loop, volume, true);
	}

	public AudioSource PlaySound(AudioClip clip, bool loop, float volume, bool isMusic)
	{
		if (clip == null) return null;

		// Whatever the chosen slot was playing is cut off by Stop before its clip is replaced.
		AudioSource source = (isMusic) ? _GetMusicSource() : _GetSoundEffectSource();
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;

		// Finally, play the source!
		source.Play();

		return source;
	}

	public void PlaySoundByNative(string name, float volume)
    {
		int soundId;
		if (_soundFileIDMap.TryGetValue(name, out soundId))
        {
			AndroidNativeAudio.play(soundId, volume, -1.0f, 1, 0, 1.0f);
		}
	}

	public void StopAllSounds()
	{
        foreach (AudioSource source in AudioListenerObject.GetComponents<AudioSource>())
        {
            if (source.clip != null && source.isPlaying)
            {
                StartCoroutine(_FadeOut(source));
            }
        }

		isBGMPlaying = false;
	}

	/// <summary>
	/// Volume drops by startVolume/2 each second, so any starting level reaches zero in about two
	/// seconds; for example, 0.2 loses 0.1 per second. The loop ends early if the source is
	/// destroyed.
	/// </summary>
	IEnumerator _FadeOut(AudioSource audioSource)
	{
		_fadingOutAudios.Add(audioSource);
		float startVolume = audioSource.volume;

		while (audioSource != null && audioSource.volume > 0)
		{
		 	audioSource.volume -= startVolume * Time.deltaTime / 2.0f;
		 	yield return null;
		}

		if (audioSource != null)
		{
			audioSource.Stop();
			// The volume is restored after stopping so the slot plays at its old level when
			// reused.
			audioSource.volume = startVolume;

			_fadingOutAudios.Remove(audioSource);
		}
	}

	/// <summary>
	/// Returns the first non-fading source on the listener object whose clip matches. For an
	/// unknown name the clip is null, so a source with no clip can match.
	/// </summary>
	public AudioSource GetAudioSource(string name)
	{
		AudioClip clip = GetSoundByName(name);

		foreach (AudioSource source in AudioListenerObject.GetComponents<AudioSource>())
		{
			if(!_fadingOutAudios.Contains(source))
            {
				if (source.clip == clip)
				{
					return source;
				}
			}
		}

		return null;
	}


	public void PlayBGMIfNotExists()
	{
		if (isBGMPlaying)
		{
			return;
		}

		AudioClip clip = GetSoundByName("bgm");
		if (clip != null)
		{
			isBGMPlaying = true;
			// When music is off the loop still runs at volume 0, so MusicOn can raise it later.
			PlayMusic(clip, true, isMusicOn ? 0.2f : 0.0f);
		}
	}

	public void PlayGamePlayBGM()
	{
		AudioClip bgmClip = GetSoundByName("gameplay_bgm");
		if (bgmClip != null)
		{
			_gamePlayBGMSource = PlayMusic(bgmClip, true, isMusicOn ? 0.135f : 0.0f);
		}

		AudioClip footstepClip = GetSoundByName("footsteps");
		if (footstepClip != null)
		{
			// The footstep loop uses a music slot but follows the sound-effects setting. Together
			// with the gameplay BGM it takes two of the three music slots.
			_footstepSource = PlayMusic(footstepClip, true, isSoundEffectsOn ? 0.8f : 0.0f);
		}
	}

	public void StopGamePlayBGM()
	{
		if (_gamePlayBGMSource != null)
		{
			_gamePlayBGMSource.Stop();
		}

		if (_footstepSource != null)
		{
			_footstepSource.Stop();
		}
	}

	public void Mute(bool isTrue)
	{
		SoundEffectsOn(!isTrue);
		MusicOn(!isTrue);
	}

	public void SoundEffectsOn(bool isOn)
	{
		isSoundEffectsOn = isOn;
		// Saved to storage and to LocalStore's cached field, and Awake reads the cached field on
		// the next run.
		LocalStore.instance.SetData("is_sound_effects_on", isOn);
		LocalStore.instance.isSoundEffectsOn = isOn;
	}

	public void MusicOn(bool isOn)
	{
		isMusicOn = isOn;

		foreach (AudioSource source in musicSourceSlots)
		{
			// Every music slot, playing or not, is set to 0.5 or 0, not to the levels the tracks
			// were started at.
			source.volume = isOn ? 0.5f : 0.0f;
		}

		LocalStore.instance.SetData("is_music_on", isOn);
		LocalStore.instance.isMusicOn = isOn;
	}

	public AudioClip GetSoundByName(string name)
	{
		if (!string.IsNullOrEmpty(name) && _soundsMap.ContainsKey(name))
		{
			return _soundsMap[name];
		}

		return null;
	}
}
