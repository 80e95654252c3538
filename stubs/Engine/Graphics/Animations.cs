// Part of the engine stand-in (a stand-in, not the engine): legacy Animation and AnimationClip. Nothing is
// animated; a played clip counts as playing for its length in real time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public bool legacy = true;
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float length => clip != null ? clip.length : 0f;
		public float speed = 1f;
		public float time;
		public float weight = 1f;
		public bool enabled;
		public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
		public bool playAutomatically = true;
		[NonSerialized] AnimationClip m_Playing;
		[NonSerialized] float m_EndTime;

		List<AnimationClip> Clips => m_Animations ??= new List<AnimationClip>();

		public AnimationClip GetClip(string name)
		{
			foreach (var c in Clips) if (c != null && c.name == name) return c;
			return clip != null && clip.name == name ? clip : null;
		}
		public int GetClipCount() { return Clips.Count; }

		/// <summary>Adds a copy of the clip named newName, as Unity does.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			Clips.Add(new AnimationClip { name = newName, length = clip.length, frameRate = clip.frameRate, legacy = clip.legacy });
		}
		public void RemoveClip(string clipName) { Clips.RemoveAll(c => c == null || c.name == clipName); }

		public AnimationState this[string name]
		{
			get { var c = GetClip(name); return c == null ? null : new AnimationState { clip = c, name = name, enabled = IsPlaying(name), time = IsPlaying(name) ? c.length - (m_EndTime - Time.realtimeSinceStartup) : 0f }; }
		}

		public bool isPlaying => m_Playing != null && Time.realtimeSinceStartup < m_EndTime && (enabled && gameObject.activeInHierarchy);
		public bool IsPlaying(string name) { return isPlaying && m_Playing.name == name; }

		public bool Play() { return clip != null && Start(clip); }
		public bool Play(string animation)
		{
			var c = GetClip(animation);
			if (c == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			return Start(c);
		}
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

		bool Start(AnimationClip c)
		{
			if (!(enabled && gameObject.activeInHierarchy)) return false;
			m_Playing = c; m_EndTime = Time.realtimeSinceStartup + c.length;
			return true;
		}

		public void Stop() { m_Playing = null; }
		public void Stop(string name) { if (m_Playing != null && m_Playing.name == name) m_Playing = null; }
		public void Rewind() { }
		public void Sample() { }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
}
