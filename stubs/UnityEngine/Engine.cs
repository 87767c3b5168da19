// Stand-in for the Unity player loop (the engine's part that no UnityEngine member exposes): frames,
// Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate, coroutines, Invoke, messages by name,
// end-of-frame destruction and level loads. Controls for a host or a test live here, in StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Engine
	{
		/// <summary>Length of one simulated frame in unscaled seconds.</summary>
		public static float FrameTime = 1f / 60f;

		/// <summary>Exceptions the game's code threw inside engine callbacks, logged as Unity logs them.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Addresses passed to Application.OpenURL.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Raised by Reset, so that plug-in stand-ins can clear their state.</summary>
		public static event Action Resetting;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<int, Action> levelBuilders = new Dictionary<int, Action>();
		static readonly List<string> levelNames = new List<string>();
		static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		static int pendingLevel = -1;
		static AsyncOperation pendingOperation;
		static float fixedAccumulator;

		internal static int frame;
		internal static bool inFixedStep;

		class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public string name;
			public Coroutine handle = new Coroutine();
			public object waitingOn;
			public int yieldFrame;
			public float resumeTime;
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
			public int addedFrame;
		}

		// ---- controls for a host or a test ----

		/// <summary>Clears the scene, the clock, input, saved preferences in memory and the levels.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.isDestroyed = true;
			foreach (Component c in objects.SelectMany(g => g.components)) c.isDestroyed = true;
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			later.Clear();
			Errors.Clear();
			OpenedUrls.Clear();
			levelBuilders.Clear();
			levelNames.Clear();
			pendingLevel = -1;
			pendingOperation = null;
			fixedAccumulator = 0;
			frame = 0;
			inFixedStep = false;
			Time.ResetClock();
			Input.ResetState();
			Screen.SetSize(1024, 768);
			PlayerPrefs.ClearMemory();
			Application.ResetState();
			Physics.ResetState();
			AudioListener.volume = 1;
			AudioListener.pause = false;
			// The generator starts from seed 0 after every reset, so the random numbers repeat
			// from run to run. Unity seeds it with a different value at each launch.
			UnityEngine.Random.seed = 0;
			LayerMask.ResetNames();
			Resetting?.Invoke();
		}

		/// <summary>Registers the builder that makes a level's objects when it loads.</summary>
		public static void RegisterLevel(int index, string name, Action build)
		{
			while (levelNames.Count <= index) levelNames.Add("");
			levelNames[index] = name;
			if (build != null) levelBuilders[index] = build;
		}

		/// <summary>A GameObject outside the scene, to Instantiate from, as a prefab is.</summary>
		public static GameObject MakePrefab(string name)
		{
			return new GameObject(name, false);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Step();
		}

		/// <summary>Runs frames for this many unscaled seconds.</summary>
		public static void RunSeconds(float seconds)
		{
			int count = Mathf.CeilToInt(seconds / FrameTime - 0.0001f);
			RunFrames(count);
		}

		/// <summary>Runs frames until the condition holds; false when it never did within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// <summary>Sends OnApplicationPause to every behaviour, as the device does on leaving or resuming the app.</summary>
		public static void PauseApplication(bool paused)
		{
			foreach (MonoBehaviour b in LiveBehaviours(false)) CallWith(b, "OnApplicationPause", paused);
		}

		/// <summary>For a stand-in: runs an answer in the Update phase of a later frame, as a service's
		/// callback arrives after the call that asked for it.</summary>
		public static void Later(Action answer, int frames = 1)
		{
			later.Add(new KeyValuePair<int, Action>(frame + Math.Max(1, frames), answer));
		}

		static void RunLater()
		{
			foreach (var item in later.Where(i => i.Key <= frame).ToArray())
			{
				later.Remove(item);
				try { item.Value(); }
				catch (Exception e) { Report(e); }
			}
		}

		/// <summary>One frame of the player loop.</summary>
		public static void Step()
		{
			frame++;
			// Every frame here advances the unscaled clock by exactly FrameTime, 1/60 s unless a
			// host changes it. Unity's frame times vary with the device's load.
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixedStep = true;
				Time.BeginFixedStep();
				foreach (MonoBehaviour b in LiveBehaviours(true)) Call(b, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				ResumeRoutines(r => r.waitingOn is WaitForFixedUpdate);
				inFixedStep = false;
			}
			RunStarts();
			foreach (MonoBehaviour b in LiveBehaviours(true)) Call(b, "Update");
			RunLater();
			RunInvokes();
			ResumeRoutines(IsDueAfterUpdate);
			RunStarts();
			foreach (MonoBehaviour b in LiveBehaviours(true)) Call(b, "LateUpdate");
			AudioSource.AdvanceAll();
			Animation.AdvanceAll();
			ResumeRoutines(r => r.waitingOn is WaitForEndOfFrame);
			// Destruction waits until after the WaitForEndOfFrame routines have run. Objects
			// destroyed during Update or LateUpdate are therefore still in the scene when that
			// end-of-frame code runs here. Unity destroys them after the Update loop and before
			// rendering, so its end-of-frame code no longer finds them.
			RunDestroys();
			if (pendingLevel >= 0) LoadPendingLevel();
			Input.EndFrame();
		}

		// ---- scene registry ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static List<GameObject> SceneObjects()
		{
			objects.RemoveAll(g => g.isDestroyed);
			return objects.Where(g => g.IsLive).ToList();
		}

		/// <summary>Every GameObject, prefabs and inactive ones included.</summary>
		internal static List<GameObject> AllObjects()
		{
			objects.RemoveAll(g => g.isDestroyed);
			return objects.ToList();
		}

		static List<MonoBehaviour> LiveBehaviours(bool enabledOnly)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeSelf) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour b && !b.isDestroyed && b.awoken && (!enabledOnly || b.enabled)) list.Add(b);
			}
			return list;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			throw new ArgumentException("Can't add component because class '" + name + "' doesn't exist!");
		}

		// ---- life cycle ----

		internal static void Activate(Component c)
		{
			if (c.isDestroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				c.OnEngineAwake();
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !c.isDestroyed && c.gameObject.activeSelf) Call(c, "OnEnable");
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in LiveBehaviours(true))
			{
				if (b.started || b.isDestroyed || !b.enabled || !b.gameObject.activeSelf) continue;
				b.started = true;
				Call(b, "Start");
			}
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
			if (!byName.TryGetValue(name, out var found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
							&& !list.Any(known => known.GetBaseDefinition() == m.GetBaseDefinition())));
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls a method with no parameter by name, as the engine calls Awake or Update.</summary>
		internal static void Call(Component c, string name)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = Methods(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m != null) Run(c, m, null);
		}

		/// <summary>Calls a one-parameter method by name, as the engine calls OnTriggerEnter.</summary>
		internal static void CallWith(Component c, string name, object value)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = Choose(Methods(c.GetType(), name), value);
			if (m != null) Run(c, m, value);
		}

		static MethodInfo Choose(MethodInfo[] candidates, object value)
		{
			if (value != null)
			{
				MethodInfo typed = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
				if (typed != null) return typed;
			}
			return candidates.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null || Accepts(m.GetParameters()[0].ParameterType, value)));
		}

		static bool Accepts(Type t, object value)
		{
			if (value == null) return !t.IsValueType;
			return t.IsInstanceOfType(value) || (value is IConvertible && (t.IsPrimitive || t == typeof(string)) && !(value is string && t != typeof(string)));
		}

		static object Run(Component c, MethodInfo m, object value)
		{
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type t = m.GetParameters()[0].ParameterType;
				if (value == null || t.IsInstanceOfType(value)) args = new[] { value ?? (t.IsValueType ? Activator.CreateInstance(t) : null) };
				else args = new[] { Convert.ChangeType(value, t) };
			}
			object result;
			try
			{
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
			if (result is IEnumerator routine && c is MonoBehaviour b) StartCoroutine(b, routine, null);
			return result;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		/// <summary>SendMessage to one GameObject: every behaviour with a method of that name gets it.</summary>
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.isDestroyed) continue;
				MethodInfo m = Choose(Methods(c.GetType(), name), value);
				if (m == null) continue;
				received = true;
				Run(c, m, value);
			}
			return received;
		}

		/// <summary>Calls a named method on one behaviour and hands back its result (StartCoroutine by name).</summary>
		internal static object InvokeMethod(MonoBehaviour b, string name, object value, bool required)
		{
			MethodInfo m = Choose(Methods(b.GetType(), name), value);
			if (m == null)
			{
				if (required) Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var r = new Routine { owner = owner, name = name };
			if (routine == null) { r.handle.done = true; return r.handle; }
			if (owner.isDestroyed || !owner.gameObject.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				r.handle.done = true;
				return r.handle;
			}
			r.stack.Push(routine);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		static void Advance(Routine r)
		{
			while (true)
			{
				if (r.handle.done) return;
				if (r.owner.isDestroyed || !r.owner.gameObject.activeSelf) { Finish(r); return; }
				IEnumerator top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					Finish(r);
					return;
				}
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { Finish(r); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (y is Coroutine c && c.done) continue;
				r.waitingOn = y;
				r.yieldFrame = frame;
				if (y is WaitForSeconds w) r.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static void Finish(Routine r)
		{
			if (r.handle.done) return;
			r.handle.done = true;
			routines.Remove(r);
			foreach (Routine waiting in routines.Where(x => ReferenceEquals(x.waitingOn, r.handle)).ToArray())
				Advance(waiting);
		}

		static bool IsDueAfterUpdate(Routine r)
		{
			object y = r.waitingOn;
			if (y is WaitForFixedUpdate || y is WaitForEndOfFrame || y is Coroutine) return false;
			if (y is AsyncOperation op) return op.isDone;
			if (y is WWW www) return www.isDone;
			if (r.yieldFrame >= frame) return false;
			if (y is WaitForSeconds) return Time.time >= r.resumeTime - 1e-5f;
			return true;
		}

		static void ResumeRoutines(Func<Routine, bool> due)
		{
			foreach (Routine r in routines.ToArray())
				if (!r.handle.done && due(r)) Advance(r);
		}

		internal static void StopCoroutines(Component owner, string name = null)
		{
			foreach (Routine r in routines.Where(r => r.owner == (object)owner && (name == null || r.name == name)).ToArray())
			{
				r.handle.done = true;
				routines.Remove(r);
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Routine r in routines.Where(r => r.owner == owner && r.stack.Contains(routine)).ToArray())
			{
				r.handle.done = true;
				routines.Remove(r);
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + delay, repeat = repeat, addedFrame = frame });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.isDestroyed) { invokes.Remove(i); continue; }
				if (i.addedFrame >= frame || Time.time < i.due - 1e-5f) continue;
				if (i.repeat > 0) i.due += i.repeat;
				else invokes.Remove(i);
				Call(i.owner, i.method);
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (var pair in pendingDestroy.ToArray())
			{
				if (Time.time < pair.Value - 1e-5f) continue;
				pendingDestroy.Remove(pair);
				if (pair.Key) DestroyNow(pair.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) Dispose(c);
				go.transform.SetParentRaw(null);
				go.isDestroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				Dispose(c);
				c.attachedTo.components.Remove(c);
			}
			else obj.isDestroyed = true;
		}

		static void Dispose(Component c)
		{
			if (c.isDestroyed) return;
			StopCoroutines(c);
			if (c is MonoBehaviour b) CancelInvoke(b, null);
			if (c.awoken && c.gameObject.IsLive)
			{
				if (c is Behaviour be && be.enabled && c.gameObject.activeSelf) Call(c, "OnDisable");
				Call(c, "OnDestroy");
			}
			c.OnEngineDestroy();
			c.isDestroyed = true;
		}

		// ---- levels ----

		internal static int LevelIndex(string name)
		{
			int index = levelNames.IndexOf(name);
			if (index < 0)
			{
				// A name that was never registered is not refused. It is registered with a new
				// index and then loads like any other level. For example, with levels 0 and 1
				// registered, Count is 2, so the name gets index 2. With none registered, it also
				// gets 2, and indexes 0 and 1 keep empty names. Unity instead logs an error and
				// loads nothing for a level missing from the build settings.
				index = Math.Max(levelNames.Count, 2);
				RegisterLevel(index, name, null);
			}
			return index;
		}

		internal static string LevelName(int index) { return index < levelNames.Count ? levelNames[index] : ""; }

		internal static AsyncOperation RequestLevel(int index)
		{
			pendingLevel = index;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		static void LoadPendingLevel()
		{
			int index = pendingLevel;
			AsyncOperation op = pendingOperation;
			pendingLevel = -1;
			foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
				if (!root.isDestroyed) DestroyNow(root);
			pendingDestroy.RemoveAll(p => !p.Key);
			Application.SetLoaded(index, LevelName(index));
			Time.LevelLoaded();
			if (levelBuilders.TryGetValue(index, out Action build))
			{
				try { build(); }
				catch (Exception e) { Report(e); }
			}
			op.Complete();
			foreach (MonoBehaviour b in LiveBehaviours(false)) CallWith(b, "OnLevelWasLoaded", index);
		}
	}
}
