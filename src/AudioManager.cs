/// <summary>
/// Sound and music switches, saved; sounds play only while sound is on.
/// </summary>
public static class AudioManager
{
    /// <summary>
    /// Re-read from the saved value on every access, and true until SetSoundEnabled stores
    /// otherwise; Play checks it before each sound.
    /// </summary>
    public static bool SoundEnabled => PlayerPrefsWrapper.GetBool("SoundEnabled", true);

    public static bool MusicEnabled => PlayerPrefsWrapper.GetBool("MusicEnabled", true);

    public static void SetSoundEnabled(bool value)
    {
        PlayerPrefsWrapper.SetBool("SoundEnabled", value);
    }

    public static void SetMusicEnabled(bool value)
    {
        PlayerPrefsWrapper.SetBool("MusicEnabled", value);
    }

    public static void PlayClick() { Play("click"); }
    public static void PlayPopup() { Play("popup"); }
    public static void PlayStep() { Play("step"); }
    public static void PlayNewPuzzles() { Play("new puzzles"); }
    public static void PlaySet() { Play("set"); }
    public static void PlayReturn() { Play("return"); }

    /// <summary>
    /// Each Play method passes a fixed sound name here; when sound is off, nothing reaches
    /// StandIn.Device.Show.
    /// </summary>
    private static void Play(string sound)
    {
        if (SoundEnabled)
        {
            StandIn.Device.Show("sound", sound);
        }
    }
}
