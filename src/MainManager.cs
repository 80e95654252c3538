/*
 * Boots the app from its first scene: Awake sets up the persistent singleton, the config, the
 * status bar and the frame rate. The async Start then runs purchases, windows, paths, app data,
 * saved works, data and localization in order. After that it wires up ads and loads the menu scene
 * behind a splash. Start ends by either showing a premium offer or letting the tutorial begin, and
 * only then sets m_IsInited, which OnOpenWithUrl waits for. While the app runs, focus changes save
 * play time and refresh images after long absences, and Update adds frame time to a play-time
 * counter.
 */
using UnityEngine;
using System;
using System.Threading.Tasks;
using EZ;
using EZ.Internal;
using EasyMobile;

public class MainManager : MonoBehaviour
{
    [SerializeField] private WindowsManager windowsManager;
    public static MainManager Instance { get; private set; }

    public SavedWorksList SavedWorksList { get; private set; }
    /// <summary>
    /// Time focus was last lost; it starts at construction time, so the first focus regain is
    /// measured from startup.
    /// </summary>
    private DateTime m_hidetime = DateTime.Now;
    public Font StandartFont;
    [SerializeField] private AdsProvider m_module;
    [SerializeField] private GameObject m_splash;
    [SerializeField] private GameConfig m_gameConfig;
    [SerializeField] private SceneTools m_sceneTools;

    public AdsProvider AdsProvider
    {
        get { return m_module; }
    }

    private bool m_IsInited;
    /// <summary>
    /// Play time in seconds: loaded from AppData in Awake, increased every frame and written back
    /// only when focus is lost.
    /// </summary>
    private float m_secondsInGame;
    public event Action<bool> ChangeAplicationPauseState;

    private void Awake()
    {
        StatusBarWrapper.BarStyle(StatusBarWrapper.Style.Light);
        if (m_gameConfig.IsLogInFile)
        {
            ExceptionHandler.Instance.Initialize();
        }

        GL.Clear(false, true, Color.white);
        // Set in Awake, so the singleton exists before Start begins its awaited initialization.
        Instance = this;
        DontDestroyOnLoad(gameObject);
        m_secondsInGame = AppData.SecondsInGame;
        m_gameConfig.Init();
        m_sceneTools.Init();
        CalroRexLocalization.WeAreInKorea();
        Application.targetFrameRate = 60;
    }

    private static void Log(object message)
    {
        DDebug.Log(message);
    }


    private async void Start()
    {
        await Awaiters.NextFrame;
        ScreenTools.Init();
        await SceneTools.WhiteHide();
        Log("MyIAPManager.Initialize");
        MyIAPManager.Initialize();
        windowsManager.Init();
        AppPathsConfig.Init();
        AppData.Init();
        SavedWorksList = new SavedWorksList();
        // Each step is awaited, so the next starts only after it finishes; CheckAccesses runs only
        // after DataManager has initialized.
        await SavedWorksList.Init();
        Log("DataManager init");
        await DataManager.Instance.Init();

        await SavedWorksList.CheckAccesses();
        
        LocalizationManager.Instance.Init();
        Log("LocalizationManager init");
        // Polls until the localization manager reports Initialized.
        await new WaitUntil(() => LocalizationManager.Instance.Initialized);
        #region GL

        try
        {
            LocalNotificationWrapper.Instance.Init();
        }
        catch (Exception e)
        {
            DDebug.LogError(e);
        }


        // With ads disabled, in the editor, or on a platform other than iOS or Android, a mock
        // provider is attached. The chosen component goes on m_module's GameObject and is handed
        // to it before InitModule. Failures are logged and startup goes on.
        try
        {
            IAdsProvider module;
            if (GameConfig.Instance.AdsEnable)
            {
                if (Application.isEditor)
                {
                    module = m_module.gameObject.AddComponent<MockAdsProvider>();
                }
                else if (DeviceTools.IsIos)
                {
                    module = m_module.gameObject.AddComponent<IosAdsProvider>();
                }
                else if (DeviceTools.IsAndroid)
                {
                    module = m_module.gameObject.AddComponent<AndroidAdsProvider>();
                }
                else
                {
                    module = m_module.gameObject.AddComponent<MockAdsProvider>();
                }
            }
            else module = m_module.gameObject.AddComponent<MockAdsProvider>();
            m_module.SetInstantiate(module);
            m_module.InitModule();
            m_module.RewardedShown += _ =>
            {
                WindowsManager.Instance.SetActiveRewardBg(true);
            };
            m_module.RewardedClose += async () =>
            {
                if (DeviceTools.IsAndroid)
                {
                    // On Android the reward background stays up an extra 1.5 seconds after the
                    // rewarded ad closes.
                    await Awaiters.Seconds(1.5f);
                }
                WindowsManager.Instance.SetActiveRewardBg(false);
            };
            MyIAPManager.OnSubscribeUpdated += OnSubscribeUpdated;
        }
        catch (Exception e)
        {
            DDebug.LogError(e);
        }

        #endregion

        AsyncOperation asyncOperation = SceneTools.LoadSceneNativeAsync(BuildScene.Menu);
        // Scene activation is held back until the splash is marked DontDestroyOnLoad. Otherwise
        // the splash would be unloaded along with the current scene when the menu activates.
        asyncOperation.allowSceneActivation = false;
        await Awaiters.EndOfFrame;
        DontDestroyOnLoad(m_splash);

        asyncOperation.allowSceneActivation = true;
        Log("Load next scene");
        await asyncOperation;
        Log("Next scene loaded!");
        await Awaiters.Seconds(1f);
        Log("Wait little time for preload");
        await SceneTools.WhiteShow();
        await Awaiters.EndOfFrame;
        // The splash is removed only after WhiteShow has finished, once the menu scene is active.
        Destroy(m_splash);
        bool allowOfferAtStart = false;
        // The premium offer appears only on iOS, in the first session, for users without a
        // subscription, and when WeAreInKorea returns false. When it appears, cross-promotion is
        // shown after startup ends.
        if (DeviceTools.IsIos && !CalroRexLocalization.WeAreInKorea() && AppData.SessionId == 1 && !MyIAPManager.Subscibed)
        {
            WindowsManager.Instance.OpenPremiumWindow().OnExit += ExitPremiumTutorial;
            EventManager.SendEvent(EventToken.sub_launch_3option_displayed);
            await new WaitForSeconds(.3f);
            await SceneTools.WhiteHide();
            allowOfferAtStart = true;
        }
        else
        {
            // In the tutorial scene, input is disabled before the white overlay hides. ReadyStart
            // then lets the tutorial begin.
            if (SceneTools.ActiveScene == BuildScene.Tutorial) SceneTools.DisableEventSystem();
            await SceneTools.WhiteHide();
            TutorialManager.ReadyStart = true;
            if (SceneTools.BannerInScene) m_module.ShowBanner();
        }
        Log("End Main manager starting");
        if (allowOfferAtStart)
        {
            CalroRexUtils.ShowCrossPromotion();
            Log("show cross promo after main manager");
        }
        m_IsInited = true;
    }

