// Stand-in for SoundManager Pro: keeps the music and effects volumes and mute states on a kept singleton; there is no sound device, so playing and stopping do nothing.
using System;
using UnityEngine;

public enum SoundDuckingSetting { DoNotDuck }

public class SoundManager : MonoBehaviour
{
	static SoundManager instance;

	public float volumeMusic = 1, volumeSFX = 1;
	public bool mutedMusic, mutedSFX;

	// The scene's manager, or a new kept one (state goes with the object, so a reset engine starts unmuted).
	static SoundManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<SoundManager>();
				if (instance == null) {
					GameObject go = new GameObject("SoundManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SoundManager>();
				}
			}
			return instance;
		}
	}

	public static void PlaySFX(string clipName, bool looping = false, float delay = 0, float volume = float.MaxValue, float pitch = float.MaxValue,
		Vector3 location = default(Vector3), Action runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0, float duckPitch = 1)
	{
	}

	public static void StopMusicImmediately()
	{
	}

	public static void SetVolumeMusic(float volume) { Instance.volumeMusic = volume; }
	public static void SetVolumeSFX(float volume) { Instance.volumeSFX = volume; }
	public static bool IsMusicMuted() { return Instance.mutedMusic; }
	public static bool IsSFXMuted() { return Instance.mutedSFX; }
	public static void MuteMusic() { Instance.mutedMusic = !Instance.mutedMusic; }
	public static void MuteMusic(bool mute) { Instance.mutedMusic = mute; }
	public static void MuteSFX() { Instance.mutedSFX = !Instance.mutedSFX; }
	public static void MuteSFX(bool mute) { Instance.mutedSFX = mute; }
}

// Plays its object's clip through the SoundManager in the real plug-in; here there is nothing to play.
public class PlayMiniclipThroughSoundManager : MonoBehaviour
{
}
