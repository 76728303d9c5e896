/*
 * Relays use and release input to a target object by method name through SendMessage, with
 * optional sounds. Awake sets up the target, prompt key, audio source and repair lookup. The use
 * and release calls only fire while Active, and release calls only fire in Hold mode.
 */
using System;
using UnityEngine;

public class UseAction : MonoBehaviour
{
	public string ActionKey = "Action";

	public PromptLabel Label;
	public UseBehaviour MyUseBehaviour;
	public AudioClip UseClip;
	public AudioClip ReleaseClip;

	public GameObject GameObjectReference;

	public string UseFunctionName;
	public string UseFunctionName2;
	public int UseIntParameter;

	public string ReleaseFunctionName;
	public string ReleaseFunctionName2;
	public int ReleaseIntParameter;

	LocalizationKey PromptText;
	Component ScriptComponent;
	AudioSource MySource;
	bool Active;
	int DefaultLayer;

	CheckAndRepair MyRepair;


	void Awake()
	{
		// The prompt key is the upper-cased label name, so PromptLabel.Wear gives "ACTION_WEAR".
		PromptText = new LocalizationKey("ACTION_" + Label.ToString().ToUpper());

		if (Label == PromptLabel.Wear)
		{
			// The repair component is fetched only if the label is Wear at Awake, so a later
			// SetLabel to Wear shows no durability.
			MyRepair = GetComponent<CheckAndRepair>();
		}

		if (GameObjectReference == null)
		{
			// Without an explicit target, messages go to this object.
			GameObjectReference = this.gameObject;
		}

		if (UseClip != null || ReleaseClip != null)
		{
			// The audio source exists only when a clip is set, matching the clip checks before
			// PlayOneShot.
			MySource = Utils.GetAudioSource(gameObject, false, null);
		}

		DefaultLayer = gameObject.layer;

		SetActive(true);
	}


	public void SetLabel(PromptLabel label) {
        Label = label;
		PromptText = new LocalizationKey("ACTION_" + Label.ToString().ToUpper());
	}


	public LocalizationKey GetPromptText() {
		if (Label == PromptLabel.Wear && MyRepair != null) {
			// This overwrites any earlier suffix rather than adding to it; "P" formats 0.5 as a
			// percentage.
			PromptText.Append = ": " + MyRepair.Durability.ToString ("P");
		}
		return PromptText;
	}


	public virtual void StartUsing()
	{
		if (Active)
		{
			if (UseClip != null)
			{
				MySource.PlayOneShot(UseClip);
			}
			// The target's named method receives UseIntParameter as its single argument.
			this.GameObjectReference.SendMessage(UseFunctionName, UseIntParameter);
		}
	}


	public virtual void StopUsing()
	{
		// Only Hold behaviour sends a release message.
		if (Active && MyUseBehaviour == UseBehaviour.Hold)
		{
			if (ReleaseClip != null)
			{
				MySource.PlayOneShot(ReleaseClip);
			}
			this.GameObjectReference.SendMessage(ReleaseFunctionName, ReleaseIntParameter);
		}
	}


	public virtual void StartUsingSecond()
	{
		// An empty second name means the object has no second action.
		if (Active && !string.IsNullOrEmpty(UseFunctionName2))
		{
			if (UseClip != null)
			{
				MySource.PlayOneShot(UseClip);
			}
			this.GameObjectReference.SendMessage(UseFunctionName2, UseIntParameter);
		}
	}


	public virtual void StopUsingSecond()
	{
		if (Active && MyUseBehaviour == UseBehaviour.Hold && !string.IsNullOrEmpty(ReleaseFunctionName2))
		{
			if (ReleaseClip != null)
			{
				MySource.PlayOneShot(ReleaseClip);
			}
			this.GameObjectReference.SendMessage(ReleaseFunctionName2, ReleaseIntParameter);
		}
	}


	public bool IsActive() {
		return Active;
	}
	
	/// <summary>
	/// When inactive, all four use and release calls are blocked, but the prompt text still works.
	/// </summary>
	public void SetActive(bool active) {
		Active = active;
	}
}
