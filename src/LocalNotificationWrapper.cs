/*
 * Shared singleton that shows notification registration and the permission prompt through
 * Device.Show, and sends one event before the prompt and one after it, the second always with
 * action allow.
 */
using System.Collections.Generic;

public class LocalNotificationWrapper
{
    public static LocalNotificationWrapper Instance { get; } = new LocalNotificationWrapper();

    public void Init()
    {
        StandIn.Device.Show("notifications", "registered");
    }

    public void CallPermission()
    {
        EventManager.SendEvent(EventToken.push_permission_displayed);
        StandIn.Device.Show("permission", "notifications");
        EventManager.SendEvent(EventToken.push_permission_action, new Dictionary<string, string> { { "action", "allow" } });
    }
}
