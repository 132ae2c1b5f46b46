/*
 * Thin wrappers over Unity's Debug log that prefix each message with its tag and a colon, as "tag:
 * msg".
 */
using UnityEngine;

namespace Com.Calvalin.Unity.Plugin
{
    public static class XLog
    {
        public static void Log(string tag, string msg)
        {
            Debug.Log(tag + ": " + msg);
        }

        public static void LogError(string tag, string msg)
        {
            Debug.LogError(tag + ": " + msg);
        }
    }
}
