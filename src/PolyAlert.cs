/// <summary>
/// A localized native alert; it shows until hidden.
/// </summary>
public static class PolyAlert
{
    public static bool Showing { get; private set; }

    public static void ShowAlert(LocalizeKeys key, bool isError = true)
    {
        Showing = true;
        StandIn.Device.Show(isError ? "error alert" : "alert", LocalizationManager.Instance.GetString(key));
    }

    public static void HideAlert()
    {
        Showing = false;
    }
}
