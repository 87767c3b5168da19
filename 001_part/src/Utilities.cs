using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared helpers: eased lerps, never-overshooting steps, random picks, curves, layer tests, the
/// somersault counter text, tap-or-click input, fades, avatar downloads and delayed calls.
/// </summary>
public static class Utilities
{
	public delegate void PlainFunction();

	/// <summary>Eased fraction for u in 0..1: Sinerp eases out, Berp overshoots the end and settles on it.</summary>
	static float Ease(LerpType type, float u)
	{
		u = Mathf.Clamp01(u);
		if (u >= 1f)
			return 1f;
		if (type == LerpType.Berp)
			return 1f - (1f - u) * (1f - u) * Mathf.Cos(2.5f * Mathf.PI * u);
		return Mathf.Sin(u * Mathf.PI * 0.5f);
	}

	public static float LerpWithType(LerpType type, float a, float b, float u)
	{
		float f = Ease(type, u);
		return a * (1f - f) + b * f;
	}

	public static Vector3 LerpWithType(LerpType type, Vector3 a, Vector3 b, float u)
	{
		float f = Ease(type, u);
		return a * (1f - f) + b * f;
	}

	public static float MoveTowards(float current, float target, float maxDelta)
	{
		if (Mathf.Abs(target - current) <= maxDelta)
			return target;
		return current + Mathf.Sign(target - current) * maxDelta;
	}

	public static int MoveTowards(int current, int target, int maxDelta)
	{
		long gap = (long)target - current;
		if (Math.Abs(gap) <= maxDelta)
			return target;
		return (int)(current + Math.Sign(gap) * (long)maxDelta);
	}

	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
	{
		Vector3 gap = target - current;
		float distance = gap.magnitude;
		if (distance <= maxDelta || distance == 0f)
			return target;
		return current + gap / distance * maxDelta;
	}

	/// <summary>A uniform pick; nothing to pick from gives an empty string.</summary>
	public static string ChooseRandom(string[] choices)
	{
		if (choices == null || choices.Length == 0)
			return string.Empty;
		return choices[UnityEngine.Random.Range(0, choices.Length)];
	}

	/// <summary>De Casteljau over all the points, t from 0 (first point) to 1 (last point).</summary>
	public static Vector3 Bezier(Vector3[] points, float t)
	{
		if (points == null || points.Length == 0)
			return Vector3.zero;
		Vector3[] p = (Vector3[])points.Clone();
		for (int n = p.Length - 1; n > 0; n--)
		{
			for (int i = 0; i < n; i++)
				p[i] = p[i] * (1f - t) + p[i + 1] * t;
		}
		return p[0];
	}

	public static bool IsInLayerMask(int layer, LayerMask mask)
	{
		return (mask.value & (1 << layer)) != 0;
	}

	/// <summary>Whole half-turns of |degrees| as a somersault count: 0, 1/2, 1, 1 1/2, 2 …</summary>
	public static string TurnCounterString(float degrees)
	{
		int halves = (int)(Mathf.Abs(degrees) / 180f);
		int whole = halves / 2;
		if (halves % 2 == 0)
			return whole.ToString();
		return whole == 0 ? "1/2" : whole + " 1/2";
	}

	public static bool IsTappingOrClicking()
	{
		if (Input.GetMouseButton(0))
			return true;
		foreach (Touch t in Input.touches)
		{
			if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				return true;
		}
		return false;
	}

	public static bool DidTapOrClickStart()
	{
		if (Input.GetMouseButtonDown(0))
			return true;
		foreach (Touch t in Input.touches)
		{
			if (t.phase == TouchPhase.Began)
				return true;
		}
		return false;
	}

	/// <summary>Screen pixels of the first touch, else of the mouse.</summary>
	public static Vector3 GetTapOrMousePosition()
	{
		if (Input.touchCount > 0)
			return Input.GetTouch(0).position;
		return Input.mousePosition;
	}

	/// <summary>The tap or mouse position divided by the screen height, so both axes share one scale.</summary>
	public static Vector3 GetNormalizedTapOrMousePosition()
	{
		return GetTapOrMousePosition() / Screen.height;
	}

	public static IEnumerator FadeTo(tk2dSprite sprite, float alpha, float seconds)
	{
		return Fade(sprite, () => sprite.color, c => sprite.color = c, alpha, seconds);
	}

	public static IEnumerator FadeTo(Renderer renderer, float alpha, float seconds)
	{
		return Fade(renderer, () => renderer.material.color, c => renderer.material.color = c, alpha, seconds);
	}

	/// <summary>Moves the alpha to the target over the time, ending exactly on it; stops if the target is destroyed.</summary>
	static IEnumerator Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float alpha, float seconds)
	{
		if (!target)
			yield break;
		float from = get().a;
		for (float t = 0f; t < seconds; t += Time.deltaTime)
		{
			Color c = get();
			c.a = Mathf.Lerp(from, alpha, t / seconds);
			set(c);
			yield return null;
			if (!target)
				yield break;
		}
		Color end = get();
		end.a = alpha;
		set(end);
	}

	/// <summary>Downloads an avatar into the renderer's texture; a failed download or a destroyed target leaves things as they were.</summary>
	public static IEnumerator LoadAvatarImage(string url, Renderer target)
	{
		if (string.IsNullOrEmpty(url))
			yield break;
		WWW www = new WWW(url);
		yield return www;
		if (!target || !string.IsNullOrEmpty(www.error))
			yield break;
		target.material.mainTexture = www.texture;
	}

	static InvokeRunner runner;

	/// <summary>Calls the function once after the delay (scaled time), from a hidden object that survives level loads.</summary>
	public static void Invoke(PlainFunction function, float delay)
	{
		if (!runner)
		{
			GameObject go = new GameObject("Utilities Invoke Runner");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<InvokeRunner>();
		}
		runner.StartCoroutine(CallLater(function, delay));
	}

	static IEnumerator CallLater(PlainFunction function, float delay)
	{
		yield return new WaitForSeconds(delay);
		function();
	}

	sealed class InvokeRunner : MonoBehaviour
	{
	}
}
