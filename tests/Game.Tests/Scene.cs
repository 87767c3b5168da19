// Shared scene-building for the tests: each test starts from an empty engine and builds the few
// GameObjects its job needs, as a scene would join them.
using System;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		Engine.Reset();
	}

	protected static GameObject Make(string name, Vector3 position = default(Vector3), Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	protected static T Make<T>(string name, Vector3 position = default(Vector3), Transform parent = null) where T : Component
	{
		return Make(name, position, parent).AddComponent<T>();
	}

	/// <summary>A scene object built inactive, so its fields can be set before Awake, then switched on.</summary>
	protected static T Build<T>(string name, Action<T> setup) where T : Component
	{
		var go = new GameObject(name);
		go.active = false;
		T c = go.AddComponent<T>();
		setup(c);
		go.active = true;
		return c;
	}

	/// <summary>An orthographic main camera at z = -10 looking at the origin.</summary>
	protected static Camera MakeCamera(float size = 5f)
	{
		GameObject go = Make("Main Camera", new Vector3(0, 0, -10));
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = size;
		return cam;
	}

	protected static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	protected static void AssertNoErrors()
	{
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	// ---- store, purchases, ads, achievements, notifications ----
	/// <summary>A scene object whose unset public component and GameObject fields each get a plain new
	/// object, as the scene would have wired them; setup runs before it wakes.</summary>
	protected static T Wired<T>(string name, Action<T> setup = null) where T : Component
	{
		return Build<T>(name, c =>
		{
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.GetValue(c) != null || f.FieldType.IsAbstract) continue;
				else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Make(f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, Make(f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(c, Make(f.Name).AddComponent(f.FieldType));
			if (setup != null) setup(c);
		});
	}

	/// <summary>The main menu with its store, as the menu scene joins them.</summary>
	protected static StoreManager MakeMenuWithStore()
	{
		if (!Camera.main) MakeCamera();
		if (!SpinnyBoard3D.main) Make<SpinnyBoard3D>("Spinny Board");
		if (!LoadingBlock.main) Make<LoadingBlock>("Loading Block").Hide();
		StoreManager store = StoreManager.main ? StoreManager.main : Make<StoreManager>("Store");
		Wired<NewMenuController>("Menu", m => m.buttonBuyBiscuits.enabled = false);
		return store;
	}

	protected static UIButton MakeButton(Vector3 at, MonoBehaviour listener, string message, string parameter = null)
	{
		GameObject go = Make("Button " + message, at);
		go.AddComponent<BoxCollider>();
		UIButton b = go.AddComponent<UIButton>();
		b.messageListener = listener;
		b.messageToSend = message;
		b.parameter = parameter;
		return b;
	}

	/// <summary>The player taps the button and lets go.</summary>
	protected static void Tap(UIButton button)
	{
		Controls.PressMouse(Camera.main.WorldToScreenPoint(button.transform.position));
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
	}
}
