/*
 * Reports whether the device currently has any kind of network reachability.
 */
using UnityEngine;

public static class InternetConnection
{
    public static bool IsAvailable => Application.internetReachability != NetworkReachability.NotReachable;
}
