// Stand-in for the iTween visual editor's event component: a named tween (its type and hash of
// values) kept on a GameObject; Play runs it on that object through iTween, Stop halts it.
using System;
using System.Collections;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public enum TweenType { ScaleTo, ScaleFrom, RotateBy, PunchScale }

	public string tweenName = "";
	public TweenType type;
	public Hashtable values = new Hashtable();
	iTween running;

	/// <summary>The event of that name on the object; throws, as the editor's does, when there is none.</summary>
	public static iTweenEvent GetEvent(GameObject obj, string name)
	{
		foreach (iTweenEvent e in obj.GetComponents<iTweenEvent>())
			if (e.tweenName == name) return e;
		throw new ArgumentException("No tween with the name '" + name + "' could be found on GameObject " + obj.name);
	}

	public void Play()
	{
		Stop();
		running = iTween.Launch(gameObject, type, values);
	}

	public void Stop()
	{
		if (running != null) running.Halt();
		running = null;
	}
}
