/*
 * Drives a settings screen. Its sound, music and hide-completed toggles are bound to AudioManager
 * and AppData, and it exposes help, support, share, restore and legal-link actions that each log
 * an analytics event through EventManager. When GameConfig's ClearCashInMore is set, how-to-play
 * and ClearCash instead clear PairManager._works and run ShowClearCash, which reloads all data and
 * refreshes every ModelsScroll while input is blocked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;

public class MoreSettingsManager : MonoBehaviour {

    [SerializeField] Toggle showCompletedToggle;
    [SerializeField] Toggle soundToggle;
    [SerializeField] Toggle musicToggle;

    [SerializeField] SwitchToggle switchToggle;

    void Awake()
    {
        // Each toggle's isOn is set before its listener is added, so restoring saved state sends
        // no events, plays no click and writes nothing back.
        soundToggle.isOn = AudioManager.SoundEnabled;
        soundToggle.onValueChanged.AddListener(OnSound);

        musicToggle.isOn = AudioManager.MusicEnabled;
        musicToggle.onValueChanged.AddListener(OnMusic);

        showCompletedToggle.isOn = AppData.HideCompleted;

        // Brings the custom switch visual in line with the saved hide-completed value.
        switchToggle.OnToggle(showCompletedToggle.isOn);

        showCompletedToggle.onValueChanged.AddListener(OnShowCompleted);
    }

    void OnShowCompleted(bool value)
    {
		AppData.HideCompleted = showCompletedToggle.isOn;
        AudioManager.PlayClick();        
        
        EventManager.SendEvent(value ? EventToken.moreTab_completedPics_on : EventToken.moreTab_completedPics_off);
    }

    void OnSound(bool value)
    {
        EventManager.SendEvent(value ? EventToken.moreTab_sounds_on : EventToken.moreTab_sounds_off);
        AudioManager.SetSoundEnabled(value);
        AudioManager.PlayClick();        
    }

    void OnMusic(bool value)
    {
        EventManager.SendEvent(value ? EventToken.moreTab_music_on : EventToken.moreTab_music_off);
        AudioManager.SetMusicEnabled(value);
        AudioManager.PlayClick();
    }

    public void Help_HowToPlay()
    {
        // With ClearCashInMore set, this button performs the data reset instead of opening the
        // tutorial, and no tutorial event is sent.
        if (GameConfig.Instance.ClearCashInMore)
        {
            PairManager._works.Clear();
            ShowClearCash();
        }
        else
        {
            EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "tutorial" } });
            SceneTools.LoadScene(BuildScene.Tutorial,
                                 animating : true,
                                 time      : 0f);
        }
    }

    public void Help_Support()
    {
        EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "support" } });

        EZ.CalroRexZendesk.ShowConversation(EZ.CalroRexZendesk.CalroRexZendeskTheme.teal);
    }

    public void Help_ShareApp()
    {
        EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "shareApp" } });
        ShareWrapper.ShareApp("Share", "Jigsaw puzzles are stunning with Poly Art! https://studio.example/app");
    }

    public void Help_RestorePurchases()
    {
        // Restore runs only when online; otherwise a localized alert is shown and no event is
        // logged.
        if (InternetConnection.IsAvailable)
        {            
            EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "restore" } });
            MyIAPManager.RestoreTransactions(log: true);
        }
        else PolyAlert.ShowAlert(LocalizeKeys.no_internet);
    }

    public void Help_EULA()
    {
        EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "terms" } });
        Application.OpenURL(AppPathsConfig.TermsUrl);
    }

    public void ClearCash()
    {
        if (GameConfig.Instance.ClearCashInMore)
        {
            PairManager._works.Clear();
            ShowClearCash();
        }
    }

    public void Help_PrivacyPolicy()
    {
        EventManager.SendEvent(EventToken.moreTab_action, new Dictionary<string, string> { { "action", "privacy" } });
        Application.OpenURL(AppPathsConfig.PrivacyUrl);
    }

    /// <summary>
    /// Flipping each toggle fires its listener, so settings, events and clicks pass through the
    /// inverted value; the finally block flips them back, firing the listeners again.
    /// </summary>
    async void ShowClearCash()
    {
        soundToggle.isOn = !soundToggle.isOn;        
        musicToggle.isOn = !musicToggle.isOn;        
        showCompletedToggle.isOn = !showCompletedToggle.isOn;

        // Input stays off until the reload, list refreshes and delay finish; the finally block
        // re-enables it even if the reload throws.
        SceneTools.DisableEventSystem();
        try
        {
            await DataManager.Instance.ClearAllAndLoadNew();                
            // FindObjectsOfTypeAll also returns inactive instances, and each scroll is refreshed
            // one after another rather than in parallel.
            var items = Resources.FindObjectsOfTypeAll(typeof(ModelsScroll)) as ModelsScroll[];

            if (items != null)
            {
                foreach (ModelsScroll item in items)
                {
                    await item.UpdateList();
                }
            }

            await Task.Delay(1000);        
        }
        finally
        {
            SceneTools.EnableEventSystem();

            soundToggle.isOn = !soundToggle.isOn;        
            musicToggle.isOn = !musicToggle.isOn;        
            showCompletedToggle.isOn = !showCompletedToggle.isOn;
        }
    }

}
