/*
 * Survives scene loads and relays messages to DDebug, prefixed with "Android: ".
 */
using UnityEngine;

public class AndroidLogger : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Log(string message)
    {
        DDebug.Log("Android: " + message);
    }
}
