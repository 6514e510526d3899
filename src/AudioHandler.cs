using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound volumes. SoundSources play at the options' sound volume times the master volume; crew on
/// another layer than the one in view play at half of it, as meeple.Start sets them. The scene's
/// music loops at the music volume times the master volume.
/// </summary>
public class AudioHandler : MonoBehaviour {
	public static List<AudioSource> SoundSources = new List<AudioSource>();
	static AudioSource aud;
	AudioSource music;

	void Start() {
		music = gameObject.AddComponent<AudioSource>();
		music.clip = Resources.Load<AudioClip>("Audio/Music/music");
		music.loop = true;
		music.volume = options.musicVolume * options.masterVolume;
		music.Play();
	}

	/// <summary>
	/// The source for these sounds is made on first use, and again after a scene change.
	/// </summary>
	public static void PlaySound(AudioClip clip) {
		if (aud == null) {
			aud = new GameObject("sounds").AddComponent<AudioSource>();
			SoundSources.Add(aud);
		}
		aud.volume = options.soundVolume * options.masterVolume;
		aud.PlayOneShot(clip);
	}

	public static void UpdateMeepleVolume() {
		for (int i = 0; i < meeple.meeps.Count; i++) {
			if (meeple.meeps[i] != null && meeple.meeps[i].aud != null) {
				meeple.meeps[i].aud.volume = options.soundVolume * options.masterVolume;
				if (playerBuilder.self.p.z != meeple.meeps[i].p.z) {
					meeple.meeps[i].aud.volume = options.soundVolume * options.masterVolume / 2;
				}
			}
		}
	}

	/// <summary>
	/// Sources of an earlier scene are gone and are dropped from the list.
	/// </summary>
	public void UpdateVolume() {
		for (int i = SoundSources.Count - 1; i >= 0; i--) {
			if (SoundSources[i] == null) {
				SoundSources.RemoveAt(i);
			} else {
				SoundSources[i].volume = options.soundVolume * options.masterVolume;
			}
		}
		UpdateMeepleVolume();
		music.volume = options.musicVolume * options.masterVolume;
	}
}
