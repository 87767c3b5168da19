// Stand-in for the iTween tweening library: each tween is an iTween component on the target that
// runs over frames in scaled time (Update), honouring the hash keys the game passes ("scale", "x",
// "y", "z", "time", "easetype", "oncomplete"), and sends oncomplete to the target when it ends.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeOutBounce, easeOutBack, easeOutElastic }

	iTweenEvent.TweenType type;
	Vector3 from, to;
	Quaternion startRotation;
	float time, elapsed;
	EaseType ease;
	string onComplete;
	bool stopped;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, iTweenEvent.TweenType.ScaleTo, args); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, iTweenEvent.TweenType.ScaleFrom, args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, iTweenEvent.TweenType.RotateBy, args); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, iTweenEvent.TweenType.PunchScale, Hash("amount", amount, "time", time)); }

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Halt();
	}

	/// <summary>Starts a tween; a running tween of the same property (scale or rotation) on the target gives way to it.</summary>
	internal static iTween Launch(GameObject target, iTweenEvent.TweenType type, Hashtable args)
	{
		args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		bool rotate = type == iTweenEvent.TweenType.RotateBy;
		foreach (iTween old in target.GetComponents<iTween>())
			if ((old.type == iTweenEvent.TweenType.RotateBy) == rotate) old.Halt();
		iTween tween = target.AddComponent<iTween>();
		Transform t = target.transform;
		tween.type = type;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.onComplete = args["oncomplete"] as string;
		object e = args["easetype"];
		// An easetype that is missing or is not one of this stub's five (a name such as
		// "easeInOutQuad" included) gives linear here, unlike iTween, which offers many more ease
		// types and defaults to easeOutExpo.
		if (e is EaseType) tween.ease = (EaseType)e;
		else if (!(e is string) || !Enum.TryParse((string)e, true, out tween.ease)) tween.ease = EaseType.linear;
		tween.startRotation = t.localRotation;
		switch (type)
		{
			case iTweenEvent.TweenType.ScaleTo: tween.from = t.localScale; tween.to = (Vector3)args["scale"]; break;
			case iTweenEvent.TweenType.ScaleFrom: tween.to = t.localScale; tween.from = t.localScale = (Vector3)args["scale"]; break;
			case iTweenEvent.TweenType.PunchScale: tween.from = t.localScale; tween.to = (Vector3)args["amount"]; break;
			default: tween.to = new Vector3(Number(args, "x"), Number(args, "y"), Number(args, "z")) * 360f; break;
		}
		return tween;
	}

	static float Number(Hashtable args, string key) { return args.Contains(key) ? Convert.ToSingle(args[key]) : 0f; }

	internal void Halt()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped) return;
		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		float e = Ease(ease, t);
		Transform tr = transform;
		if (type == iTweenEvent.TweenType.RotateBy) tr.localRotation = startRotation * Quaternion.Euler(to * e);
		else if (type == iTweenEvent.TweenType.PunchScale) tr.localScale = from + to * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t));
		else tr.localScale = from + (to - from) * e;
		if (t < 1f) return;
		Halt();
		if (onComplete != null) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Eased progress for t in 0..1; it may overshoot 1 on the way (spring, back, elastic) and ends at 1.</summary>
	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.spring: return 1f - (float)Math.Pow(1f - t, 2.2f) * Mathf.Cos(t * Mathf.PI * 2.5f);
			case EaseType.easeOutBack: { float u = t - 1f; return u * u * (2.70158f * u + 1.70158f) + 1f; }
			case EaseType.easeOutElastic: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t) * Mathf.Cos(t * Mathf.PI * 20f / 3f);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}
}
