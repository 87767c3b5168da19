// Stand-in for Unity's audio, animation and particles: sources, clips, the listener, the legacy
// Animation component with its clips, AnimationCurve, and particle emitters. They keep their state
// (playing, volume, time, counts) over simulated time; nothing is heard or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float clipLength = 1f;
		public float length { get { return clipLength; } }
		/// <summary>
		/// Fixed in this stub at 44100 and one channel for every clip, unlike Unity, where
		/// frequency and channels come from the imported audio.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int channels { get { return 1; } }
		public int samples { get { return (int)(clipLength * 44100); } }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool bypassEffects;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public float time;
		bool playing;
		readonly List<float> oneShotsLeft = new List<float>();

		public bool isPlaying { get { return playing || oneShotsLeft.Count > 0; } }

		internal override void OnEngineAwake() { if (playOnAwake && clip != null) Play(); }

		public void Play() { if (clip != null) { playing = true; time = 0; } }
		/// <summary>
		/// The delay argument is ignored, so playback starts at once, whereas Unity postpones the
		/// start by that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; time = 0; oneShotsLeft.Clear(); }
		public void Pause() { playing = false; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored here; Unity scales the one-shot's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShotsLeft.Add(clip.length); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Destroy(go, clip.length);
		}

		internal static void AdvanceAll()
		{
			float dt = Time.unscaledDeltaTime;
			if (AudioListener.pause) return;
			foreach (AudioSource s in Engine.SceneObjects().SelectMany(g => g.GetComponents<AudioSource>()))
			{
				for (int i = s.oneShotsLeft.Count - 1; i >= 0; i--)
					if ((s.oneShotsLeft[i] -= dt) <= 0) s.oneShotsLeft.RemoveAt(i);
				if (!s.playing) continue;
				s.time += dt * s.pitch;
				if (s.time < s.clip.length) continue;
				if (s.loop) s.time %= Mathf.Max(s.clip.length, 1e-3f);
				else s.Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		internal float clipLength = 1f;
		public WrapMode wrapMode;
		public float frameRate = 30f;
		public float length { get { return clipLength; } }
	}

	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationState
	{
		public AnimationBlendMode blendMode;
		internal AnimationClip animationClip;
		public string name;
		public float speed = 1f;
		public float time;
		public float weight = 1f;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;

		public AnimationClip clip { get { return animationClip; } }
		public float length { get { return animationClip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public int GetClipCount() { return states.Count; }

		internal override void OnEngineAwake()
		{
			if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
			if (playAutomatically && clip != null) Play();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { animationClip = clip, name = newName, wrapMode = clip.wrapMode });
		}

		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// The mode is ignored and every other state is stopped, while Unity's StopSameLayer leaves
		/// states on other layers running.
		/// </summary>
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states) s.enabled = false;
			state.enabled = true;
			state.time = 0;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// Switches instantly with fadeLength ignored, unlike Unity, which fades weights over that
		/// time; Blend below likewise stops other states instead of blending.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Blend(string animation) { Play(animation); }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		/// <summary>
		/// An empty body in this stub, whereas Unity applies the current animation state to the
		/// object.
		/// </summary>
		public void Sample() { }

		internal static void AdvanceAll()
		{
			float dt = Time.deltaTime;
			foreach (Animation a in Engine.SceneObjects().Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Animation>()))
			{
				if (!a.enabled) continue;
				foreach (AnimationState s in a.states.Where(s => s.enabled))
				{
					s.time += dt * s.speed;
					WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : a.wrapMode;
					if (s.time >= s.length && (mode == WrapMode.Default || mode == WrapMode.Once)) { s.enabled = false; s.time = 0; }
				}
			}
		}
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode preWrapMode, postWrapMode;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		public int AddKey(float time, float value)
		{
			keys = keys.Append(new Keyframe(time, value)).OrderBy(k => k.time).ToArray();
			// A key at an existing time is added again here, while Unity's AddKey leaves the curve
			// unchanged and returns -1.
			return Array.FindIndex(keys, k => k.time == time);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>The curve's value at a time: Hermite between keys, held flat outside them.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (keys[i + 1].time < time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			float t = (time - a.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity;
		public bool enabled = true;
		internal int emitted;

		public int particleCount { get { return emitted; } }
		public void Emit() { emitted += (int)((minEmission + maxEmission) / 2f); }
		public void Emit(int count) { emitted += count; }
		public void ClearParticles() { emitted = 0; }
	}

	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public bool enableEmission = true;
		public float startDelay;
		public float emissionRate = 10f;
		public float startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation, playbackSpeed = 1f;
		public Color startColor = Color.white;
		public float duration = 5f;
		public float time;
		bool playing, paused;
		int count;

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing && !paused; } }
		public int particleCount { get { return count; } }

		internal override void OnEngineAwake() { if (playOnAwake) Play(); }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; paused = false; ForChildren(withChildren, p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; paused = false; time = 0; ForChildren(withChildren, p => p.Stop(false)); }
		public void Pause() { playing = false; paused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { count = 0; ForChildren(withChildren, p => p.Clear(false)); }
		/// <summary>
		/// No particles appear over time in this stub; count changes only through Emit and Clear,
		/// whereas Unity emits at emissionRate while playing.
		/// </summary>
		public void Emit(int n) { count += n; }

		void ForChildren(bool withChildren, Action<ParticleSystem> act)
		{
			if (!withChildren) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) act(p);
		}
	}
}

namespace StandIn
{
	/// <summary>Assets a scene would hold that Unity gives scripts no constructor for.</summary>
	public static class Assets
	{
		public static UnityEngine.AudioClip AudioClip(string name, float length)
		{
			return new UnityEngine.AudioClip { name = name, clipLength = length };
		}

		public static UnityEngine.AnimationClip AnimationClip(string name, float length)
		{
			return new UnityEngine.AnimationClip { name = name, clipLength = length };
		}
	}
}
