/*
 * Thin pass-through to Unity's Debug.Log and Debug.LogError, with the message unchanged.
 */
using UnityEngine;

public static class DDebug
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
