/*
 * Tags each message with an OSXDEBUG prefix and passes it to Rewired.Logger at log, warning or
 * error level. The Conditional attribute removes every call site, argument evaluation included,
 * unless OSXDEBUG is defined where the caller compiles.
 */
using System.Diagnostics;


internal static class DebugLog {

    [Conditional("OSXDEBUG")]
    public static void LogDebug(object message) {
        if (message == null) {
            message = string.Empty;
        }
        Rewired.Logger.Log("[OSXDEBUG] " + message, true);
    }

    [Conditional("OSXDEBUG")]
    public static void LogDebugWarning(object message) {
        if (message == null) {
            message = string.Empty;
        }
        Rewired.Logger.LogWarning("[OSXDEBUG] " + message, true);
    }

    [Conditional("OSXDEBUG")]
    public static void LogDebugError(object message) {
        if (message == null) {
            message = string.Empty;
        }
        Rewired.Logger.LogError("[OSXDEBUG] " + message, true);
    }
}
