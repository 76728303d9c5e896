/*
 * Base MonoBehaviour that subscribes a virtual handler to each XboxUserManager event in Awake and
 * removes the same handlers in OnDestroy. The default handlers only log, and only in debug builds
 * with _logEvents set, so subclasses override the ones they need. A subclass overriding Awake must
 * call base.Awake, or no handler is subscribed.
 */
using UnityEngine;
using UnityEngine.Events;

public class XboxUserManagerEventsHandlerBase : MonoBehaviour
{
	/// <summary>
	/// If XboxUserManager.Instance is null at this moment, nothing is subscribed and no later
	/// attempt is made.
	/// </summary>
	public virtual void Awake()
	{
		XboxUserManager thisUserManager = XboxUserManager.Instance;
		if (thisUserManager != null)
		{
			// Method groups are used so the matching -= in OnDestroy removes exactly these
			// delegates.
			thisUserManager.UserCheckCompleted += OnUserCheckCompleted;
			thisUserManager.CurrentUserSignedOut += OnCurrentUserSignedOut;
			thisUserManager.CurrentUserSignedBackIn += OnCurrentUserSignedBackIn;
			thisUserManager.CurrentControllerDisconnected += OnCurrentControllerDisconnected;
			thisUserManager.ControllerChanged += OnControllerChanged;
			thisUserManager.AccountPickerCompleted += OnAccountPickerCompleted;
			thisUserManager.AccountPickerCancelled += OnAccountPickerCancelled;
			thisUserManager.ControllerEngagementRequested += OnControllerEngagementRequested;
			thisUserManager.ControllerEngagementCompleted += OnControllerEngagementCompleted;
			thisUserManager.Suspending += OnSuspending;
			thisUserManager.Resuming += OnResuming;
			thisUserManager.ResourcesAvailabilityChanged += OnResourcesAvailabilityChanged;
			thisUserManager.UserChanged += OnUserChanged;
			thisUserManager.UserChangedToDifferent += OnUserChangedToDifferent;
		}
	}

	public virtual void OnUserChangedToDifferent(int previousUserId, int userId)
	{
		LogInDebug($"OnUserChangedToDifferent: from{previousUserId} to {userId}");
	}
	public virtual void OnUserChanged(int userId)
	{
		LogInDebug($"OnUserChanged: {userId}");
	}
	/// <summary>
	/// The amConstrained flag is not included in the default log message.
	/// </summary>
	public virtual void OnResourcesAvailabilityChanged(bool amConstrained)
	{
		LogInDebug($"OnResourcesAvailabilityChanged");
	}
	public virtual void OnResuming()
	{
		LogInDebug($"OnResuming");
	}
	public virtual void OnSuspending()
	{
		LogInDebug($"OnSuspending");
	}
	public virtual void OnControllerEngagementCompleted()
	{
		LogInDebug($"OnControllerEngagementCompleted");
	}
	public virtual void OnControllerEngagementRequested()
	{
		LogInDebug($"OnControllerEngagementRequested");
	}
	public virtual void OnAccountPickerCancelled(bool wasChangingUser)
	{
		LogInDebug($"OnAccountPickerCancelled: was changing user {wasChangingUser}");
	}
	/// <summary>
	/// Only isUserValid is logged; wasSwitchingUser is available to overrides.
	/// </summary>
	public virtual void OnAccountPickerCompleted(bool isUserValid, bool wasSwitchingUser)
	{
		LogInDebug($"OnAccountPickerCompleted: is user valid {isUserValid}");
	}
	public virtual void OnControllerChanged(ulong controllerId)
	{
		LogInDebug($"OnControllerChanged: controller id {controllerId}");
	}
	public virtual void OnCurrentControllerDisconnected()
	{
		LogInDebug($"OnCurrentControllerDisconnected");
	}
	public virtual void OnCurrentUserSignedBackIn()
	{
		LogInDebug($"OnCurrentUserSignedBackIn");
	}
	public virtual void OnCurrentUserSignedOut()
	{
		LogInDebug($"OnCurrentUserSignedOut");
	}
	public virtual void OnUserCheckCompleted(bool isUserValid)
	{
		LogInDebug($"OnUserCheckCompleted: is user valid {isUserValid}");
	}

	/// <summary>
	/// Logs only when both a debug build is running and _logEvents is enabled.
	/// </summary>
	private void LogInDebug(string message)
	{
		if (Debug.isDebugBuild && _logEvents == true)
		{
			Logger.LogFormat(message);
		}
	}

	/// <summary>
	/// Unsubscribes the same fourteen handlers as Awake; keep both lists in step when adding an
	/// event.
	/// </summary>
	void OnDestroy()
	{
		XboxUserManager thisUserManager = XboxUserManager.Instance;
		if (thisUserManager != null)
		{
			thisUserManager.UserCheckCompleted -= OnUserCheckCompleted;
			thisUserManager.CurrentUserSignedOut -= OnCurrentUserSignedOut;
			thisUserManager.CurrentUserSignedBackIn -= OnCurrentUserSignedBackIn;
			thisUserManager.CurrentControllerDisconnected -= OnCurrentControllerDisconnected;
			thisUserManager.ControllerChanged -= OnControllerChanged;
			thisUserManager.AccountPickerCompleted -= OnAccountPickerCompleted;
			thisUserManager.AccountPickerCancelled -= OnAccountPickerCancelled;
			thisUserManager.ControllerEngagementRequested -= OnControllerEngagementRequested;
			thisUserManager.ControllerEngagementCompleted -= OnControllerEngagementCompleted;
			thisUserManager.Suspending -= OnSuspending;
			thisUserManager.Resuming -= OnResuming;
			thisUserManager.ResourcesAvailabilityChanged -= OnResourcesAvailabilityChanged;
			thisUserManager.UserChanged -= OnUserChanged;
			thisUserManager.UserChangedToDifferent -= OnUserChangedToDifferent;
		}
	}


	/// <summary>
	/// Set in the Inspector; false unless enabled, which silences every default handler.
	/// </summary>
	[SerializeField]
	bool _logEvents;
}
