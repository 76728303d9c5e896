/// <summary>
///  Central logging entry points. Every method does nothing in this build.
/// </summary>
public static class Logger {
    /// <summary>
    /// Logging hook for the Xbox One console. Does nothing in this build.
    /// </summary>
    /// <param name="message">The message to send</param>
    public static void LogXbox(string message)
    {
    }

    /// <summary>
    /// Logging hook for a message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    public static void Log(string message)
    {
    }

    /// <summary>
    /// Logging hook for a message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    public static void MyLog(string message)
    {
    }

    /// <summary>
    /// Logging hook for a formatted message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    /// <param name="args">Array of string arguments to output</param>
    public static void LogFormat(string message, params object[] args)
    {
    }

    /// <summary>
    /// Logging hook for an error message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    public static void LogError(string message)
    {
    }

    /// <summary>
    /// Logging hook for a formatted error message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    /// <param name="args">Array of string arguments to output</param>
    public static void LogErrorFormat(string message, params object[] args)
    {
    }

    /// <summary>
    /// Logging hook for a warning message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    public static void LogWarning(string message)
    {
    }

    /// <summary>
    /// Logging hook for a formatted warning message. Does nothing in this build.
    /// </summary>
    /// <param name="message">The string to log</param>
    /// <param name="args">Array of string arguments to output</param>
    public static void LogWarningFormat(string message, params object[] args)
    {
    }
}
