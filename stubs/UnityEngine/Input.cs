// Stand-in for Unity's Input: mouse, touches and keys, set by a host or a test through
// StandIn.Controls and read by the game frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		/// <summary>
		/// Every touch built here has a tapCount fixed at 1, while Unity counts quick successive
		/// taps.
		/// </summary>
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] heldButtons = new bool[3];
		static readonly bool[] previousButtons = new bool[3];
		internal static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
		internal static readonly Dictionary<int, Vector2> heldTouches = new Dictionary<int, Vector2>();
		static Dictionary<int, Vector2> previousTouches = new Dictionary<int, Vector2>();
		static Touch[] frameTouches = new Touch[0];

		internal static void ResetState()
		{
			mouse = Vector3.zero;
			Array.Clear(heldButtons, 0, 3);
			Array.Clear(previousButtons, 0, 3);
			heldKeys.Clear();
			previousKeys.Clear();
			heldTouches.Clear();
			previousTouches.Clear();
			frameTouches = new Touch[0];
		}

		internal static void BeginFrame()
		{
			var list = new List<Touch>();
			foreach (var t in heldTouches)
			{
				bool had = previousTouches.TryGetValue(t.Key, out Vector2 before);
				list.Add(new Touch
				{
					fingerId = t.Key, position = t.Value, deltaPosition = had ? t.Value - before : Vector2.zero, tapCount = 1,
					deltaTime = StandIn.Engine.FrameTime,
					phase = !had ? TouchPhase.Began : (t.Value - before).sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary
				});
			}
			foreach (var t in previousTouches.Where(p => !heldTouches.ContainsKey(p.Key)))
				list.Add(new Touch { fingerId = t.Key, position = t.Value, phase = TouchPhase.Ended, tapCount = 1 });
			frameTouches = list.ToArray();
		}

		internal static void EndFrame()
		{
			Array.Copy(heldButtons, previousButtons, 3);
			previousKeys.Clear();
			previousKeys.UnionWith(heldKeys);
			previousTouches = new Dictionary<int, Vector2>(heldTouches);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return heldButtons[button]; }
		public static bool GetMouseButtonDown(int button) { return heldButtons[button] && !previousButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !heldButtons[button] && previousButtons[button]; }

		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		/// <summary>
		/// This stub never reads the flag, so every held finger is reported even when it is false.
		/// When it is false, Unity reports only one touch.
		/// </summary>
		public static bool multiTouchEnabled = true;

		public static bool GetKey(KeyCode key) { return heldKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return heldKeys.Contains(key) && !previousKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !heldKeys.Contains(key) && previousKeys.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }

		public static bool anyKey { get { return heldKeys.Count > 0 || heldButtons.Any(b => b); } }
		public static bool anyKeyDown { get { return heldKeys.Except(previousKeys).Any() || Enumerable.Range(0, 3).Any(GetMouseButtonDown); } }

		static KeyCode Parse(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (name == "space") return KeyCode.Space;
			if (name == "escape") return KeyCode.Escape;
			if (name == "return" || name == "enter") return KeyCode.Return;
			// Unity accepts key names such as "up" or "left" for the arrow keys. Here they match
			// no KeyCode member, so Enum.Parse throws an ArgumentException.
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}
}

namespace StandIn
{
	/// <summary>What the player does with the device: presses, moves and releases, and the screen.</summary>
	public static class Controls
	{
		public static void PressMouse(Vector2 position)
		{
			Input.mouse = position;
			Input.heldButtons[0] = true;
		}

		public static void MoveMouse(Vector2 position) { Input.mouse = position; }
		public static void ReleaseMouse() { Input.heldButtons[0] = false; }

		public static void PressTouch(int finger, Vector2 position) { Input.heldTouches[finger] = position; }
		public static void ReleaseTouch(int finger) { Input.heldTouches.Remove(finger); }

		public static void PressKey(KeyCode key) { Input.heldKeys.Add(key); }
		public static void ReleaseKey(KeyCode key) { Input.heldKeys.Remove(key); }

		public static void SetScreenSize(int width, int height) { Screen.SetSize(width, height); }
		public static void SetDevice(iPhoneGeneration generation) { iPhone.SetGeneration(generation); }

		/// <summary>Names a user layer of the project (8 to 31), as its tag manager does.</summary>
		public static void SetLayerName(int layer, string name) { LayerMask.SetName(layer, name); }
	}
}
