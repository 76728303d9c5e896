using UnityEngine;
using System;

/// <summary>
/// C# lets only this class raise its events, and none of its members does, so subscribers are never
/// called. First access to Instance spawns a GameObject that survives scene loads by default.
/// </summary>
public class XboxUserManager : SelfSpawningSingleton<XboxUserManager>
{
    ulong _activeController;
    bool _initialized;
    bool _isConstrained;
    bool _isSuspended;
    bool _switchingUser;
    bool _isEngaging;
    /// <summary>
    /// -1 is the no-user value, as with PS4PrimaryUser.Id.
    /// </summary>
    int _currentUserId = -1;
    Coroutine _requestEngagementCoroutine;

    /// <summary>
    /// Returns 0 whatever _currentUserId holds.
    /// </summary>
    public int CurrentUserId { get { return 0; } }

    /// <summary>
    /// A flag that is used to indicate if the current app state is constrained.
    /// A constrained app is one that has been placed into the side bar or has had a notification toast be shown over it at that moment.
    /// </summary>
    public bool IsConstrained
    {
        get
        {
            // Nothing in this class sets _isConstrained, _isSuspended or _isEngaging, so these
            // properties read false.
            return _isConstrained;
        }
    }

    /// <summary>
    /// A flag that is used to indicate if the current app state is suspended.
    /// An application is in the suspended state when in the background. Windows will suspend the processes of the app due to system
    /// limitations (such as performance, security, power, etc.).
    /// </summary>
    public bool IsSuspended
    {
        get
        {
            return _isSuspended;
        }
    }

    /// <summary>
    /// A flag that is used to indicate if the current app state is engaging.
    /// </summary>
    public bool IsEngaging
    {
        get
        {
            return _isEngaging;
        }
    }

    /// <summary>
    /// Event raised when the controller is changed because the new controller is connected and the old one has been disconnected.
    /// The payload is the new controller.
    /// </summary>
    public event Action<ulong> ControllerChanged;

    /// <summary>
    /// Event raised when the user for the controller has been changed.
    /// The payload is the new user ID.
    /// </summary>
    public event Action<int> UserChanged;

    /// <summary>
    /// Event raised when the user for the controller has been changed to something different than the NullUser.
    /// The payload is the previous user ID, and the new user ID.
    /// This event is only raised if the controller was switched to a new controller as well, and the new user is different than the old user.
    /// </summary>
    public event Action<int, int> UserChangedToDifferent;

    /// <summary>
    /// Event raised when the current player's controller was disconnected.
    /// </summary>
    public event Action CurrentControllerDisconnected;

    /// <summary>
    /// Event raised when the user signed out.
    /// </summary>
    public event Action CurrentUserSignedOut;

    /// <summary>
    /// Event raised when the user signs back in.
    /// </summary>
    public event Action CurrentUserSignedBackIn;

    /// <summary>
    /// Event raised when account picker was cancelled.
    /// </summary>
    public event Action<bool> AccountPickerCancelled;

    /// <summary>
    /// Event raised when account picker ends.
    /// </summary>
    public event Action<bool, bool> AccountPickerCompleted;

    /// <summary>
    /// Event raised when the fast user switch check is completed.
    /// </summary>
    public event Action<bool> UserCheckCompleted;

    /// <summary>
    /// Event raised when ControllerEngagment is requested.
    /// </summary>
    public event Action ControllerEngagementRequested;

    /// <summary>
    /// Event raised when ControllerEngagment is completed.
    /// </summary>
    public event Action ControllerEngagementCompleted;

    /// <summary>
    /// Raised when the app is about to be suspended.
    /// </summary>
    public event Action Suspending;

    /// <summary>
    /// Raised when the app is resumed after being suspended.
    /// </summary>
    public event Action Resuming;

    /// <summary>
    /// Event raised when game resources are not available.
    /// </summary>
    public event Action<bool> ResourcesAvailabilityChanged;
}
