/*
 * Serializable record holding a key string and a fullscreen flag.
 */
using System;

[Serializable]
public class EmbedImageInfo
{
	public string Key;
	public bool IsFullscreen;
}
