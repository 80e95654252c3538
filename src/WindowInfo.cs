/*
 * Per-window settings and hooks used by WindowsManager. By default, Start makes escape close the
 * window through the manager. indexInStack is set at run time and compared against the top of the
 * window stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowInfo : MonoBehaviour
{
	public bool DefaultEscape = true;

	public bool hidePreviosWindow = true;

	public StatusBarWrapper.Style barStyle = StatusBarWrapper.Style.None;

	public System.Action OnEscape;

	public System.Action OnExit;

	public System.Action OnOpenBack;

	[SerializeField]
	private Image backImage;

	public bool Banner;

	[System.NonSerialized]
	public int indexInStack;

	private void Start()
	{
		if (DefaultEscape)
		{
			OnEscape += Close;
		}
		if (barStyle == StatusBarWrapper.Style.None)
		{
			// None means the window inherits whatever status bar style is active when it starts.
			barStyle = StatusBarWrapper.CurrentStyle;
		}
	}

	public void InitBackImage(Sprite image)
	{
		if (backImage)
		{
			backImage.sprite = image;
			backImage.SetNativeSize();
		}
	}

	public void CloseNative()
	{
		// Unlike Close, this removes the object directly without going through WindowsManager.
		Object.Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}

	public void Close()
	{
		WindowsManager.Instance.Close(this);
	}
}
