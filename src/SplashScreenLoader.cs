/*
 * Fades the logo, title and subtitle in, then starts loading the Initializing scene while keeping
 * this canvas across the load. It holds for at least showTime, fades the text out, fades the
 * background and destroys the canvas.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenLoader : MonoBehaviour
{
	public Graphic logo, title, subtitle, bg;
	/// <summary>
	/// Alphas set in the inspector, used as full opacity for each graphic.
	/// </summary>
	private float start_title, start_subtitle, start_logo;
	public GameObject destroyCanvas;

	public float hideTime = 0.4f, hideBgTime = 0.1f;
	[Range(0.1f, 10)] public float showTime = 1f;

	#region Unity functions
	
	private void Awake()
	{
		start_title = title.color.a;
		start_subtitle = subtitle.color.a;
		start_logo= logo.color.a;

		SetLogoAlpha(0);
	}

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		
		float timer = 0;
		// A hideTime of 0 skips the fade-in, and the fade-out loop below is skipped too, because
		// its timer starts at 0.
		if (hideTime > 0)
			while (timer < hideTime)
			{
				SetLogoAlpha(timer / hideTime);
				yield return null;
				timer += Time.deltaTime;
			}

		SetLogoAlpha(1);

		// Keeps the canvas alive through the scene load so the fade-out can finish.
		DontDestroyOnLoad(destroyCanvas);
		float startTime = Time.time;

		SceneTools.LoadSceneNative(BuildScene.Initializing);

		// Waits only for the part of showTime that has not yet passed since startTime.
		if (Time.time - startTime < showTime)
			yield return new WaitForSeconds(showTime - Time.time + startTime);
		timer = hideTime;

		while (timer > 0)
		{
			SetLogoAlpha(timer / hideTime);
			yield return null;
			timer -= Time.deltaTime;
		}

		SetLogoAlpha(0);

		timer = hideBgTime;
		while (timer > 0)
		{
			// The background's alpha goes straight from 1 to 0 and is not scaled by a stored
			// starting alpha.
			SetBGAlpha(timer / hideBgTime);
			yield return null;
			timer -= Time.deltaTime;
		}
		
		Destroy(destroyCanvas);
	}

	private void SetLogoAlpha(float alpha)
	{
		var c = logo.color;
		c.a = alpha * start_logo;
		logo.color = c;
		
		c = title.color;
		c.a = alpha * start_title;
		title.color = c;
		
		c = subtitle.color;
		c.a = alpha * start_subtitle;
		subtitle.color = c;
	}

	private void SetBGAlpha(float alpha)
	{
		Color c = bg.color;
		c.a = alpha;
		bg.color = c;
	}
	
	/// <summary>
	/// Editor context-menu action that wipes all PlayerPrefs.
	/// </summary>
	[ContextMenu("Clear PlayerPrefs")]
	private void ClearPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}

	#endregion
}
