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

	/// <summary>Gives each empty public field of c that holds a GameObject, a Transform or a component a child object of the
	/// field's name (with that component; a mesh renderer for a renderer).</summary>
	protected static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(c) as UnityEngine.Object || t.IsAbstract || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			GameObject go = Make(f.Name, Vector3.zero, c.transform);
			f.SetValue(c, t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.AddComponent(t == typeof(Renderer) ? typeof(MeshRenderer) : t));
		}
	}

	/// <summary>A scene object whose unset public fields are filled (see Fill), as the scene would have wired them; setup runs before it wakes.</summary>
	protected static T Wired<T>(string name, Action<T> setup = null) where T : Component
	{
		return Build<T>(name, c =>
		{
			Fill(c);
			if (setup != null) setup(c);
		});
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
	/// 10, contracted 20, opened 30, crashed 40, victory 50, failure 60). The head's face (sprite "Head", with its
	/// "Victory" and "Failure" clips) and an "Arm" sprite turn oily.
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
		var face = head.AddComponent<tk2dAnimatedSprite>();
		face.anim.clips = Array.ConvertAll(new[] { "Victory", "Failure" }, clip => new tk2dSpriteAnimationClip
			{ name = clip, frames = new[] { new tk2dSpriteAnimationFrame { spriteId = face.GetSpriteIdByName("Head " + clip) } } });
		face.spriteId = face.GetSpriteIdByName("Head");
		head.AddComponent<ZombieHeadAnimations>();
		var arm = Make<tk2dSprite>("Arm", Vector3.zero, zombie.transform);
		arm.spriteId = arm.GetSpriteIdByName("Arm");
		foreach (tk2dSprite part in new[] { face, arm })
			part.gameObject.AddComponent<SpriteSwapToBecomeOily>();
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

	/// <summary>Pulling back (1.2, 1) from the platform at (-8, 9) throws the zombie at (3.6, 3) into the pool.</summary>
	protected static readonly Vector3 poolPull = new Vector3(1.2f, 1, 0);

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

	// ---- Menus: boot, the menu root with its boards, stages, agent pages, buttons ----
	protected static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Clears the plain statics the menus keep between scenes (a new run of the app).</summary>
	protected static void ResetMenuStatics()
	{
		SetStatic(typeof(Tickets), "_tickets", -1);
		SetStatic(typeof(Tickets), "_lastTicketTime", -1L);
		SetStatic(typeof(SplashScreen), "isShowing", false);
		SetStatic(typeof(CompetitionSequenceBase), "all", null);
		SetStatic(typeof(NewMenuController), "fuseInitialized", false);
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = null;
		LevelSelector.all = null;
		LevelSelector.playedAvailableAnimations = true;
		NewMenuController.comingFromGame = NewMenuController.displayPostgameBoardOnLaunch = NewMenuController.displayLevelUp = false;
		NewMenuController.displayPanelOnLaunch = NewMenuController.displaySequenceDictString = string.Empty;
		NewMenuController.displayXPAdded = NewMenuController.displayBiscuitsCollected = NewMenuController.displayBonusBiscuits = 0;
		AgentPageController.isShowing = AgentPageController.actionedAgentPage = AgentPageController.skippedAgentPage = false;
		AgentPageController.showStoryPage = AgentPageController.showDailyPage = AgentPageController.showRatingReminder = false;
		FuseConfig.fuseAvailable = false;
		Score.currentLevel = "Mine";
		FacebookLeaderboard.main = null;
		FacebookLeaderboard.isLoading = false;
	}

	// ---- achievements ----
	/// <summary>An achievement reported on an earlier run (signed in to Game Center, then signed out), none loaded back yet.</summary>
	protected static void EarnedOnAnEarlierRun(string achievement)
	{
		Score.AchievementsLoaded(null);
		GameCenter.SignedIn = true;
		AchievementManager.LogAchievement(achievement);
		GameCenter.SignedIn = false;
	}

	// ---- Facebook: signing in, the friends' page, the post-game board, a button press ----

	/// <summary>Opens a session with these friends (ids "2", "3", …; score -1: none posted) and the player's posted score, then
	/// loads the leaderboard afresh.</summary>
	protected static FacebookLeaderboard SignIn(int myScore, params (string name, int score, bool plays)[] friends)
	{
		FacebookService.SessionOpen = true;
		if (myScore >= 0) FacebookService.Scores[FacebookService.PlayerId] = myScore * 1000 + Score.level;
		for (int i = 0; i < friends.Length; i++)
		{
			FacebookService.AddFriend((i + 2).ToString(), friends[i].name, friends[i].plays);
			if (friends[i].score >= 0) FacebookService.Scores[(i + 2).ToString()] = friends[i].score * 1000 + 3;
		}
		FacebookLeaderboard.main = null;
		FacebookLeaderboard.isLoading = false;
		FacebookLeaderboard.Load();
		Engine.RunFrames(2);
		return FacebookLeaderboard.main;
	}

	/// <summary>The friends' page: a list with a row prefab (name, score and rank) and an invite row prefab.</summary>
	protected static FacebookPage MakeFriendsPage(Transform parent = null)
	{
		GameObject row = Engine.MakePrefab("Friend Row");
		foreach (string field in new[] { "Name", "Score", "Rank" }) Make<tk2dTextMesh>(field, Vector3.zero, row.transform);
		return Build<FacebookPage>("Friends Page", p =>
		{
			p.transform.parent = parent;
			var list = Make<FacebookFriendList>("List", Vector3.zero, p.transform);
			list.friendRowPrefab = row;
			list.inviteRowPrefab = Engine.MakePrefab("Invite Row");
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

	/// <summary>A button with a collider and a sprite at the position (local to the parent, if given), sending
	/// message (with parameter) to listener when pressed.</summary>
	protected static UIButton MakeButton(MonoBehaviour listener, string message, Vector3 position, Transform parent = null, string parameter = null, string name = null)
	{
		var button = Make<UIButton>(name ?? message + " Button", Vector3.zero, parent);
		button.transform.localPosition = position;
		button.gameObject.AddComponent<BoxCollider>();
		button.gameObject.AddComponent<tk2dSprite>();
		button.messageListener = listener;
		button.messageToSend = message;
		button.parameter = parameter;
		return button;
	}

	/// <summary>Presses and releases the mouse over the button, a frame each.</summary>
	protected static void Press(Component button)
	{
		Tap(Camera.main.WorldToScreenPoint(button.transform.position));
	}

	/// <summary>A board: slides by its offset, names its children as fields: a sprite for checkmarks, icons and marks, a sprite
	/// with its own hidden submenu for sticky-note backgrounds ("BG ..."), else a text mesh.</summary>
	protected static SubmenuController MakeBoard(string name, Transform parent, params string[] fields)
	{
		return MakeBoard(name, parent, true, fields);
	}

	protected static SubmenuController MakeBoard(string name, Transform parent, bool startsActive, params string[] fields)
	{
		GameObject go = Make(name, Vector3.zero, parent);
		go.transform.localPosition = Vector3.zero;
		go.active = false;
		var board = go.AddComponent<SubmenuController>();
		board.startsActive = startsActive;
		board.isPrimaryContainer = true;
		board.neverChangeActivationStateOnThese = new Transform[0];
		foreach (string field in fields)
			if (field.StartsWith("BG ")) Make<tk2dSprite>(field, Vector3.zero, go.transform).gameObject.AddComponent<SubmenuController>().startsActive = false;
			else if (field.StartsWith("Checkmark") || field.StartsWith("Icon") || field == "FailMark") Make<tk2dSprite>(field, Vector3.zero, go.transform);
			else Make<tk2dTextMesh>(field, Vector3.zero, go.transform);
		go.active = true;
		return board;
	}

	/// <summary>A speech bubble whose text is typed by a TextFieldTyper.</summary>
	protected static SpeachBubble MakeBubble(Transform parent)
	{
		GameObject go = Make("Speech Bubble", Vector3.zero, parent);
		go.AddComponent<AudioSource>();
		var bubble = go.AddComponent<SpeachBubble>();
		bubble.pointer = Make("Pointer", Vector3.zero, go.transform);
		GameObject text = Make("Bubble Text", Vector3.zero, go.transform);
		text.AddComponent<AudioSource>();
		text.AddComponent<tk2dTextMesh>();
		text.AddComponent<TextFieldTyper>().typingDelay = 0.05f;
		return bubble;
	}

	protected static PregameDialog Conversation(params string[] lines)
	{
		var dialog = new PregameDialog { type = DialogType.Conversation };
		dialog.statements.Clear();
		foreach (string line in lines) dialog.statements.Add(new DialogStatement { statementText = line });
		return dialog;
	}

	/// <summary>An agent page: a background, a speech bubble, and its right and left buttons at (3, -3) and (-3, -3).</summary>
	protected static AgentPage MakeAgentPage(AgentPageType type, Transform parent, params string[] lines)
	{
		GameObject go = Make(type + " Page", Vector3.zero, parent);
		var page = go.AddComponent<AgentPage>();
		page.type = type;
		page.dialogBeforeAction = Conversation(lines);
		page.dialogAfterAccept = Conversation("There you go.");
		page.speechBubblePositionHubo = page.speechBubblePositionAgent = go.transform;
		Make("Background", Vector3.zero, go.transform).AddComponent<BoxCollider>();
		MakeBubble(go.transform);
		foreach (string side in new[] { "ButtonRight", "ButtonLeft" })
			MakeButton(null, null, Vector3.zero, MakeBoard("Holder", Make(side, new Vector3(side == "ButtonRight" ? 3 : -3, -3, 0), go.transform).transform).transform, name: "Button");
		return page;
	}

	/// <summary>The menu scene's panning root with every board it switches (the friend post-game board in its board), the
	/// singletons it uses, a front menu at x 0, the map at x 20 and the store at x 40. Given the collection whose run just
	/// ended, the menu is as it comes back from that run: its boards show the collection and its current competition is loaded.</summary>
	protected static NewMenuController MakeMenu(SequenceCollection played = null)
	{
		MakeCamera();
		Make<SpinnyBoard3D>("Spinny Board");
		GameObject pages = Make("Agent Pages");
		pages.active = false;
		AgentPage story = MakeAgentPage(AgentPageType.STORY, pages.transform, "Welcome to the dive!");
		MakeAgentPage(AgentPageType.TICKET_REFILL, pages.transform, "Have some tickets on us.");
		pages.AddComponent<AgentPageController>();
		pages.active = true;
		Make<StoreManager>("Store Manager");
		Make<LoadingBlock>("Loading Block").Hide();
		GameObject root = Make("Menu Root");
		root.active = false;
		var menu = root.AddComponent<NewMenuController>();
		menu.gameStartAgentPage = story;
		typeof(NewMenuController).GetField("displayingSequenceCollection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, played);
		if (played) CompetitionSequenceBase.loadCompetitionUponLevelStarting = played.current.GetUniqueIdentifier();
		menu.frontMenu = Make("Front Menu", Vector3.zero, root.transform).transform;
		menu.levelMap = Make("Map", new Vector3(20, 0, 0), root.transform).transform;
		menu.storeMenu = Make("Store", new Vector3(40, 0, 0), root.transform).transform;
		foreach (FieldInfo f in typeof(NewMenuController).GetFields())
		{
			if (f.FieldType != typeof(SubmenuController)) continue;
			string[] fields = f.Name switch
			{
				"upperBoard" => new[] { "Field Level" },
				"levelPregameSubmenu" => new[] { "Field Opponent Name" },
				"rightSidePregameSubmenu" => new[] { "Field Competition Name", "Text Competition Requirements", "Field Competition Reward" },
				"rightSideNotHighEnoughLevelSubmenu" => new[] { "Field Level Required", "Field Bribe Cakes" },
				"facebookBeatFriendSubmenu" or "facebookHighScoreSubmenu" => new[] { "FB SubText" },
				_ => new string[0]
			};
			var board = MakeBoard(f.Name, menu.levelMap, f.Name.StartsWith("backGround") || f.Name.EndsWith("sButton") || f.Name == "upperBoard", fields);
			if (f.Name.StartsWith("rightSide")) board.gameObject.AddComponent<RightBoard>();
			if (f.Name == "facebookPostGameSubmenu") MakePostgameBoard(board.transform);
			f.SetValue(menu, board);
		}
		RightBoard right = menu.rightSidePregameSubmenu.GetComponent<RightBoard>();
		right.nextButton = MakeButton(menu, "PregamePlayButton", new Vector3(2, -2, 0), menu.rightSidePregameSubmenu.transform).gameObject;
		menu.playButton = right.nextButton.transform;
		Transform holder = Make("Dialog Holder", Vector3.zero, menu.rightSidePregameSubmenu.transform).transform;
		holder.localPosition = Vector3.zero;
		right.nextConversationButton = MakeButton(menu, "ConversationNextButton", new Vector3(-2, -2, 0), holder, name: "Next Dialog Button").gameObject;
		right.nextConversationButton.AddComponent<Animation>();
		menu.moonShine = Make<tk2dSprite>("Moonshine", Vector3.zero, root.transform);
		menu.screenDimmer = Make<MeshRenderer>("Dimmer", Vector3.zero, root.transform);
		menu.xpBar = Make<tk2dProgressBar>("XP Bar", Vector3.zero, root.transform);
		menu.xpAdded = Make<tk2dTextMesh>("XP Added", Vector3.zero, root.transform);
		menu.adsButton = Make("Ads Button", Vector3.zero, root.transform).transform;
		menu.friendModeIcon = Make("Friend Mode Icon", Vector3.zero, menu.levelMap);
		menu.speachBubble = MakeBubble(menu.levelMap);
		menu.myLoader = Make<LevelLoader>("Level Loader", Vector3.zero, root.transform);
		GameObject settings = Make("Settings", Vector3.zero, root.transform);
		settings.AddComponent<BoxCollider>().enabled = false;
		menu.settingsMenu = settings.AddComponent<SettingsPage>();
		menu.settingsMenu.menuBackground = Make("Settings Background", Vector3.zero, settings.transform);
		menu.settingsMenu.background = Make<MeshRenderer>("Settings Fade", Vector3.zero, settings.transform);
		menu.settingsMenu.background.material.color = Color.clear;
		menu.settingsMenu.scrollList = Make("Settings List", Vector3.zero, settings.transform).transform;
		menu.settingsMenu.menuContents = MakeBoard("Settings Contents", settings.transform, false);
		root.active = true;
		return menu;
	}

	/// <summary>A stage's collection of standard competitions, identified as "level.mode.index.".</summary>
	protected static SequenceCollection MakeCollection(string level, ModeType mode, int count = 1)
	{
		return MakeCollection<StandardCompetition>(level, mode, count);
	}

	protected static SequenceCollection MakeCollection<T>(string level, ModeType mode, int count = 1) where T : CompetitionSequenceBase
	{
		GameObject go = Make(level + " " + mode);
		var collection = go.AddComponent<SequenceCollection>();
		collection.myLevelName = level;
		collection.myLevelMode = collection.myLevelDisplayMode = mode.ToString();
		collection.levelMode = mode;
		collection.isDailyDive = mode == ModeType.Daily;
		collection.isFriendMode = mode == ModeType.FriendMode;
		collection.isTutorial = mode == ModeType.Tutorial;
		collection.sequences = new CompetitionSequenceBase[count];
		for (int i = 0; i < count; i++)
		{
			GameObject child = Make("Competition " + i, Vector3.zero, go.transform);
			child.active = false;
			collection.sequences[i] = child.AddComponent<T>();
			collection.sequences[i].sequence = new CompetitionSequence { allPlatforms = new CompetitionPlatform[0] };
		}
		foreach (CompetitionSequenceBase sequence in collection.sequences) sequence.gameObject.active = true;
		return collection;
	}

	/// <summary>A stage on the map: a button with its label, unlock icon, info box and shatter effect.</summary>
	protected static LevelSelector MakeStage(string name, SequenceCollection collection, Transform map, Vector3 localPosition)
	{
		GameObject go = Make(name, Vector3.zero, map);
		go.transform.localPosition = localPosition;
		go.active = false;
		go.AddComponent<AudioSource>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dSprite>();
		go.AddComponent<UIButton>();
		var stage = go.AddComponent<LevelSelector>();
		stage.myCompetitionInfo = collection;
		stage.labelText = Make<tk2dTextMesh>("Label", Vector3.zero, go.transform);
		stage.labelBackground = Make<tk2dSprite>("Label Background", Vector3.zero, go.transform);
		stage.unlockIcon = Make<tk2dSprite>("Unlock Icon", Vector3.zero, go.transform);
		stage.shatterParticles = Make<ParticleSystem>("Shatter", Vector3.zero, go.transform);
		GameObject box = Make("Info Box", Vector3.zero, go.transform);
		box.active = false;
		stage.mapInfoBox = box.AddComponent<MapInfoBox>();
		stage.mapInfoBox.arrowBounceAnimation = Make<Animation>("Arrow", Vector3.zero, box.transform).gameObject;
		Make<tk2dTextMesh>("Info Text", Vector3.zero, box.transform);
		box.active = true;
		go.active = true;
		return stage;
	}

	// ---- competitions: a level with its competition, the in-game menus, judges and the hand-back to the menu ----

	/// <summary>
	/// A level running a T: the dive scene's competition "Mine.Cup.0." replaced by a T of this mode, picked by the
	/// GameModeTester, with a platform per requirement jumping from "P0", "P1"; the in-game menu with its boards (fields named
	/// as the menus look them up), the play button "Play (play)", three judges with a clip for each score band and their
	/// signs; dialog, spotlight, spinning board, splash, agent pages and audio muter. The sequence starts on the second frame.
	/// </summary>
	protected static T BuildLevel<T>(ModeType mode, params ScoreRequirements[] requirements) where T : CompetitionSequenceBase
	{
		Dialog.AddStringsToDialogPool("");
		Dialog.GetStringFromPoolAndFlush();
		DiveScene dive = BuildDive(requirements[0]);
		GameObject entry = dive.competition.gameObject, zombie = dive.competition.zombiePrefab;
		entry.active = false;
		UnityEngine.Object.DestroyImmediate(dive.competition);
		T c = entry.AddComponent<T>();
		c.zombiePrefab = zombie;
		c.sequence.allPlatforms = new CompetitionPlatform[requirements.Length];
		for (int i = 0; i < requirements.Length; i++)
			c.sequence.allPlatforms[i] = new CompetitionPlatform { m_jumpFromName = "P" + i, allRequirements = new[] { requirements[i] }, randomDialogStrings = new string[0] };
		SequenceCollection collection = entry.transform.parent.GetComponent<SequenceCollection>();
		collection.levelMode = mode;
		collection.sequences = new CompetitionSequenceBase[] { c };
		entry.active = true;
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = null;
		Build<GameModeTester>("Game Mode Tester", g => g.testGameModeObj = c);

		InGameMenuController m = InGameMenuController.main;
		Transform t = m.transform;
		m.gameObject.AddComponent<AudioSource>();
		m.defaultScoreBoard = MakeBoard("Score Board", t, false, "Text Jump Success", "Field Judge Points", "Field Score", "Field Score Total", "Field Biscuits",
			"Checkmark Jump", "Checkmark SS", "Checkmark Angle", "Checkmark Extra", "Checkmark DiveIn", "BG Stickynote Total", "Field Stickynote Total");
		m.defaultGameOverBoard = MakeBoard("Game Over Board", t, false, "Field Bribe Text", "Field Biscuits Required", "FailMark");
		m.defaultVictoryBoard = MakeBoard("Victory Board", t, false, "Field Score Total", "Field Score Goal", "FailMark");
		m.defaultInfoBoard = MakeBoard("Info Board", t, false, "Field Bribe Text", "Field Fouls");
		m.defaultBribeAcceptedBoard = MakeBoard("Bribe Accepted Board", t, false);
		m.defaultBribeDeniedBoard = MakeBoard("Bribe Denied Board", t, false);
		m.pauseBoard = MakeBoard("Pause Board", t, false);
		m.bribeButton = MakeBoard("Bribe Button", t, false, "Field Biscuits Required");
		m.boostButton = MakeBoard("Boost Button", t, false, "Icon Boost");
		m.boostButton.alwaysStartTransitionsOver = true;
		m.playButton = MakeBoard("Play (play)", t, false);
		m.nonStandardBoards = new[] { MakeBoard("Board FB Leaderboard", t, false, "SubtotalText") };
		m.judgeHands = new[] { MakeBoard("Hand 1", t, false), MakeBoard("Hand 2", t, false), MakeBoard("Hand 3", t, false) };
		m.fieldsJudgeRatings = new[] { Make<tk2dTextMesh>("Rating 1", Vector3.zero, t), Make<tk2dTextMesh>("Rating 2", Vector3.zero, t), Make<tk2dTextMesh>("Rating 3", Vector3.zero, t) };
		m.bribeButtonClock = Tweens("Alarm Clock", t, "AlarmClockEvent", "AlarmClockEventReversed");
		Make<tk2dAnimatedSprite>("Clock Face", Vector3.zero, m.bribeButtonClock.transform);
		m.bribeButtonFreeBiscuits = Tweens("Free Biscuits", t, "GetFreeBiscuitsEvent", "GetFreeBiscuitsEventReversed");
		m.bribeButtonClockBellRight = Tweens("Bell Right", t, "AlarmClockBellRight");
		m.bribeButtonClockBellLeft = Tweens("Bell Left", t, "AlarmClockBellLeft");
		m.closeStoreButton = Make("Close Store", Vector3.zero, t);
		m.closeStoreButton.AddComponent<BoxCollider>();
		m.friendWinStreakField = Make("Win Streak Field", Vector3.zero, t);
		m.friendWinStreakField.AddComponent<Animation>();
		m.stickynoteBreakPrefab = Engine.MakePrefab("Sticky Note Break");
		m.idealTrajectoryLaunchPath = Make<LaunchPath>("Launch Path Ideal Trajectory");
		m.scoreNeedleMaximumAngle = 262;
		Fill(m);
		m.spriteNewBestScore = null;
		foreach (FieldInfo f in typeof(InGameMenuController).GetFields())
			if (f.Name.StartsWith("_cached")) f.SetValue(m, null);
		m.enabled = true;

		for (int i = 0; i < 3; i++)
			Build<JudgeAnimationControl>("Judge " + (i + 1), j =>
			{
				j.myIndex = i;
				j.judgeHead = j.gameObject.AddComponent<Animation>();
				foreach (string band in new[] { "LowScore", "MidScore", "GoodScore", "HighScore" }) j.judgeHead.AddClip(Assets.AnimationClip(band, 0.1f), band);
				j.judgeBody = Make<Animation>("Body", Vector3.zero, j.transform);
				j.judgeHeadSpriteAnim = Make<tk2dAnimatedSprite>("Face", Vector3.zero, j.transform);
			});
		Build<JudgeSignControl>("Judge Signs", s =>
		{
			s.signSubmenus = new[] { Make<SubmenuController>("Signs", Vector3.zero, s.transform) };
			s.baseTexts = new tk2dTextMesh[3];
			s.biscuitSprites = new tk2dSprite[3];
			for (int i = 0; i < 3; i++)
			{
				s.baseTexts[i] = Make<tk2dTextMesh>("Sign Word " + i, Vector3.zero, s.transform);
				s.biscuitSprites[i] = Make<tk2dSprite>("Sign Biscuit " + i, Vector3.zero, s.transform);
			}
			s.randomWantBiscuitsSigns = new[] { new SignData { automaticString = "Biscuits <> please" } };
			s.randomCongratsSigns = new[] { new SignData { automaticString = "Well done zombie" } };
			s.randomFailureSigns = new[] { new SignData { automaticString = "Not good enough" } };
		});
		Build<Dialog>("Dialog", d =>
		{
			d.backgrounds = Make("Bubble", Vector3.zero, d.transform);
			d.textMesh = Make<tk2dTextMesh>("Dialog Text", Vector3.zero, d.transform);
			d.guiCamera = Camera.main;
		});
		Build<SpotlightCircle>("Spotlight", s =>
		{
			s.spotlightMat = new Material((Shader)null);
			s.matchOrthoCamera = Camera.main;
			s.matchCameraRotation = Camera.main.transform;
		});
		MakeSplash();
		Make<LoadingBlock>("Loading Block");
		Make<SpinnyBoard3D>("Spinny Board");
		Make<AudioMuter>("Audio Muter");
		Make<AgentPageController>("Agent Pages");
		return c;
	}

	/// <summary>The splash screen under its root (kept across level loads): a loading-text board and a clear cover.</summary>
	protected static SplashScreen MakeSplash()
	{
		return Build<SplashScreen>("Splash", s =>
		{
			s.transform.parent = Make("Splash Root").transform;
			s.loadingText = MakeBoard("Loading Text", s.transform);
			s.background = Make<MeshRenderer>("Cover", Vector3.zero, s.transform);
			s.background.material.color = Color.clear;
		});
	}

	/// <summary>An object holding named tween events, as the bribe button's clock, bells and free-biscuits sign do.</summary>
	protected static GameObject Tweens(string name, Transform parent, params string[] events)
	{
		GameObject go = Make(name, Vector3.zero, parent);
		foreach (string e in events)
		{
			iTweenEvent tween = go.AddComponent<iTweenEvent>();
			tween.tweenName = e;
			tween.type = iTweenEvent.TweenType.RotateBy;
		}
		return go;
	}

	/// <summary>The text a board's (or a row's) field shows.</summary>
	protected static string Text(Component board, string field)
	{
		return board.transform.Find(field).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>Runs until the zombie waits on its platform with its jump begun and any dialog has come up.</summary>
	protected static ZombieControl WaitToAim()
	{
		Assert.True(Engine.RunUntil(() => ZombieControl.main && ZombieControl.main.canBeLaunched && InGameMenuController.main.ingameButtonsEnabled));
		Engine.RunSeconds(0.3f);
		return ZombieControl.main;
	}

	/// <summary>A tap at a screen point, by default away from the zombie and the buttons, a frame each for press and release.</summary>
	protected static void Tap(Vector2? at = null)
	{
		Controls.PressMouse(at ?? new Vector2(4, 4));
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
	}

	/// <summary>When the zombie can be aimed, taps away any dialog, then ends the dive in the oil as OilContainer does, after
	/// turning this many degrees clockwise in flight: none passes a dive needing no spin, 200 fails it (half the points).</summary>
	protected static void Dive(float turned = 0)
	{
		ZombieControl z = WaitToAim();
		Tap();
		z.canBeLaunched = false;
		z.isInFlight = true;
		z.totalClockwiseRotation = turned;
		z.LandInOil(z.transform.position);
	}

	/// <summary>
	/// A friend-mode level: BuildLevel's, signed in to Facebook with this previous best and two friends who play (Ann 30,000,
	/// Bob 5,000), the friends' page (rows of name, score and rank) on the leaderboard board, the tutorial hints the friend
	/// dive hides and the win-streak meter with its lights (sprites named by streak value, player level and percentage).
	/// </summary>
	protected static FriendModeCompetition BuildFriendLevel(int previousBest, params ScoreRequirements[] requirements)
	{
		SignIn(previousBest, ("Ann Smith", 30000, true), ("Bob Jones", 5000, true));
		FriendModeCompetition c = BuildLevel<FriendModeCompetition>(ModeType.Friend, requirements);
		MakeFriendsPage(InGameMenuController.main.nonStandardBoards[0].transform);
		Make<SubmenuController>("TutorialTapHere");
		Make("TutorialDragHere");
		Build<FriendModeWinStreak>("Win Streak", w =>
		{
			w.gameObject.AddComponent<AudioSource>();
			Func<string, int[], GameObject> lights = (name, levels) =>
			{
				GameObject go = Make(name, Vector3.zero, w.transform);
				foreach (int level in levels) Make<tk2dSprite>(level.ToString(), Vector3.zero, go.transform);
				return go;
			};
			int[] streaks = { 2, 4, 6, 8, 10, 12, 15 };
			w.greenLights = lights("Green", streaks);
			w.redLights = lights("Red", streaks);
			w.percentages = lights("Percentages", streaks);
			w.neutralLights = lights("Neutral", new[] { 0, 5, 9, 17, 32, 50 });
		});
		return c;
	}

	// ---- back from a level: the postgame, level-up, daily dive, agent pages and settings on the menu that loads ----

	/// <summary>
	/// The loop between the menu and the level "Mine", started in the level with the splash that persists: level 2 "Main Menu" is
	/// MakeMenu's with the audio muter, the stages, the postgame board (reward, cake reward and result texts, pass/fail icon; Next,
	/// Rate and Restart buttons) and what menuScene adds; level 3 "Mine" holds the stages (their competitions held: HandBack ends
	/// them), the audio muter and the agent pages.
	/// </summary>
	protected static void MenuAndLevel(Action stages, Action<NewMenuController> menuScene = null)
	{
		Engine.RegisterLevel(2, "Main Menu", () =>
		{
			NewMenuController menu = MakeMenu();
			Make<AudioMuter>("Audio Muter");
			stages();
			SubmenuController board = SwapBoard(menu, "rightSidePostgameSubmenu", "Field Competition Reward", "Field Competition Cake Reward", "Text Competition Result", "Icon Pass/Fail");
			board.gameObject.AddComponent<RightBoard>();
			MakeButton(menu, "PostgameNextButton", new Vector3(2, -2, 0), board.transform, name: "Next Button");
			MakeButton(menu, "RateButton", new Vector3(0, -2, 0), board.transform, name: "Rate Button");
			MakeButton(menu, "PostgameNextButton", new Vector3(-2, -2, 0), board.transform, name: "Restart Button");
			board.gameObject.SetActiveRecursively(false);
			if (menuScene != null) menuScene(menu);
		});
		Engine.RegisterLevel(3, "Mine", () =>
		{
			stages();
			foreach (CompetitionSequenceBase c in UnityEngine.Object.FindObjectsOfType(typeof(CompetitionSequenceBase))) c.enabled = false;
			Make<AudioMuter>("Audio Muter");
			Make<AgentPageController>("Agent Pages");
		});
		Build<SplashScreen>("Splash", s =>
		{
			s.transform.parent = Make("Splash Root").transform;
			s.loadingText = MakeBoard("Loading Text", s.transform);
			s.background = Make<MeshRenderer>("Splash Cover", Vector3.zero, s.transform);
		});
		Application.LoadLevel("Mine");
		Engine.RunFrames(1);
	}

	/// <summary>The competition played in the level ends as the competitions end it (a win completes it) and hands this result
	/// back; runs until the menu has loaded and opened its board.</summary>
	protected static NewMenuController HandBack(bool won, int biscuits)
	{
		CompetitionSequenceBase played = CompetitionSequenceBase.current;
		if (won) played.hasBeenCompleted = true;
		NewMenuController.DisplayPostgamePanelFromOtherScene(played, won, 1, biscuits);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu" && NewMenuController.main, 120));
		Engine.RunSeconds(1.5f);
		return NewMenuController.main;
	}

	/// <summary>Swaps the menu's board in the named field for a Board with these fields, centred on the map.</summary>
	protected static SubmenuController SwapBoard(NewMenuController menu, string field, params string[] fields)
	{
		FieldInfo f = typeof(NewMenuController).GetField(field);
		UnityEngine.Object.DestroyImmediate(((Component)f.GetValue(menu)).gameObject);
		SubmenuController board = MakeBoard(field, menu.levelMap, false, fields);
		f.SetValue(menu, board);
		return board;
	}

	/// <summary>Agent pages (MakeAgentPage's, saying "TYPE offer" then "Take it?") of these types under a controller of their own,
	/// which becomes the one the game asks.</summary>
	protected static AgentPageController AgentPages(params AgentPageType[] types)
	{
		return Build<AgentPageController>("Agent Pages", a => { foreach (AgentPageType t in types) MakeAgentPage(t, a.transform, t + " offer", "Take it?"); });
	}
}
