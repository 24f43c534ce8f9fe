// Stand-in for Unity's engine: legacy Animation (AnimationState/AnimationClip), AudioSource/AudioListener
// and ParticleSystem. They keep their state; Animation and AudioSource advance their clocks each frame (so
// isPlaying ends when a clip has run out); nothing is posed, heard or drawn. A clip without curves lasts one frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only Once and Default exist here; Unity's WrapMode also has Loop, PingPong, ClampForever and
	/// Clamp, and this stub's frame tick stops only states whose mode resolves to Once or Default.
	/// </summary>
	public enum WrapMode { Once = 1, Default = 0 }

	internal interface IFrameTicker
	{
		bool TickAlive { get; }
		void Tick(float deltaTime);
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal float t;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		internal float Span { get { return length > 0f ? length : Time.FrameDuration; } }
		public float time { get { return t; } set { t = value; } }
		public float normalizedTime { get { return t / Span; } set { t = value * Span; } }
	}

	public sealed class Animation : Behaviour, IEnumerable, IFrameTicker
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;

		public Animation() { EngineLoop.AddTicker(this); }

		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get { foreach (var s in states) if (s.enabled) return true; return false; } }
		public AnimationState this[string name] { get { return GetState(name); } }

		AnimationState GetState(string name)
		{
			foreach (var s in states) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
			if (defaultClip == null) defaultClip = clip;
		}

		public bool Play() { return defaultClip != null && Play(StateNameOf(defaultClip)); }
		/// <summary>Plays the named state from its start (unless it is playing) and stops the others.</summary>
		public bool Play(string animation)
		{
			var st = GetState(animation);
			if (st == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			// With no layers here, every other state is stopped and rewound; Unity's Play(string)
			// defaults to PlayMode.StopSameLayer, which stops only animations in the same layer.
			foreach (var s in states)
				if (s != st) { s.enabled = false; s.t = 0f; }
			if (!st.enabled) st.t = 0f;
			st.enabled = true;
			return true;
		}
		string StateNameOf(AnimationClip c) { foreach (var s in states) if (s.clip == c) return s.name; return c.name; }
		public void Stop() { foreach (var s in states) { s.enabled = false; s.t = 0f; } }
		public bool IsPlaying(string name) { var s = GetState(name); return s != null && s.enabled; }
		/// <summary>
		/// Empty here; Unity's Sample applies the current time and weight of every enabled state to
		/// the animated object at once.
		/// </summary>
		public void Sample() { }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		bool IFrameTicker.TickAlive { get { return !destroyed; } }
		void IFrameTicker.Tick(float dt)
		{
			if (!isActiveAndEnabled) return;
			foreach (var s in states)
			{
				if (!s.enabled) continue;
				s.t += dt * s.speed;
				var wm = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if ((wm == WrapMode.Default || wm == WrapMode.Once) && s.t >= s.Span)
				{
					s.enabled = false;
					s.t = 0f;
				}
			}
		}
	}

	public sealed class AudioSource : Behaviour, IFrameTicker
	{
		bool playing, paused;
		float played;

		public AudioSource() { EngineLoop.AddTicker(this); }

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get { return played; } set { played = value; } }
		public bool isPlaying { get { return playing && !paused; } }

		public void Play() { playing = true; paused = false; played = 0f; }
		public void Stop() { playing = false; paused = false; played = 0f; }

		bool IFrameTicker.TickAlive { get { return !destroyed; } }
		void IFrameTicker.Tick(float dt)
		{
			if (!isPlaying || !isActiveAndEnabled) return;
			played += dt * Math.Abs(pitch);
			float len = clip != null ? clip.length : 0f;
			if (played >= len)
			{
				if (loop && len > 0f) played %= len;
				else if (!loop) { playing = false; played = 0f; }
			}
		}
	}

	/// <summary>Keeps its settings; nothing is emitted.</summary>
	public sealed class ParticleSystem : Component
	{
		bool emitting = true;

		[Obsolete] public bool enableEmission { get { return emitting; } set { emitting = value; } }
		public Color startColor { get; set; } = Color.white;
	}
}
