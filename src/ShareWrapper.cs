/*
 * Shares the app by showing its title and text, joined by a colon, through Device.Show.
 */
using StandIn;

public static class ShareWrapper
{
    public static void ShareApp(string title, string text)
    {
        Device.Show("share", title + ": " + text);
    }
}
