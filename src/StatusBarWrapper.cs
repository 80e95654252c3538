public static class StatusBarWrapper
{
    public enum Style
    {
        None,
        Light,
        Dark
    }

    public static Style CurrentStyle { get; private set; }

    /// <summary>
    /// None leaves the bar as it is.
    /// </summary>
    public static void BarStyle(Style style)
    {
        if (style == Style.None || style == CurrentStyle)
        {
            return;
        }

        CurrentStyle = style;
        StandIn.Device.Show("status bar", style.ToString());
    }
}
