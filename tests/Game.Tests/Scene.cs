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

	// ---- Facebook: the menu's boards, the post-game board, a button press ----

	/// <summary>The menu as its boards need it (Start not run): every board hidden, a primary container with an "FB SubText" field,
	/// the post-game board in its board, the map, the speech bubble, the spinning board; the shown collection is the friend dive's.</summary>
	protected static NewMenuController MakeMenu()
	{
		if (!Camera.main) MakeCamera();
		Make<SpinnyBoard3D>("Spinny Board");
		var collection = Make<SequenceCollection>("Friend Events");
		collection.isFriendMode = true;
		// The friend dive just played, as the menu finds it when it comes back from the run.
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = Build<FriendModeCompetition>("Friend Dive", d =>
		{
			d.transform.parent = collection.transform;
			collection.sequences = new CompetitionSequenceBase[] { d };
		}).GetUniqueIdentifier();
		return Build<NewMenuController>("Menu", m =>
		{
			m.enabled = false;
			foreach (FieldInfo f in typeof(NewMenuController).GetFields())
			{
				if (f.FieldType != typeof(SubmenuController)) continue;
				f.SetValue(m, Build<SubmenuController>(f.Name, b =>
				{
					b.transform.parent = m.transform;
					b.isPrimaryContainer = true;
					b.startsActive = false;
					b.neverChangeActivationStateOnThese = new Transform[0];
					Make<tk2dTextMesh>("FB SubText", Vector3.zero, b.transform);
					if (f.Name == "facebookPostGameSubmenu") MakePostgameBoard(b.transform);
				}));
			}
			m.levelMap = Make("Map", Vector3.zero, m.transform).transform;
			m.speachBubble = Make<SpeachBubble>("Speech", Vector3.zero, m.transform);
			typeof(NewMenuController).GetField("displayingSequenceCollection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, collection);
		});
	}

	/// <summary>The friend post-game board: two comparison panes, four invite avatars and the next button, each a child of its field's name.</summary>
	protected static FacebookPostgameBoard MakePostgameBoard(Transform parent = null)
	{
		var board = Make<FacebookPostgameBoard>("FacebookPostgameBoard", Vector3.zero, parent);
		Fill(board);
		Fill(board.pane1);
		Fill(board.pane2);
		return board;
	}

	/// <summary>Gives each empty public field of c that holds a component a child object of the field's name with that component.</summary>
	protected static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
		{
			if (!typeof(Component).IsAssignableFrom(f.FieldType) || (Component)f.GetValue(c)) continue;
			f.SetValue(c, Make(f.Name, Vector3.zero, c.transform).AddComponent(f.FieldType == typeof(Renderer) ? typeof(MeshRenderer) : f.FieldType));
		}
	}

	/// <summary>A button at the position with a collider, sending message (with parameter) to listener when pressed.</summary>
	protected static UIButton MakeButton(MonoBehaviour listener, string message, Vector3 position, string parameter = null)
	{
		GameObject go = Make(message + " Button", position);
		go.AddComponent<BoxCollider>();
		UIButton button = go.AddComponent<UIButton>();
		button.messageListener = listener;
		button.messageToSend = message;
		button.parameter = parameter;
		return button;
	}

	/// <summary>Presses and releases the mouse over the button, a frame each.</summary>
	protected static void Press(UIButton button)
	{
		Controls.PressMouse(Camera.main.WorldToScreenPoint(button.transform.position));
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
	}
}
