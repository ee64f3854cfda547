// Stands in for Delogger (Demigiant): sender-tagged logs to the console, silent when Unity logging is off.
using UnityEngine;

namespace DG.Debugging
{
    public static class Delogger
    {
        public static void Log(object sender, object message, Object context = null, string hexColor = null)
        {
            if (Debug.unityLogger.logEnabled)
                Debug.Log(Format(sender, message));
        }

        public static void LogError(object sender, object message, Object context = null)
        {
            if (Debug.unityLogger.logEnabled)
                Debug.LogError(Format(sender, message));
        }

        static string Format(object sender, object message)
        {
            return sender + " > " + message;
        }
    }
}
