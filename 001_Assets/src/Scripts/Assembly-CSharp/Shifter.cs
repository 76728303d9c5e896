/*
 * Base for moving parts, holding the transform type, speed and optional FMOD event paths for on
 * and off sounds. The first PlaySound call adds an emitter on the shifter object for each
 * non-empty path, and each call then plays the on or off emitter. XmlInclude lets ToggleShifter
 * serialise through this type.
 */
using UnityEngine;
using FMODUnity;
using System.Xml.Serialization;

[XmlInclude(typeof(ToggleShifter))]
[System.Serializable]
public class Shifter
{
	[XmlIgnore]
	public Transform ShifterTransform;
	public TransformType MyTransformType;

	public float Speed = 15.0f;
	[EventRef]
	public string OnSound = string.Empty;
	[EventRef]
	public string OffSound = string.Empty;
    public Vector2 OverrideAttenuation = Vector2.zero;

    [XmlIgnore]
	public StudioEventEmitter OnSoundEmiter;
	[XmlIgnore]
	public StudioEventEmitter OffSoundEmiter;

    bool IsCreated = false;
	private void CreateSound()
	{
		if (!string.IsNullOrEmpty(OnSound))
		{
			OnSoundEmiter = ShifterTransform.gameObject.AddComponent<StudioEventEmitter>();
            OnSoundEmiter.SetAttenuation(OverrideAttenuation);
            OnSoundEmiter.SetEvent(OnSound);
		}

		if (!string.IsNullOrEmpty(OffSound))
		{
			OffSoundEmiter = ShifterTransform.gameObject.AddComponent<StudioEventEmitter>();
            OffSoundEmiter.SetAttenuation(OverrideAttenuation);
            OffSoundEmiter.SetEvent(OffSound);
		}

        IsCreated = true;
    }

	protected void PlaySound(bool on)
	{
        if (!IsCreated)
            CreateSound();

        if (on)
		{
			if (OnSoundEmiter)
				OnSoundEmiter.Play();	
		}
		else
		{
			if (OffSoundEmiter)
			{
				OffSoundEmiter.Play();	
            
	            // An off sound cuts a still-playing on sound. Without an off emitter, the on sound
	            // keeps playing.
	            if (OnSoundEmiter && OnSoundEmiter.IsPlaying())
			    { 
				    OnSoundEmiter.Stop();
	            }
			}
		}
	}
}
