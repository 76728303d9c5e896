/// <summary>
/// A list of extentions for the delegate class that will allow common operations as per the below methods.
/// </summary>
public static class DelegatesExtension
{
    /// <summary>
    /// Safely invokes the delegate matching the one specified.
    /// </summary>
    public static void SafeInvoke(this System.Action caller)
    {
        // An extension method can be called on a null delegate, and a delegate with no subscribers
        // is null. The check turns that case into a no-op instead of a NullReferenceException.
        if (caller != null)
        {
            caller();
        }
    }

    /// <summary>
    /// Safely invokes the delegate matching the one specified.
    /// <param name="arg">The arg to pass into the delegate.</param>
    /// </summary>
    public static void SafeInvoke<T>(this System.Action<T> caller, T arg)
    {
        if (caller != null)
        {
            caller(arg);
        }
    }

    /// <summary>
    /// Safely invokes the delegate matching the one specified.
    /// <param name="arg1">The first argument to pass into the delegate.</param>
    /// <param name="arg2">The second argument to pass into the delegate.</param>
    /// </summary>
    public static void SafeInvoke<T1, T2>(this System.Action<T1, T2> caller, T1 arg1, T2 arg2)
    {
        if (caller != null)
        {
            caller(arg1, arg2);
        }
    }
}
