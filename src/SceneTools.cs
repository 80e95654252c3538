/*
 * Persistent component that loads build scenes, tracks the current and previous scene, and blocks
 * UI input while a load runs. Init must run first: it stores the static instance that the static
 * members go through, keeps the object across scene changes, and hooks sceneLoaded three times.
 * The animated async path fades a white overlay in, activates the scene, runs the callback, waits
 * out the minimum time and fades the overlay out.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityCoreExtensions;
using System.Threading.Tasks;
using PublisherConstants;
using System.IO;

public class SceneTools : MonoBehaviour
{
	/// <summary>
	/// Set by Init; static members dereference it, so calling them before Init throws.
	/// </summary>
	static SceneTools Instance = null;

	public static event UnityAction<Scene, LoadSceneMode> SceneLoaded;
	public static event UnityAction<Scene, LoadSceneMode> NextSceneLoaded;

	[SerializeField] Graphic loadImage;

	public static BuildScene ActiveScene { get; private set; }
	public static BuildScene PreviousActiveScene { get; private set; }
	public static bool SceneNowLoading { get; private set; }

	public static bool EventSystemActive { get { return Instance.m_currentEventSystem.enabled; } }

	EventSystem m_currentEventSystemInternal = null;

	EventSystem m_currentEventSystem
	{
		get
		{
			// Unity's null check is also true for a destroyed object, so after a scene change the
			// new EventSystem is fetched, and it gets the loading state so input stays blocked
			// mid-load.
			if (m_currentEventSystemInternal == null)
			{
				m_currentEventSystemInternal = EventSystem.current;
				if (m_currentEventSystemInternal)
					m_currentEventSystemInternal.enabled = !SceneNowLoading;
			}
			return m_currentEventSystemInternal;
		}
	}

	public static bool BannerInScene { get { return ActiveScene != BuildScene.Tutorial; } }

	public void Init()
	{
		Instance = this;

		DontDestroyOnLoad(gameObject);

		// The cast means enum values must equal build indices, and loading uses the enum name as
		// the scene name.
		ActiveScene = (BuildScene)SceneManager.GetActiveScene().buildIndex;

		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		SceneManager.sceneLoaded += (scene, loadMode) => 
		{
			if(NextSceneLoaded != null)
			{
				NextSceneLoaded(scene, loadMode);
				// Listeners are cleared after one call, so they run only for the next loaded
				// scene.
				NextSceneLoaded = null;
			}
		};

		// Added last, so SceneLoaded and NextSceneLoaded handlers still see the old ActiveScene;
		// scenes not in the switch keep the previous status bar and multitouch settings.
		SceneManager.sceneLoaded += (scene, loadMode) => 
		{
			PreviousActiveScene = ActiveScene;
			ActiveScene = (BuildScene)scene.buildIndex;

			switch (ActiveScene)
			{
				case BuildScene.Menu:
					Input.multiTouchEnabled = false;
				break;
				case BuildScene.Game:
				case BuildScene.Tutorial:
					WindowsManager.Instance.BarStyle = StatusBarWrapper.Style.Dark;
					StatusBarWrapper.BarStyle(StatusBarWrapper.Style.Dark);
					Input.multiTouchEnabled = true;
				break;
				case BuildScene.Initializing:
					StatusBarWrapper.BarStyle(StatusBarWrapper.Style.Light);
				break;
			}
		};
	}

	async Task LoadSceneCoroutine(BuildScene scene, bool withAnimation, float time, UnityAction action)
	{
		AsyncOperation asyncOperation = null;

		SceneNowLoading = true;

		float timeStart = Time.time;
		// Turns true once more than time seconds of Time.time have passed since the call, e.g.
		// with time 2 it stays false until 2 s after the start.
		bool TimeIsOut() { return Time.time - timeStart > time; }

		DisableEventSystem();

		if (withAnimation)
		{
			asyncOperation = LoadSceneNativeAsync(scene);
			// Holding activation lets the scene load while the overlay fades in, so the switch
			// happens behind a covered screen.
			asyncOperation.allowSceneActivation = false;

			StatusBarWrapper.BarStyle(StatusBarWrapper.Style.Dark);

			await WhiteShow();
			await Awaiters.NextFrame;

			asyncOperation.allowSceneActivation = true;

			await asyncOperation;

			try
			{
				// A throwing callback is logged, so the fade-out and the input re-enable still
				// run.
				action?.Invoke();
			}
			catch (System.Exception ex)
			{
				DDebug.LogError(ex);
			}

			OnSceneLoaded();
			await Awaiters.NextFrame;
			await Awaiters.Until(TimeIsOut);
			await WhiteHide();

			SceneNowLoading = false;
		}
		else
		{
			asyncOperation = LoadSceneNativeAsync(scene);
			await asyncOperation;
			action?.Invoke();
			OnSceneLoaded();
		}

		// Reached by both paths, so the plain load also ends with loading cleared and input back
		// on.
		SceneNowLoading = false;
		EnableEventSystem();
	}

	void OnSceneLoaded()
	{
		if(WindowsManager.Instance)
			WindowsManager.Instance.CloseAll();
	}

	void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
	{
		if(SceneLoaded != null)
		{
			SceneLoaded(scene, loadMode);
		}
	}

	public static void EnableEventSystem()
	{
		if(Instance.m_currentEventSystem)
			Instance.m_currentEventSystem.enabled = true;
	}
	public static void DisableEventSystem()
	{
		if(Instance.m_currentEventSystem)
			Instance.m_currentEventSystem.enabled = false;
	}

	public static void LoadScene(BuildScene scene, bool async = true, bool animating = true, float time = 0f, UnityAction action = null)
	{
		if(async)
		{
			// The task isn't awaited, so this returns at once; LoadSceneAsync lets the caller
			// wait.
			Instance.LoadSceneCoroutine(scene, animating, time, action);
		}
		else
		{
			// Unity finishes this load in the next frame, so the callback and CloseAll run before
			// the new scene is active.
			LoadSceneNative(scene);
			action?.Invoke();
			Instance.OnSceneLoaded();
		}
	}

	public static async Task LoadSceneAsync(BuildScene scene, bool animating = true, float time = 0f, UnityAction action = null)
	{
		await Instance.LoadSceneCoroutine(scene, animating, time, action);
	}

	public static void LoadSceneNative(BuildScene scene)
	{
		SceneManager.LoadScene(scene.ToString());
	}

	public static AsyncOperation LoadSceneNativeAsync(BuildScene scene)
	{
		return SceneManager.LoadSceneAsync(scene.ToString());
	}

	public static async Task WhiteShow()
	{
		float time = 0.4f;
#pragma warning disable 4014
		// delta is written as the overlay's alpha; WhiteHide writes 1 - delta to fade it out. A
		// missing instance or image just skips the write.
		await GameObjectTools.CycleAsync(time, (delta) => 
		{
			if(Instance && Instance.loadImage)
				Instance.loadImage.color = new Color(1f, 1f, 1f, delta);
		});
#pragma warning restore 4014
	}

	public static async Task WhiteHide()
	{
		float time = 0.4f;
#pragma warning disable 4014
		await GameObjectTools.CycleAsync(time, (delta) => 
		{
			if(Instance && Instance.loadImage)
				Instance.loadImage.color = new Color(1f, 1f, 1f, 1f - delta);
		});
#pragma warning restore 4014
	}

	[ContextMenu("Clear PlayerPrefs")]
	void ClearPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}

	[ContextMenu("generate tokens")]
	void GenerateTokens()
	{
		string text = File.ReadAllText("Assets/Editor/ad_tokens.txt");
		for (int i = 0; i < 100; i++)
			text = text.Replace("\n", " ");
		for (int i = 0; i < 100; i++)
			text = text.Replace("\t", " ");
		// Replace already swaps every match, so only this loop needs its repeats: each pass
		// shortens a run of spaces to about half, e.g. 8 to 4 to 2 to 1.
		for(int i = 0; i < 100; i++)
			text = text.Replace("  ", " ");

		while (text.Length > 0 && text[0] == ' ')
		{
			text = text.Remove(0, 1);
		}

		while (text.Length > 0 && text[text.Length - 1] == ' ')
		{
			text = text.Remove(text.Length - 1, 1);
		}

		string[] data = text.Split(' ');
		// Reports whole triples and any leftover, e.g. 10 words give 3 tokens and a remainder of
		// 1, which the loop below ignores.
		DDebug.Log((data.Length / 3) + " tokens! " + (data.Length % 3 != 0 ? "not %3 ()" + (data.Length % 3) : string.Empty));

		File.WriteAllText("Assets/Editor/ad_tokens_out.txt", "eventName;key;adjustToken;adjustTokenRel");

		for (int i = 0; data.Length / 3 > i; i++)
		{
			// A triple whose third word is "-" is skipped, but numbering still counts it, so the
			// fifth triple always gets key e5.
			if (!data[i * 3 + 2].Equals("-"))
				File.AppendAllText("Assets/Editor/ad_tokens_out.txt",  "\n" + $"{data[i * 3]};e{i + 1};{data[i * 3 + 1]};{data[i * 3 + 2]}");
		}
	}
}
