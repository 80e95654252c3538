/*
 * Shows a vibration marked wrong through Device.Show.
 */
using StandIn;

public static class WrapperPlugins
{
    public static void PlayVibroWrong()
    {
        Device.Show("vibro", "wrong");
    }
}
