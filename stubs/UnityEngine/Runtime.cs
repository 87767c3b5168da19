// Stand-in for Unity's runtime services: Time, Screen, Application and levels, PlayerPrefs on file,
// Debug to the console, the yield instructions, LayerMask and the iPhone device generation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledTime, fixedClock, frameDelta, unscaledDelta, realTime, levelLoadTime;
		static float scale = 1f;

		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;

		internal static void ResetClock()
		{
			scaledTime = fixedClock = frameDelta = unscaledDelta = realTime = levelLoadTime = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
		}

		internal static void BeginFrame(float dt)
		{
			unscaledDelta = dt;
			realTime += dt;
			frameDelta = dt * scale;
			scaledTime += frameDelta;
		}

		internal static void BeginFixedStep() { fixedClock += fixedDeltaTime; }
		internal static void LevelLoaded() { levelLoadTime = scaledTime; }

		public static float time { get { return Engine.inFixedStep ? fixedClock : scaledTime; } }
		public static float fixedTime { get { return fixedClock; } }
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta; } }
		/// <summary>
		/// This stub returns the raw scaled frame delta. Unity's value is smoothed over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float realtimeSinceStartup { get { return realTime; } }
		public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
		public static int frameCount { get { return Engine.frame; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Mathf.Max(0, value); }
		}
	}

	public static class Screen
	{
		static int screenWidth = 1024, screenHeight = 768;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		/// <summary>
		/// This stub always reports 132 dpi, unlike Unity, which reports the device's own density.
		/// </summary>
		public static float dpi { get { return 132f; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;

		/// <summary>Set by the host or a test: the device's screen in pixels.</summary>
		internal static void SetSize(int w, int h) { screenWidth = w; screenHeight = h; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		static int level;
		static string levelName = "";

		public static int targetFrameRate = -1;
		public static bool runInBackground;

		/// <summary>
		/// The editor, play and platform values are fixed in this stub. It always reports a player
		/// on iPhone that is playing and never loading a level, whereas Unity reports the real
		/// state.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static int loadedLevel { get { return level; } }
		public static string loadedLevelName { get { return levelName; } }
		public static bool isLoadingLevel { get { return false; } }

		internal static void ResetState() { level = 0; levelName = ""; targetFrameRate = -1; }
		internal static void SetLoaded(int index, string name) { level = index; levelName = name; }

		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static void LoadLevel(string name) { Engine.RequestLevel(Engine.LevelIndex(name)); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLevel(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(Engine.LevelIndex(name)); }

		/// <summary>
		/// The address is only recorded in Engine.OpenedUrls here. Unity hands it to the system to
		/// open.
		/// </summary>
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
		/// <summary>
		/// Quit does nothing in this stub. Unity closes the player.
		/// </summary>
		public static void Quit() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public bool allowSceneActivation = true;
		public int priority;

		public bool isDone { get { return done; } }

		/// <summary>The load runs at the end of the frame that asked for it.</summary>
		public float progress { get { return done ? 1f : 0.9f; } }

		internal void Complete() { done = true; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "diving-game");
				return Path.Combine(dir, "PlayerPrefs.json");
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) values = Load();
				return values;
			}
		}

		static Dictionary<string, object> Load()
		{
			var loaded = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return loaded;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					JsonElement v = p.Value.GetProperty("v");
					switch (p.Value.GetProperty("t").GetString())
					{
						case "i": loaded[p.Name] = v.GetInt32(); break;
						case "f": loaded[p.Name] = v.GetSingle(); break;
						default: loaded[p.Name] = v.GetString(); break;
					}
				}
			return loaded;
		}

		/// <summary>Forgets what is in memory without reading the file again (a fresh test).</summary>
		internal static void ClearMemory() { values = new Dictionary<string, object>(); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			var data = new Dictionary<string, object>();
			foreach (var pair in Values)
				data[pair.Key] = new Dictionary<string, object> { { "t", pair.Value is int ? "i" : pair.Value is float ? "f" : "s" }, { "v", pair.Value } };
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}
	}

	public static class Debug
	{
		/// <summary>
		/// This is always false here, unlike Unity, where it is true in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		/// <summary>
		/// The DrawLine and DrawRay overloads and Break have empty bodies in this stub. Unity draws
		/// the lines in the editor views and pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}

	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		internal static void ResetNames()
		{
			names.Clear();
			for (int i = 0; i < builtIn.Length; i++)
				if (builtIn[i] != "") names[i] = builtIn[i];
		}

		/// <summary>Set by the host or a test: the project's user layers (8 to 31).</summary>
		internal static void SetName(int layer, string name) { names[layer] = name; }

		public static int NameToLayer(string layerName)
		{
			if (names.Count == 0) ResetNames();
			foreach (var pair in names)
				if (pair.Value == layerName) return pair.Key;
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (names.Count == 0) ResetNames();
			return names.TryGetValue(layer, out string n) ? n : "";
		}
	}

	public enum iPhoneGeneration
	{
		Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen,
		iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen
	}

	public static class iPhone
	{
		static iPhoneGeneration current = iPhoneGeneration.Unknown;

		public static iPhoneGeneration generation { get { return current; } }

		/// <summary>Set by the host or a test: the device the game runs on.</summary>
		internal static void SetGeneration(iPhoneGeneration g) { current = g; }
	}
}
