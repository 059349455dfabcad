// Stand-in for Unity's engine (UnityEngine): sound, animation and particle components the scripts hold. No sound device, no animation clips, no particles: they play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public void Stop() { }
	}

	public class AnimationState
	{
		public bool enabled;
		public float speed = 1, weight, time;
	}

	// No clips: every animation lasts clipLength seconds at speed 1.
	public class Animation : Behaviour
	{
		public float clipLength = 0.5f;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;
		float started;
		public AnimationState this[string name] { get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState(); return s; } }
		public bool isPlaying { get { return playing != null && (Time.time - started) * playing.speed < clipLength; } }
		public bool Play(string animation) { playing = this[animation]; started = Time.time; return true; }
	}

	public class Animator : Behaviour { }

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public void Play() { }
	}
}
