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

	/// <summary>Presses the mouse over a button's collider for a frame, then releases it.</summary>
	protected static void Tap(Component button)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(button.transform.position);
		Controls.PressMouse(new Vector2(p.x, p.y));
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
	}

	protected static UIButton MakeButton(string name, Vector3 localPosition, Transform parent, MonoBehaviour listener, string message)
	{
		var button = Make<UIButton>(name, Vector3.zero, parent);
		button.transform.localPosition = localPosition;
		button.gameObject.AddComponent<BoxCollider>();
		button.gameObject.AddComponent<tk2dSprite>();
		button.messageListener = listener;
		button.messageToSend = message;
		return button;
	}

	/// <summary>A board: slides by its offset, names its text children as fields.</summary>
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
		foreach (string field in fields) Make<tk2dTextMesh>(field, Vector3.zero, go.transform);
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
			MakeButton("Button", Vector3.zero, MakeBoard("Holder", Make(side, new Vector3(side == "ButtonRight" ? 3 : -3, -3, 0), go.transform).transform).transform, null, null);
		return page;
	}

	/// <summary>The menu scene's panning root with every board it switches, the singletons it uses, a
	/// front menu at x 0, the map at x 20 and the store at x 40.</summary>
	protected static NewMenuController MakeMenu()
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
		GameObject root = Make("Menu Root");
		root.active = false;
		var menu = root.AddComponent<NewMenuController>();
		menu.gameStartAgentPage = story;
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
				_ => new string[0]
			};
			var board = MakeBoard(f.Name, menu.levelMap, f.Name.StartsWith("backGround") || f.Name.EndsWith("sButton") || f.Name == "upperBoard", fields);
			if (f.Name.StartsWith("rightSide")) board.gameObject.AddComponent<RightBoard>();
			f.SetValue(menu, board);
		}
		RightBoard right = menu.rightSidePregameSubmenu.GetComponent<RightBoard>();
		right.nextButton = MakeButton("Play Button", new Vector3(2, -2, 0), menu.rightSidePregameSubmenu.transform, menu, "PregamePlayButton").gameObject;
		menu.playButton = right.nextButton.transform;
		Transform holder = Make("Dialog Holder", Vector3.zero, menu.rightSidePregameSubmenu.transform).transform;
		holder.localPosition = Vector3.zero;
		right.nextConversationButton = MakeButton("Next Dialog Button", new Vector3(-2, -2, 0), holder, menu, "ConversationNextButton").gameObject;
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
}
