// Part of the engine stand-in (a stand-in, not the engine): legacy Animation and AnimationClip. Nothing is
// animated; a played clip counts as playing for its length in real time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
		[NonSerialized] AnimationClip m_Playing;
		[NonSerialized] float m_EndTime;

		List<AnimationClip> Clips => m_Animations ??= new List<AnimationClip>();

		public AnimationClip GetClip(string name)
		{
			foreach (var c in Clips) if (c != null && c.name == name) return c;
			return clip != null && clip.name == name ? clip : null;
		}

		/// <summary>Adds a copy of the clip named newName, as Unity does.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			Clips.Add(new AnimationClip { name = newName, length = clip.length });
		}
		public void RemoveClip(string clipName) { Clips.RemoveAll(c => c == null || c.name == clipName); }

		public bool isPlaying => m_Playing != null && Time.realtimeSinceStartup < m_EndTime && (enabled && gameObject.activeInHierarchy);
		public bool IsPlaying(string name) { return isPlaying && m_Playing.name == name; }

		public bool Play() { return clip != null && Start(clip); }
		public bool Play(string animation)
		{
			var c = GetClip(animation);
			if (c == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			return Start(c);
		}

		bool Start(AnimationClip c)
		{
			if (!(enabled && gameObject.activeInHierarchy)) return false;
			m_Playing = c; m_EndTime = Time.realtimeSinceStartup + c.length;
			return true;
		}
	}
}
