/*
 * A library tile that shows one work's preview texture, its completion badge and its premium lock,
 * and on tap either opens a premium or game-over window or loads the work and switches to the game
 * scene. SetWork records the requested work, shows the waiter, loads the texture (retrying each
 * second while it comes back null) and then calls Init to set the button and badges. After every
 * await, m_requestedWork is compared with the work that call started with, so a tile reassigned
 * mid-load drops the stale result and unloads its texture. While m_wait is true, LoadLevel ignores
 * taps, and subscription updates toggle the premium lock.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ModelUI : MonoBehaviour {

	[Header("Main links")]
	[SerializeField] AudioButton _button;
	[SerializeField] RawImage rawImage;
	[SerializeField] GameObject _waiter;
	[SerializeField] GameObject _premium;
    [SerializeField] GameObject _completed;

	/// <summary>
	/// True while the tile is loading or waiting; LoadLevel does nothing then.
	/// </summary>
	bool m_wait;
    /// <summary>
    /// The latest work passed to SetWork; earlier SetWork calls still awaiting compare against it
    /// and stop when it has changed.
    /// </summary>
    WorkData m_requestedWork;
    /// <summary>
    /// Only the New scroll type sends the first-click analytics event in LoadLevel.
    /// </summary>
    ModelsScroll.Types m_modelsScrollType;

    /// <summary>
    /// Stored per image id in AppData; the setter writes only while no impression event has been
    /// sent for that image, so the count stops changing once picture_first_click has gone out.
    /// </summary>
    public int ImpressionsCount {
		get {
            return AppData.ImpressionCount(Work.ImageID);
        }
		set {
            if (Work != null && !AppData.ImpressionSend(Work.ImageID))
                AppData.SetImpressionCount(Work.ImageID, value);
        }
    }

	private WorkData Work { get; set; }

    private void Start() {
        MyIAPManager.OnSubscribeUpdated += OnSubscribeUpdated;
    }
    private void OnDestroy() {
        MyIAPManager.OnSubscribeUpdated -= OnSubscribeUpdated;
        Work?.UnloadTexture();
    }
    /// <summary>
    /// The `if (this)` test uses Unity's destroyed-object check, so a destroyed tile ignores the
    /// event; only premium works change their lock, which shows unless subscribed.
    /// </summary>
    private void OnSubscribeUpdated(bool subscribed) {
        if( this ) {
            if( Work != null ) {
                if( Work.ImageInfo.AccessStatus == AccessStatus.Premium ) {
                    _premium.SetActive( !MyIAPManager.Subscibed );
                }
            }
        }
    }

    public void SetModelsScroll(ModelsScroll.Types scrollType) {
        m_modelsScrollType = scrollType;
    }

	public void StartWait() {
        if( !this )
            return;
        m_wait = true;
        _button.interactable = false;
		_waiter.SetActive( true );
		rawImage.texture = null;
    }

    /// <summary>
    /// Clears m_wait and the image but keeps the waiter shown, waits 2 s, then polls each second
    /// until internet is available or the tile holds another work; if the same work is still shown,
    /// m_wait is set back to true, so taps are accepted only in that window.
    /// </summary>
    public async void JustStopWait() {
        if( this )
            if( m_wait ) {
                m_wait = false;
                rawImage.texture = null;
                _waiter.SetActive( true );
                var lastId = Work.ImageID;
                await Task.Delay( 2000 );
                while( !InternetConnection.IsAvailable && lastId == Work.ImageID ) {
                    await Task.Delay( 1000 );
                }
                if( lastId == Work.ImageID )
                    m_wait = true;
            }
    }

    /// <summary>
    /// AnimatedAlready is set before animating, so a later Init for the same completed work shows
    /// the badge statically instead of replaying the animation.
    /// </summary>
    public void Init() {
        m_wait = false;

        _button.interactable = true;
		_waiter.SetActive(false);
        if( (GameManager.CurrentWorkData != null) && (Work.ImageID == GameManager.CurrentWorkData.ImageID) && Work.Completed && !Work.AnimatedAlready ) {
            Work.AnimatedAlready = true;
            AnimationActivationCompleted();
        } else {
            _completed.SetActive(Work.Completed);
        }

        // For example, a premium work with one history entry shows no lock even for an
        // unsubscribed user.
        var active = ( (Work.ImageInfo.AccessStatus == AccessStatus.Premium) && !MyIAPManager.Subscibed ) && (Work.History.Count == 0);
		_premium.SetActive( active);
    }
    /// <summary>
    /// The badge starts transparent; after 700 ms, and only if the tile still exists and still
    /// shows the current game work, it fades in while its scale goes 1.0, 1.5, 1.0 for delta 0,
    /// 0.5, 1.
    /// </summary>
    async void AnimationActivationCompleted() {
        _completed.SetActive( true );

        var graphic = _completed.GetComponent<Graphic>();
        var nowColor = graphic.color;
        nowColor.a = 0;
        graphic.color = nowColor;

        await Task.Delay( 700 );
        if( !this || (Work.ImageID != GameManager.CurrentWorkData.ImageID) )
            return;

        await GameObjectTools.CycleAsync(0.6f, (delta) => {
            if ( this && graphic ) {
                nowColor.a = delta;
                graphic.color = nowColor;
                _completed.transform.localScale = Vector3.one * (1.5f - Mathf.Abs(delta - 0.5f) * 1f);
            }
        } );
    }

    public void OpenPremium() {
        // Access is persisted through DataManager and also changed on the in-memory info, so the
        // lock stays off without reloading.
        DataManager.Instance.SetAccessFree( Work.ImageID );
        Work.ImageInfo.AccessStatus = AccessStatus.Free;
        _premium.SetActive( false );
    }

    public async void LoadLevel() {
        if( m_wait == false ) {
            // With ads disabled, a locked work is unlocked at once, so the check below then falls
            // through to loading.
            if( _premium.activeSelf && !GameConfig.Instance.AdsEnable ) {
                OpenPremium();
            }
            if( _premium.activeSelf ) {
                WindowsManager.Instance.OpenWindow( "Premium Model" ).GetComponent<PremiumModelWindow>().Init( Work, this );
            } else {
                if (Work.Completed)
                {
                    LocalizationManager.Instance.GetCongratzString(true);
                    WindowsManager.Instance.OpenWindow( "Game Over" ).GetComponent<GameOverWindow>().Init( Work );
                }
                else
                {
                    // The event system stays disabled during the load so no other input is
                    // handled; both outcomes below deal with it, by loading the scene or by
                    // re-enabling it.
                    SceneTools.DisableEventSystem();
                    StartWait();
                    await Work.TryLoad();
                    if( this && (Work.AssetImagePrefab != null) ) {
                        if( SceneTools.ActiveScene != BuildScene.Game ) {
                            GameManager.OpenedFrom = "library";
                        }
                        // Set before the scene loads so the game scene and Init can identify the
                        // opened work.
                        GameManager.CurrentWorkData = Work;

                        if( !AppData.ImpressionSend( Work.ImageID ) && (m_modelsScrollType == ModelsScroll.Types.New) ) {
                            var impressions = AppData.ImpressionCount( Work.ImageID );
                            var d = new Dictionary<string, string>();
                            d["picture_id"] = Work.ImageID;
                            d["impressions"] = impressions.ToString();
                            d["type"] = (Work.ImageInfo.OriginAccessStatus == AccessStatus.Free) ? "free" : "premium";
                            // Marked as sent before the event goes out, so the event fires once
                            // per image.
                            AppData.ImpressionSendSet( Work.ImageID );
                            EventManager.SendEvent( EventToken.picture_first_click, d );
                        }
                        SceneTools.LoadScene( BuildScene.Game, true );
                    } else {
                        SceneTools.EnableEventSystem();
                        DDebug.LogError( "Fail to load" );
                        // The tile is given back, so a tap tries again.
                        Init();
                    }
                }
            }
		}
	}

	public async void SetWork( WorkData workData ) {
        if(workData == null) {
            return;
        }
        m_requestedWork = workData;
        // The waiter is shown and the badges are hidden until Init sets them for the new work.
        StartWait();
        _completed.SetActive(false);
        _premium.SetActive(false);
        // If another SetWork call arrived during this frame, this one stops here and leaves Work
        // untouched.
        await Awaiters.NextFrame;
        if( !this || (m_requestedWork != workData) ) {
            return;
        }
        // The previous work's texture is released before Work is replaced.
        Work?.UnloadTexture();
        Work = workData;
        var tex = await workData.LoadTextureAsync();
        if( !this || (m_requestedWork != workData) ) {
            workData.UnloadTexture();
            return;
        }
        // A null texture is retried once a second, unloading first, until one loads or the tile is
        // reassigned.
        while( tex == null ) {
            await Task.Delay( 1000 );
            workData.UnloadTexture();
            if( !this || (m_requestedWork != workData) ) {
                return;
            }
            tex = await workData.LoadTextureAsync();
            if( !this || (m_requestedWork != workData) ) {
                workData.UnloadTexture();
                return;
            }
        }
        if( rawImage.texture != null) {
            Destroy(rawImage.texture);
        }
        // UVs are set from the image info before the texture is assigned.
        Work.ImageInfo.SetRawImageUV(rawImage);
        rawImage.texture = tex;
		Init();
        await Awaiters.NextFrame;
        if( !this || (m_requestedWork != workData) ) {
            return;
        }

		// Incremented a frame after Init, and only if the tile still shows this work.
		ImpressionsCount++;
    }

}
