// Stand-in for Unity's Camera, AudioListener, AudioSource/AudioClip, Animation and Renderer:
// plain data the scripts set and the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip lastClip;

		public void PlayOneShot(AudioClip clip, float volumeScale) { lastClip = clip; }
	}

	public class AnimationState
	{
		public float time;
		public float length = 1;
		public float speed = 1;
		public float weight;
	}

	public class Animation : Behaviour
	{
		internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				// An unknown name gets a new state here, whereas Unity gives null.
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		/// <summary>
		/// Sets the weight at once and ignores fadeLength, whereas Unity fades over that time.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength) { this[animation].weight = targetWeight; }

		public void Stop()
		{
			foreach (AnimationState s in states.Values) { s.weight = 0; s.time = 0; }
		}

		internal override void Remap(Func<object, object> map)
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> s in states)
				copy[s.Key] = new AnimationState { time = s.Value.time, length = s.Value.length, speed = s.Value.speed, weight = s.Value.weight };
			states = copy;
		}
	}

	public class Renderer : Component
	{
		private Material shared;
		private bool own;

		// Like Unity, reading material gives this renderer its own copy.
		public Material material
		{
			get
			{
				if (!own && shared != null) { shared = (Material)shared.CopyShallow(); own = true; }
				return shared;
			}
			set { shared = value; own = false; }
		}

		internal override void Remap(Func<object, object> map) { own = false; }
	}
}
