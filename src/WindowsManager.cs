/*
 * Keeps a stack of UI windows loaded from Resources and created under a container, sends the
 * Escape key to the top window or to a fallback, and sets the banner ad and status bar style from
 * whichever window is on top. Init must run before any other call, because it creates the stack
 * and sets the static Instance. Opening a window pushes it and may hide the one beneath. Closing
 * removes a window from anywhere in the stack, keeps the ones above it, and reactivates the new
 * top or applies the scene defaults when the stack is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class WindowsManager : MonoBehaviour {

	public Action OnEscape;
	private string m_escapeWindow;

	[Header("Links")]
	[SerializeField] private RectTransform m_container;

	[Header("Back sprites")]
	[SerializeField] private Sprite m_arrowBack;
	[SerializeField] private Sprite m_xBack;
	public bool DefaultEscape = true;

	
	[Header("Ads")]	
	[SerializeField]
	private GameObject m_backgroundReward;

	private const string RESOURCE_FOLDER = "Windows/";

	public static WindowsManager Instance {
		get;
		private set;
	}

	public Camera Camera {
		get;
		private set;
	}

	public StatusBarWrapper.Style BarStyle {
		get;
		set;
	}

	public Stack<WindowInfo> Windows {
		get;
		private set;
	}

	public void Init()
	{
		Windows = new Stack<WindowInfo>();
		DontDestroyOnLoad(gameObject);
		Instance = this;
		BarStyle = StatusBarWrapper.Style.Dark;
		Camera = GetComponent<Canvas>().worldCamera;
		DontDestroyOnLoad(Camera.gameObject);
	}

	/// <summary>
	/// Windows above the target are popped into a temporary stack and pushed back afterwards, so
	/// their order is kept. For example, closing B in A,B,C leaves A,C, and C is reactivated
	/// through WindowActivateBack. A null behaviour, or one that is not in the stack, is ignored.
	/// </summary>
	public void Close(MonoBehaviour behaviour)
	{
		if (!behaviour)
			return;
		WindowInfo window = behaviour.GetComponent<WindowInfo>();
		if (!window)
			return;
		if (!Windows.Contains(window))
			return;
		Stack<WindowInfo> above = new Stack<WindowInfo>();
		while (Windows.Peek() != window)
		{
			above.Push(Windows.Pop());
		}

		window.OnExit.SafeInvoke();
		window.CloseNative();
		Windows.Pop();
		while (above.Count > 0)
		{
			Windows.Push(above.Pop());
		}
		if (Windows.Count > 0)
		{
			WindowActivateBack(Windows.Peek());
		}
		else
		{
			OnClosedAll();
		}
	}

	public void CloseAll()
	{
		while (Windows.Count > 0)
		{
			WindowInfo window = Windows.Pop();
			window.CloseNative();
		}
		OnClosedAll();
	}

	public WindowInfo OpenPremiumWindow()
	{
		string resource = DeviceTools.IsIos ? "Get Premium" : "Get Premium_gp";
		return OpenWindow(resource);
	}

	public WindowInfo OpenWindow(string resourceNameWindow)
	{
		WindowInfo window = Resources.Load<WindowInfo>(RESOURCE_FOLDER + resourceNameWindow);
		return Push(window);
	}
	
	public void SetEscapeWindow(string resourceNameWindow) {
		m_escapeWindow = resourceNameWindow;
	}
	
	public void ShowEscapeWindow()
	{
		if (!String.IsNullOrEmpty(m_escapeWindow)){
			OpenWindow(m_escapeWindow);
		}
	}

	public void SetActiveRewardBg(bool active)
	{
		// Moving it to the last sibling draws the reward background above the other children of
		// its parent before it is shown or hidden.
		m_backgroundReward.transform.SetAsLastSibling();
		m_backgroundReward.SetActive(active);
	}
	
	void Update()
	{
		// Escape is ignored while SceneTools.EventSystemActive is false. With no windows open,
		// OnEscape fires and, if DefaultEscape is set, the window named through SetEscapeWindow
		// opens.
		bool escapeButton = Input.GetKeyUp(KeyCode.Escape);
		if (escapeButton && SceneTools.EventSystemActive)
		{
			if (Windows.Count == 0)
			{
				OnEscape.SafeInvoke();
				if (DefaultEscape) {
					ShowEscapeWindow();
				}
			}
			else
			{
				Windows.Peek().OnEscape.SafeInvoke();
			}
		}
	}

	private WindowInfo Push(WindowInfo window)
	{
		window = InstantiateWindow(window);
		AudioManager.PlayPopup();
		if (Windows.Count > 0)
		{
			// The previous top stays active only when the new window's hidePreviosWindow is false.
			// The first window gets the arrow back sprite and later ones get the X sprite.
			Windows.Peek().gameObject.SetActive(!window.hidePreviosWindow);
			window.InitBackImage(m_xBack);
		}
		else
		{
			window.InitBackImage(m_arrowBack);
		}
		WindowActivate(window);
		// The index is the count before pushing, so the bottom window gets 0.
		window.indexInStack = Windows.Count;
		Windows.Push(window);
		return window;
	}

	private WindowInfo InstantiateWindow(WindowInfo window)
	{
		return Instantiate(window, m_container);
	}

	private void SetBannerActive(bool active)
	{
		if (active != MainManager.Instance.AdsProvider.IsBannerHidden()) return;
		if (active)
        	MainManager.Instance.AdsProvider.ShowBanner();
        else
        	MainManager.Instance.AdsProvider.HideBanner();
	}

	private void OnClosedAll()
	{
		
		SetBannerActive(SceneTools.BannerInScene);
		StatusBarWrapper.BarStyle(BarStyle);
		EventManager.ScreenStatistics.OnUpdateActiveScene();
	}

	private void WindowActivate(WindowInfo window)
	{
		SetBannerActive(window.Banner);
		StatusBarWrapper.BarStyle(window.barStyle);
	}

	private void WindowActivateBack(WindowInfo window)
	{
		WindowActivate(window);
		window.gameObject.SetActive(true);
		window.OnOpenBack.SafeInvoke();
	}
}
