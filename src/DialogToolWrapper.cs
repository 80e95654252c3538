/*
 * Shows a dialog by passing the text with the button in brackets, e.g. "Saved [OK]".
 */
using StandIn;

public static class DialogToolWrapper
{
    public static void ShowCustomDialog(string text, string button)
    {
        Device.Show("dialog", text + " [" + button + "]");
    }
}
