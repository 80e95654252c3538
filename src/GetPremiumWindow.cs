/*
 * Shows the subscription offer screen with three plans chosen by tab, and turns the chosen tab
 * into a purchase request. Start wires everything up: the pause callback, the store's free-state
 * and subscription events, analytics, and a platform-specific layout (Android shows a details
 * button, other platforms set up legal text and scroll-driven gradients). The window closes itself
 * when a subscription becomes active. It also closes after a purchase result or on resume from
 * pause while this is still the first-launch showing. OnDestroy clears that first-launch flag and
 * undoes the subscriptions Start made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetPremiumWindow : MonoBehaviour
{
	[SerializeField]
	private TabToggles _tabToggles;

	[SerializeField]
	private RectTransform restore;

	[SerializeField]
	private RectTransform eula;

	[SerializeField]
	private RectTransform privacy;

	[SerializeField]
	private RectTransform m_detailsButton;

	[Header("iOS Only")]
	[SerializeField]
	private Text m_legalText;

	[SerializeField]
	private Graphic topGrad;

	[SerializeField]
	private Graphic botGrad;

	[SerializeField]
	private ScrollRect scroll;

	[SerializeField]
	private GameObject animatB;

	[Header("Animation loading")]
	[SerializeField]
	private List<Button> m_bottomButtons = new List<Button>();

	[SerializeField]
	private List<GameObject> m_interactableGos = new List<GameObject>();

	private void Awake()
	{
		// Tab 1 is the middle option, which BuyTrial maps to the weekly plan, so the window opens
		// with that plan selected.
		_tabToggles.Awake_SetCurrent(1);
	}

	private void OnShow()
	{
		EventManager.ScreenStatistics.SetActiveScreen(EventManager.ScreenStatistics.Screen.premium_get);
	}

	private async void Start()
	{
		MainManager.Instance.ChangeAplicationPauseState += OnPauseStateChanged;
		// Applies the store's current state once, because OnFree is only subscribed later and
		// would otherwise miss a state that was already reached.
		OnFree(MyIAPManager.Free);
		PolyAlert.HideAlert();
		if (DeviceTools.IsAndroid)
		{
			restore.gameObject.SetActive(false);
			m_detailsButton.gameObject.SetActive(true);
			eula.anchoredPosition = new Vector2(-112f, eula.anchoredPosition.y);
			privacy.anchoredPosition = new Vector2(94f, eula.anchoredPosition.y);
		}
		else
		{
			scroll.onValueChanged.AddListener(OnValueChanged);
			m_legalText.text = LocalizationManager.Instance.GetString(LocalizeKeys.subscr_info_poly);
			// A normalized position of 1 is the top of the content, so the legal text starts
			// scrolled to its beginning.
			scroll.verticalNormalizedPosition = 1f;
		}
		SubscribeEvents();
		Dictionary<string, string> pars = new Dictionary<string, string>
		{
			{
				"placement",
				MyIAPManager.Placement
			}
		};
		EventManager.SendEvent(EventToken.sub_3option_displayed, pars);
		OnShow();
		// Re-reports the screen each time a window above this one closes and this one is shown
		// again.
		GetComponent<WindowInfo>().OnOpenBack += OnShow;
		await Awaiters.NextFrame;
	}

	private void OnDestroy()
	{
		// Later calls to SendActionEvent, BuyTrial and OnPauseStateChanged read this flag, so
		// after the first premium window is gone they no longer take the first-launch paths.
		AppData.IsFirstLaunchPremiumWindow = false;
		UnSubscribeEvents();
		if (MainManager.Instance != null)
			MainManager.Instance.ChangeAplicationPauseState -= OnPauseStateChanged;
	}

	private void OnValueChanged(Vector2 pos)
	{
		// The top gradient fades in over the first 10% of scrolling away from the top. For
		// example, y = 0.95 gives (1 - 0.95) / 0.1 = 0.5. The bottom gradient mirrors this near y
		// = 0; at y = 0.95 its value is 9.5, which is clamped to 1.
		float alpha = (1f - pos.y) / 0.1f;
		alpha = Mathf.Clamp(alpha, 0f, 1f);
		Color color = topGrad.color;
		color.a = alpha;
		topGrad.color = color;
		alpha = pos.y / 0.1f;
		alpha = Mathf.Clamp(alpha, 0f, 1f);
		color = botGrad.color;
		color.a = alpha;
		botGrad.color = color;
	}

	public void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public void RestoreButton()
	{
		if (InternetConnection.IsAvailable)
		{
			SendActionEvent("restore");
			MyIAPManager.RestoreTransactions();
		}
		else
		{
			PolyAlert.ShowAlert(LocalizeKeys.no_internet);
		}
	}

	public void BuyTrial()
	{
		if (InternetConnection.IsAvailable)
		{
			// Tab 1, or no tab component at all, leaves the weekly plan in place.
			MyIAPManager.BuyType type = MyIAPManager.BuyType.Week;
			if (_tabToggles)
			{
				if (_tabToggles.Current == 0)
				{
					type = MyIAPManager.BuyType.Year;
					SendActionEvent("year");
				}
				else if (_tabToggles.Current == 2)
				{
					type = MyIAPManager.BuyType.Month;
					SendActionEvent("month");
				}
				else
				{
					SendActionEvent("trial");
				}
			}
			if (Application.isMobilePlatform)
			{
				MyIAPManager.BuySubscription(type);
				// The handler removes itself in Purchaser_OnPurchase, so each tap listens for
				// exactly one purchase result.
				MyIAPManager.OnPurchase += Purchaser_OnPurchase;
			}
			else
			{
				MyIAPManager.OnPurchase += Purchaser_OnPurchase;
				// Off mobile, there is a one-in-three chance of a real purchase request; otherwise
				// the flow gets an immediate failure.
				if (UnityEngine.Random.Range(0, 3) == 0)
				{
					MyIAPManager.BuySubscription(type);
				}
				else
				{
					Purchaser_OnPurchase(success: false);
				}
			}
		}
		else
		{
			PolyAlert.ShowAlert(LocalizeKeys.no_internet);
			// When there is no connection on the first-launch showing, the window is dismissed
			// instead of being left open with the alert.
			if (AppData.IsFirstLaunchPremiumWindow)
			{
				WindowsManager.Instance.Close(this);
			}
		}
	}

	public void OpenDetailsWindow()
	{
		WindowsManager.Instance.OpenWindow("Details");
	}

	private void SubscribeEvents()
	{
		MyIAPManager.OnFree += OnFree;
		MyIAPManager.OnSubscribeUpdated += SubscribeUpdated;
	}

	private void SubscribeUpdated(bool subscribed)
	{
		if (subscribed)
		{
			WindowsManager.Instance.Close(this);
		}
	}

	private void UnSubscribeEvents()
	{
		MyIAPManager.OnFree -= OnFree;
		MyIAPManager.OnSubscribeUpdated -= SubscribeUpdated;
	}

	private void Purchaser_OnPurchase(bool success)
	{
		MyIAPManager.OnPurchase -= Purchaser_OnPurchase;
		// On the first-launch showing the window closes whatever the result; otherwise it closes
		// only once a subscription is active.
		if (AppData.IsFirstLaunchPremiumWindow || MyIAPManager.Subscibed)
		{
			WindowsManager.Instance.Close(this);
		}
		if (!success)
		{
			PolyAlert.ShowAlert(LocalizeKeys.purchase_unsuccessfull);
		}
	}

	private void OnFree(bool inited)
	{
		// A false value changes nothing, so controls keep their last state until the store reports
		// true.
		if (inited)
		{
			// Store readiness alone is not enough; without internet, the buttons are disabled and
			// animatB stays visible.
			inited &= InternetConnection.IsAvailable;
			m_bottomButtons.ForEach(delegate(Button btn)
			{
				btn.interactable = inited;
			});
			m_interactableGos.ForEach(delegate(GameObject go)
			{
				go.SetActive(inited);
			});
			animatB.SetActive(!inited);
		}
	}

	private void SendActionEvent(string action)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["action"] = action;
		// The first-launch event is sent before the placement key is added to the parameters; the
		// general event then gets both the action and the placement.
		if (AppData.IsFirstLaunchPremiumWindow)
		{
			EventManager.SendEvent(EventToken.sub_launch_3option_action, parameters);
		}
		parameters["placement"] = MyIAPManager.Placement;
		EventManager.SendEvent(EventToken.sub_3option_action, parameters);
	}

	public void Close()
	{
		SendActionEvent("close");
	}

	private void OnPauseStateChanged(bool isPause)
	{
		// On resume, if this is the first-launch showing and the user is still not subscribed, the
		// window counts as closed and is dismissed.
		if (!isPause && AppData.IsFirstLaunchPremiumWindow && MyIAPManager.Free)
		{
			SendActionEvent("close");
			WindowsManager.Instance.Close(this);
		}
	}
}