    /// <summary>
    /// Outside the tutorial, this asks for notification permission. Inside it, the event system is
    /// kept disabled while a PolyAlert shows, checked every second. After one more second it
    /// disables input again and waits out any new alert before setting ReadyStart.
    /// </summary>
    private async void ExitPremiumTutorial()
    {
        if (SceneTools.ActiveScene is not BuildScene.Tutorial) LocalNotificationWrapper.Instance.CallPermission();
        else
        {
            await Task.Delay(1);
            while (PolyAlert.Showing)
            {
                SceneTools.DisableEventSystem();
                await Task.Delay(1000);
            }
            await Task.Delay(1000);
            SceneTools.DisableEventSystem();
            while (PolyAlert.Showing)
            {
                await Task.Delay(1000);
            }
            TutorialManager.ReadyStart = true;
        }
    }
    /// <summary>
    /// Frees unused assets first, then forces a garbage collection.
    /// </summary>
    public void OnLowMemoryMessage(string message)
    {
        Debug.LogWarning("OnLowMemoryMessageReceived: " + message);
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }


    private void OnApplicationFocus(bool isPause)
    {
        // After this inversion, true means focus was lost. Example: regaining focus after 15
        // seconds away gives 15 > 10, so images reload; after 5 seconds away nothing reloads.
        isPause = !isPause;
        DeviceTools.AppInBackground = isPause;
        if (!isPause)
        {
            if ((DateTime.Now - m_hidetime).TotalSeconds > 10)
            {
                DataManager.Instance.GetImages(true, true);
            }
        }
        else
        {
            m_hidetime = DateTime.Now;
            AppData.SecondsInGame = m_secondsInGame;
        }
        OnChangePopupState(isPause);
    }

    private void Update()
    {
        m_secondsInGame += Time.deltaTime;
        // Sets WeekSecondsTracked once, when accumulated play time reaches 9768 seconds within 7
        // days of FirstLaunch. The flag check keeps it from being set again.
        if (m_secondsInGame >= 9768
            && (DateTime.UtcNow - AppData.FirstLaunch).TotalDays <= 7 &&
            !AppData.WeekSecondsTracked)
        {
            AppData.WeekSecondsTracked = true;
        }
    }

    private async void OnOpenWithUrl(string param)
    {
        // Waits until Start has fully finished, then one more frame. An empty param sends the
        // push-opened event, "byLocal" marks a local-notification launch, "byIcon" just starts the
        // app, and any other value does nothing.
        await Awaiters.Until(() => m_IsInited);
        await Awaiters.NextFrame;
        DDebug.Log("OnOpenWithUrl = " + param);
        if (param == string.Empty)
        {
            EventManager.SendEvent(EventToken.push_opened);
            EventManager.OpenFromPushNotification = true;
            EventManager.StartAplication();
        }
        if (param == "byLocal")
        {
            EventManager.OpenFromLocalNotification = true;
            EventManager.StartAplication();
        }
        if (param == "byIcon")
        {
            EventManager.StartAplication();
        }
    }

    private void OnChangePopupState(bool state)
    {
        ChangeAplicationPauseState?.Invoke(state);
    }

    private void OnSubscribeUpdated(bool subscribed)
    {
        // The banner is hidden only when a subscription becomes active; losing one leaves the
        // banner as it is.
        if (!subscribed) return;
        m_module.HideBanner();
    }
}
