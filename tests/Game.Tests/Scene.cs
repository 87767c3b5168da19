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

	// ---- the dive: a platform over an oil pool, the zombie, and what watches it ----

	/// <summary>The parts of a dive scene that tests read.</summary>
	protected class DiveScene
	{
		public StandardCompetition competition;
		public LaunchPath path;
		public CameraFollower cameraFollower;
		public ZombieControl zombie { get { return ZombieControl.main; } }
	}

	/// <summary>
	/// A dive scene: the competition "Mine.Cup.0." (built disabled, so its sequence does not start)
	/// with platform "P0" at (-8, 8) over an oil pool at (0, -10), 10 wide; the menu controller, off,
	/// holds the launch path; camera and follower, wind, goals, spin meter and slow motion. The zombie
	/// prefab: a kinematic root body (the torso, 1 x 2) with the crash trigger, and a hinged head above
	/// it with its stump; each pose puts its own spring target on the neck hinge (default 0, crouched
	/// 10, contracted 20, opened 30, crashed 40, victory 50, failure 60).
	/// </summary>
	protected static DiveScene BuildDive(ScoreRequirements requirements)
	{
		var dive = new DiveScene();
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = "Mine.Cup.0.";
		Camera cam = MakeCamera();
		dive.cameraFollower = cam.gameObject.AddComponent<CameraFollower>();
		dive.cameraFollower.constraints = Make("Camera Bounds").AddComponent<BoxCollider>();
		dive.cameraFollower.constraints.size = new Vector3(200, 200, 200);
		dive.cameraFollower.constraints.isTrigger = true;
		Make<ModifyCameraForIPad>("Camera Rig");
		Make<Score>("Score");
		Make<Wind>("Wind");
		Make<SlowMotion>("Slow Motion").gameObject.AddComponent<Animation>();
		GameObject dot = Engine.MakePrefab("Dot");
		dot.AddComponent<tk2dSprite>();
		dive.path = Build<LaunchPath>("Launch Path", p => { p.dotPrefabs = new[] { dot }; p.dotCount = 8; });
		Build<InGameMenuController>("Menus", m =>
		{
			m.enabled = false;
			m.mainLaunchPath = dive.path;
			m.rotateHuboButton = Make<SubmenuController>("Rotate Button", Vector3.zero, m.transform);
			m.infoButton = Make<SubmenuController>("Info Button", Vector3.zero, m.transform);
			m.ingameButtons = new SubmenuController[0];
		});
		Build<SubmenuController>("Goals", s =>
		{
			s.isPrimaryContainer = true;
			s.neverChangeActivationStateOnThese = new Transform[0];
			Make<tk2dTextMesh>("Text Angle", Vector3.zero, s.transform);
			var goals = s.gameObject.AddComponent<GoalsSubmenu>();
			goals.diveTypeIcon = Make<tk2dSprite>("Dive Type", Vector3.zero, s.transform);
			goals.platformInfo = Make("Platform Info", Vector3.zero, s.transform);
			goals.angleIcon = Make("Angle Icon", Vector3.zero, s.transform).transform;
			goals.divePointsIconSmall = Make("Points Small", Vector3.zero, s.transform).transform;
			goals.divePointsIconLarge = Make("Points Large", Vector3.zero, s.transform).transform;
		});
		Build<LiveSpinMeter>("Spin Meter", m =>
		{
			m.mySubmenuController = m.gameObject.AddComponent<SubmenuController>();
			m.mySubmenuController.neverChangeActivationStateOnThese = new Transform[0];
			m.iconFWBW = Make<tk2dSprite>("Icon", Vector3.zero, m.transform);
			m.turnText = Make<tk2dTextMesh>("Turns", Vector3.zero, m.transform);
			m.displayingRequirements = requirements;
		});
		Build<OilContainer>("Oil", o =>
		{
			o.transform.position = new Vector3(0, -10, 0);
			o.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 2, 4);
			o.collider.isTrigger = true;
			o.defaultSplashForLayers = 1;
			o.allSpashes = new SplashParticleSettings[0];
			o.allSounds = new SplashSoundRange[0];
		});
		Build<StartPositions>("Start Positions", s =>
		{
			s.offsetFromBasePosition = Vector3.up;
			foreach (Vector3 at in new[] { new Vector3(-8, 8, 0), new Vector3(-8, 0, 0) })
			{
				var platform = Make<StartPosition>(at.y > 0 ? "P0" : "P1", at, s.transform);
				platform.enableAllSpawners = new ObstacleSpawner[0];
				platform.dialogTexts = new string[0];
			}
		});
		GameObject zombie = Engine.MakePrefab("Zombie");
		Rigidbody root = zombie.AddComponent<Rigidbody>();
		root.isKinematic = true;
		zombie.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		zombie.AddComponent<TriggerCrashAnimation>();
		GameObject head = Make("Head", new Vector3(0, 1.5f, 0), zombie.transform);
		head.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		var neck = head.AddComponent<AdjustRagdollHinge>();
		Func<float, HingeProperties> pose = target => new HingeProperties { springTargetPosition = target };
		neck.defaultProperties = pose(0); neck.defaultCrouchedProperties = pose(10); neck.contractedProperties = pose(20);
		neck.openedProperties = pose(30); neck.crashedProperties = pose(40); neck.victoryProperties = pose(50); neck.failureProperties = pose(60);
		head.AddComponent<StumpGraphics>().watchJoint = neck.hingeJoint;
		var control = zombie.AddComponent<ZombieControl>();
		control.body = control.centerPointForAngleCalculation = control.dragStartsFrom = zombie.transform;
		control.head = head.transform;
		control.launchBody = root;
		var cup = Make<SequenceCollection>("Mine");
		cup.levelMode = ModeType.Cup;
		cup.myLevelMode = "Cup";
		GameObject entry = Make("Cup 0", Vector3.zero, cup.transform);
		entry.active = false;
		dive.competition = entry.AddComponent<StandardCompetition>();
		dive.competition.enabled = false;
		dive.competition.zombiePrefab = zombie;
		dive.competition.sequence = new CompetitionSequence { allPlatforms = new[] { new CompetitionPlatform
			{ m_jumpFromName = "P0", allRequirements = new[] { requirements }, randomDialogStrings = new string[0] } } };
		cup.sequences = new CompetitionSequenceBase[] { dive.competition };
		entry.active = true;
		return dive;
	}

	/// <summary>A dive scene whose zombie stands on P0 with its jump begun, as the competition begins it.</summary>
	protected static DiveScene BeginDive(ScoreRequirements requirements)
	{
		DiveScene dive = BuildDive(requirements);
		Engine.RunFrames(1);
		dive.competition.ResetPlatform();
		dive.competition.BeginJump(requirements);
		Engine.RunFrames(1);
		return dive;
	}

	/// <summary>Presses on the zombie, pulls back by a world offset and lets go, a frame each.</summary>
	protected static void DragAndRelease(Vector3 pull)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(ZombieControl.main.dragStartsFrom.position);
		Vector3 to = Camera.main.WorldToScreenPoint(ZombieControl.main.dragStartsFrom.position - pull);
		Controls.PressMouse(from);
		Engine.RunFrames(1);
		Controls.MoveMouse(to);
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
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
