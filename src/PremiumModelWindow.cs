/*
 * Offers a locked picture through two paths: buying a subscription or watching a rewarded video.
 * Init loads the preview texture and listens for subscription changes. When a subscription becomes
 * active, the window closes. WatchVideo either shows an ad that is ready at once or starts
 * WaitReward. WaitReward polls for up to a set number of seconds while Update animates a fill
 * image back and forth. OnWatch unlocks and loads the model's level when the video finishes, and
 * OnDestroy releases the texture and the event handler.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class PremiumModelWindow : MonoBehaviour
{
    [SerializeField]
    private RawImage preview;

    [SerializeField]
    private Button watchVideoButton;

    [SerializeField]
    private GameObject simple_state;

    [SerializeField]
    private GameObject wait_state;

    [SerializeField]
    private Image animationImage;

    private ModelUI model;

    private bool animating;

    private WorkData _workData;

    private string RewardedPlacement => "get_premium_model";

    private void OnShow()
    {
        EventManager.ScreenStatistics.SetActiveScreen(EventManager.ScreenStatistics.Screen.premium_picture);
    }

    public async void Init(WorkData workData, ModelUI model)
    {
        // Uses Unity's destroyed-object check, so a window closed before Init runs does nothing.
        if (!this)
        {
            return;
        }
        _workData = workData;
        Texture2D texture = await workData.LoadTextureAsync();
        // Checks again after the await, because the window may be destroyed while the texture is
        // loading.
        if (!this)
        {
            return;
        }
        _workData.ImageInfo.SetRawImageUV(preview);
        preview.texture = texture;
        this.model = model;
        SetAnimActive(active: false);
        MyIAPManager.OnSubscribeUpdated += PurchaserOnSubscribeUpdated;
        OnShow();
        GetComponent<WindowInfo>().OnOpenBack += OnShow;
    }

    public void GetPremium()
    {
        // Sets the placement before opening the offer, so that GetPremiumWindow's analytics report
        // where the purchase started.
        MyIAPManager.Placement = "library";
        WindowsManager.Instance.OpenPremiumWindow();
        // Clearing animating here makes a running WaitReward loop stop at its next one-second
        // check.
        SetAnimActive(active: false);
    }

    private void OnDestroy()
    {
        MyIAPManager.OnSubscribeUpdated -= PurchaserOnSubscribeUpdated;
        if (_workData != null)
        {
            _workData.UnloadTexture();
        }
    }

    private void PurchaserOnSubscribeUpdated(bool isSubscribe)
    {
        if (isSubscribe)
        {
            WindowsManager.Instance.Close(this);
        }
    }

    public void WatchVideo()
    {
        if (InternetConnection.IsAvailable)
        {
            if (Application.isMobilePlatform)
            {
                if (MainManager.Instance.AdsProvider.IsRewardedReady(RewardedPlacement))
                {
                    MainManager.Instance.AdsProvider.ShowRewardedVideo(RewardedPlacement, OnWatch);
                }
                else
                {
                    MainManager.Instance.AdsProvider.CacheRewarded();
                    // If no ad is ready, a fresh load is requested and the ad is polled for up to
                    // 7 seconds; off mobile the wait is 1 second.
                    WaitReward(7);
                }
            }
            else
            {
                WaitReward(1);
            }
        }
        else
        {
            PolyAlert.ShowAlert(LocalizeKeys.ads_video_not_loaded);
            SetAnimActive(active: false);
        }
    }

    private void SetAnimActive(bool active)
    {
        simple_state.SetActive(!active);
        wait_state.SetActive(active);
        // WaitReward and Update read this field; clearing it stops both the polling loop and the
        // fill animation.
        animating = active;
        watchVideoButton.interactable = !active;
    }

    private void OnWatch(bool done)
    {
        if (!this)
        {
            return;
        }
        if (done)
        {
            if (model != null)
            {
                model.OpenPremium();
                GameManager.RewardedGame = true;
                // Sets the rewarded flag before LoadLevel, so that the loaded level is marked as
                // reached through an ad.
                model.LoadLevel();
            }
        }
        else
        {
            DDebug.Log("closed video");
            SetAnimActive(active: false);
        }
    }

    private async void WaitReward(int time)
    {
        SetAnimActive(active: true);
        while (time > 0)
        {
            await Task.Delay(1000);
            if (!this)
            {
                break;
            }
            if (!animating)
            {
                break;
            }
            // Gives up when another window is above this one in WindowsManager's stack, compared
            // by indexInStack.
            if (WindowsManager.Instance.Windows.Peek().indexInStack != GetComponent<WindowInfo>().indexInStack)
            {
                break;
            }
            if (MainManager.Instance.AdsProvider.IsRewardedReady(RewardedPlacement))
            {
                // Setting time to 0 sends the code after the loop down the show-the-ad path
                // without waiting out the rest of the seconds.
                time = 0;
                break;
            }
            // Counted only once the second passed uninterrupted, so an early exit keeps time above 0.
            time--;
        }
        if (this)
        {
            // Reaching 0 means either the full wait ran out or an ad became ready. For example,
            // with WaitReward(7) and an ad ready after 3 seconds, the video is shown. If no ad is
            // ready after all 7 seconds, an alert is shown instead.
            if (time <= 0)
            {
                if (MainManager.Instance.AdsProvider.IsRewardedReady(RewardedPlacement))
                {
                    MainManager.Instance.AdsProvider.ShowRewardedVideo(RewardedPlacement, OnWatch);
                    return;
                }
                PolyAlert.ShowAlert(InternetConnection.IsAvailable ? LocalizeKeys.video_unavail : LocalizeKeys.ads_video_not_loaded);
                SetAnimActive(active: false);
            }
            else if (animating)
            {
                SetAnimActive(active: false);
            }
        }
    }

    private void Update()
    {
        if (!this || !animating)
        {
            return;
        }
        // The fill moves 3 units per second, so a full sweep takes about a third of a second. At
        // 60 fps the step is 0.05. From 0.98, adding the step would pass 1, so the step is cut to
        // 0.02, the fill ends exactly at 1, and the origin flips so the next frames empty it.
        float step = Time.deltaTime * 3f;
        float fillAmount = animationImage.fillAmount;
        if (animationImage.fillOrigin == 0)
        {
            if (fillAmount + step > 1f)
            {
                animationImage.fillOrigin = 1;
                step = 1f - fillAmount;
            }
            animationImage.fillAmount = fillAmount + step;
        }
        else
        {
            if (fillAmount - step < 0f)
            {
                animationImage.fillOrigin = 0;
                step = fillAmount;
            }
            animationImage.fillAmount = fillAmount - step;
        }
    }
}
