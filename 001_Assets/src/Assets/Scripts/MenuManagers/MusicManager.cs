/*
 * Plays background music through a UI audio source and sets the radio mixer group's level for
 * pausing and fading.
 */
using SaveSystem;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : Singleton<MusicManager> {

	// Fields
	public float Volume = 1f;
	public bool Autoplay = true;
	public AudioClip BackgroundMusic;
	public string MasterVolumeParam;
	public string RadioVolumeParam;
	public string SfxVolumeParam;
	public string UIVolumeParam;
	public string VOVolumeParam;

	// Audio mixers
	public AudioMixerGroup SfxGroup;
	public AudioMixerGroup RadioGroup;
	public AudioMixerGroup UIGroup;
	public AudioMixerGroup VOGroup;

	private AudioSource MusicSource;
	/// <summary>
	/// The radio level in decibels, recorded from the saved slider when a pause or fade starts, so
	/// that ending it restores this level; it stays 0 until first recorded.
	/// </summary>
	private float DefaultRadioVolume;

	private void Start() {
		this.MusicSource = Utils.GetNewUIAudioSource(this.gameObject, true, this.BackgroundMusic);
		this.MusicSource.volume = this.Volume;
		if(Autoplay) {
			this.MusicSource.Play();
		}
	}

	public void SetPaused(bool paused, bool withRadio = false) {
		if(withRadio) {
			if(paused) {
				// Converts the saved 0..1 slider to decibels: 0.25 gives a square root of 0.5 and
				// so -40 dB, and 1 gives 0 dB. With no saved value it uses 0 dB.
				this.DefaultRadioVolume = SaveManager.GetSettingsData().HasKey("OPTIONS_VOLUME_RADIO") ?
					Mathf.Lerp(-80f, 0f, Mathf.Sqrt(SaveManager.GetSettingsData().GetFloat("OPTIONS_VOLUME_RADIO"))) : 0f;
			}
			this.RadioGroup.audioMixer.SetFloat(RadioVolumeParam, paused ? -80f : this.DefaultRadioVolume);
		}
	}

	public void SetRadioFaded(bool fade) {
		if(fade) {
			this.DefaultRadioVolume = SaveManager.GetSettingsData().HasKey("OPTIONS_VOLUME_RADIO") ?
				Mathf.Lerp(-80f, 0f, Mathf.Sqrt(SaveManager.GetSettingsData().GetFloat("OPTIONS_VOLUME_RADIO"))) : 0f;
		}
		// Fading lowers the radio 20 dB below the recorded level.
		this.RadioGroup.audioMixer.SetFloat(RadioVolumeParam, fade ? this.DefaultRadioVolume - 20f : this.DefaultRadioVolume);
	}

	public void StopPlaying() {
		MusicSource.Stop();
	}
}
