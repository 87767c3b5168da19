/*
 * Checks sound and text components in a running scene by stepping the engine clock and sampling
 * their state. Several tests start a dive with anyDive's requirements and launch the diver with
 * DragAndRelease. They then watch the crowd volume, the wind sources, the aiming-arc marker or the
 * end of the flight. Others time components on their own: random crowd clips, a counting ticker,
 * animated ellipses, a delayed highlight and random animation starts. The rest check labels and
 * icons driven by stored mode and achievement state, and a debug stats drawer.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class SoundAndTextTests : SceneTest
{
	/// <summary>
	/// Dive requirements with no spin and 20 judge points, shared by every test that starts a dive.
	/// </summary>
	static readonly ScoreRequirements anyDive = new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 20 };

	public SoundAndTextTests()
	{
		// Several tests add an AgentPageController, so its static showing flag is cleared before
		// each test.
		AgentPageController.isShowing = false;
	}

	[Fact]
	public void CrowdSoundsSwellOnThePlatformAndInFlight()
	{
		BeginDive(anyDive);
		Make<AgentPageController>("Agent Pages");
		CrowdSounds crowd = Build<CrowdSounds>("Crowd", c =>
		{
			c.volumeAtOtherTimes = 0.1f; c.volumeWhenOnPlatform = 0.5f; c.volumeDuringJump = 1f;
			// The source starts at the 0.1 resting level. On the platform it moves toward 0.5, so
			// it is expected at 0.25–0.35 after 0.2 s and at exactly 0.5 by 1.2 s.
			c.audio.volume = 0.1f;
		});
		Engine.RunSeconds(0.2f);
		Assert.InRange(crowd.audio.volume, 0.25f, 0.35f);
		Engine.RunSeconds(1f);
		Assert.Equal(0.5f, crowd.audio.volume);
		// Launching puts the diver in flight, where the volume climbs toward 1.
		DragAndRelease(poolPull);
		Engine.RunSeconds(0.5f);
		Assert.True(ZombieControl.main.isInFlight);
		Assert.InRange(crowd.audio.volume, 0.95f, 1f);
		AssertNoErrors();
	}

	[Fact]
	public void WindSoundsFollowTheDiversSpeedInFlightAndFadeAfterwards()
	{
		BeginDive(anyDive);
		Make<AgentPageController>("Agent Pages");
		// Two speed bands. Breeze covers speeds 0–10 with its volume rising from 0.2 to 1, and
		// Gale covers 10–100.
		WindSounds wind = Build<WindSounds>("Wind Sounds", w => w.allSounds = new[]
		{
			new WindSoundRange { clip = Assets.AudioClip("Breeze", 3), minSpeed = 0, maxSpeed = 10, clipVolumeAtMin = 0.2f, clipVolumeAtMax = 1 },
			new WindSoundRange { clip = Assets.AudioClip("Gale", 3), minSpeed = 10, maxSpeed = 100 },
		});
		Engine.RunSeconds(1f); // new sources start at full volume and fade out
		// Each range gets its own child source, in allSounds order, named after its clip.
		AudioSource breeze = wind.transform.GetChild(0).audio, gale = wind.transform.GetChild(1).audio;
		Assert.Equal("Wind Sound (Gale)", gale.name);
		Assert.False(breeze.isPlaying || gale.isPlaying);
		DragAndRelease(poolPull);
		Engine.RunSeconds(0.8f);
		float speed = ZombieControl.main.rigidbody.velocity.magnitude;
		Assert.True(breeze.isPlaying && breeze.loop);
		// Breeze volume follows the speed inside its band. At speed 5 it is Lerp(0.2, 1, 0.5) =
		// 0.6, checked within ±0.05.
		Assert.InRange(breeze.volume, Mathf.Lerp(0.2f, 1, speed / 10) - 0.05f, Mathf.Lerp(0.2f, 1, speed / 10) + 0.05f);
		Assert.False(gale.isPlaying);
		// Waits up to 300 frames for the flight to end. Within one more second Breeze fades to 0
		// and stops.
		Assert.True(Engine.RunUntil(() => !ZombieControl.main.isInFlight, 300));
		Engine.RunSeconds(1f);
		Assert.Equal(0f, breeze.volume);
		Assert.False(breeze.isPlaying);
		AssertNoErrors();
	}

	[Fact]
	public void PlayRandomSoundsPlaysItsClipsAtRandomAfterTheirDelay()
	{
		Make<AgentPageController>("Agent Pages");
		// Cheer lasts 0.25 s (15 frames at 60 fps) and Boo lasts 1 s (60 frames).
		PlayRandomSounds crowd = Build<PlayRandomSounds>("Murmurs", p => p.allClips = new[] { Assets.AudioClip("Cheer", 0.25f), Assets.AudioClip("Boo", 1f) });
		var spells = new List<int>();
		var gaps = new List<int>();
		int run = 0;
		bool was = false;
		// Samples 40 s of frames and splits them into runs of playing (spells) and silence (gaps).
		// A run is recorded when the state changes.
		for (int frame = 0; frame < 60 * 40; frame++)
		{
			Engine.RunFrames(1);
			bool playing = crowd.audio.isPlaying;
			if (playing != was && run > 0) (was ? spells : gaps).Add(run);
			run = playing == was ? run + 1 : 1;
			was = playing;
		}
		Assert.Contains(15, spells);
		Assert.Contains(60, spells);
		Assert.All(spells, s => Assert.True(s == 15 || s == 60));
		// The first gap is the wait before any clip and is dropped. Every later gap must be 2–4 s,
		// with one frame of slack on each side (119–241 frames).
		gaps.RemoveAt(0);
		Assert.All(gaps, g => Assert.InRange(g, 2 * 60 - 1, 4 * 60 + 1));
		AssertNoErrors();
	}

	[Fact]
	public void TextFieldTickerCountsUpToItsTargetWithItsSounds()
	{
		tk2dTextMesh text = Make<tk2dTextMesh>("Biscuits");
		TextFieldTicker ticker = text.gameObject.AddComponent<TextFieldTicker>();
		ticker.suffix = " pts";
		ticker.repeatingSoundOnChange = Assets.AudioClip("Tick", 0.1f);
		ticker.endingSoundOnChange = Assets.AudioClip("Ding", 0.5f);
		ticker.targetValue = 100;
		// The first target is shown in full after one frame.
		Engine.RunFrames(1);
		Assert.Equal("100 pts", text.text);
		// Raising the target makes the counter step up over frames, capped at the target: 1,100,
		// 1,300, 1,500, then 1,600.
		ticker.targetValue = 1600;
		var shown = new List<string>();
		for (int i = 0; i < 4; i++)
		{
			Engine.RunFrames(1);
			shown.Add(text.text);
		}
		Assert.Equal(new[] { "1,100 pts", "1,300 pts", "1,500 pts", "1,600 pts" }, shown);
		// While counting, the looping tick clip plays. One frame after reaching the target, the
		// non-looping ding replaces it.
		Assert.Equal("Tick", ticker.audio.clip.name);
		Assert.True(ticker.audio.loop);
		Engine.RunFrames(1);
		Assert.Equal("Ding", ticker.audio.clip.name);
		Assert.True(ticker.audio.isPlaying && !ticker.audio.loop);
		AssertNoErrors();
	}

	[Fact]
	public void AnimateEllipsesAddsADotEveryHalfSecond()
	{
		tk2dTextMesh text = Make<tk2dTextMesh>("Loading Text");
		text.text = "Loading";
		text.gameObject.AddComponent<AnimateEllipses>();
		var shown = new List<string>();
		// Every 0.5 s adds a dot, up to three. After that the text returns to the bare word and
		// starts over.
		for (int i = 0; i < 5; i++)
		{
			Engine.RunSeconds(0.5f);
			shown.Add(text.text);
		}
		Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading", "Loading." }, shown);
		AssertNoErrors();
	}

	[Fact]
	public void BiscuitRewardHighlightTextTurnsRedWhenTheBiscuitBakerIsOn()
	{
		Score.hasBiscuitBaker = true;
		var reward = Make<BiscuitRewardHighlightText>("Reward");
		tk2dTextMesh text = Make<tk2dTextMesh>("Amount", Vector3.zero, reward.transform);
		// The red highlight appears between 0.9 s and 1.1 s after the component starts.
		Engine.RunSeconds(0.9f);
		Assert.NotEqual(Color.red, text.color);
		Engine.RunSeconds(0.2f);
		Assert.Equal(Color.red, text.color);
		AssertNoErrors();
	}

	[Fact]
	public void DelayAnimationRandomlyStartsItsAnimationAfterARandomWait()
	{
		var torches = new List<Animation>();
		// Two torches share a 0.5 s minimum delay, but each picks its own random wait.
		for (int i = 0; i < 2; i++)
			torches.Add(Build<Animation>("Torch", a =>
			{
				a.clip = Assets.AnimationClip("Flicker", 5);
				a.gameObject.AddComponent<DelayAnimationRandomly>().minDelay = 0.5f;
			}));
		var starts = new float[2];
		Engine.RunFrames(1);
		Assert.False(torches[0].isPlaying || torches[1].isPlaying);
		// Records the time each torch first plays, waiting up to 120 frames for both.
		Assert.True(Engine.RunUntil(() =>
		{
			for (int i = 0; i < 2; i++)
				if (starts[i] == 0 && torches[i].isPlaying) starts[i] = Time.time;
			return starts[0] > 0 && starts[1] > 0;
		}, 120));
		// Both start between 0.5 s and about 1.05 s, at different times. Each delay component then
		// removes itself.
		Assert.All(starts, t => Assert.InRange(t, 0.5f, 1.05f));
		Assert.NotEqual(starts[0], starts[1]);
		Assert.All(torches, t => Assert.Null(t.GetComponent<DelayAnimationRandomly>()));
		AssertNoErrors();
	}

	[Fact]
	public void SetPositionAlongLaunchPathRidesTheAimingArcAndParksWhenItHides()
	{
		DiveScene dive = BeginDive(anyDive);
		var marker = Make<SetPositionAlongLaunchPath>("Aim Marker");
		marker.useThisPath = dive.path;
		marker.setPosition = true;
		Engine.RunFrames(1);
		// While no path is shown, the marker is parked at y = -1000.
		Assert.Equal(new Vector3(0, -1000, 0), marker.transform.position);
		Vector3 from = Camera.main.WorldToScreenPoint(ZombieControl.main.dragStartsFrom.position);
		Controls.PressMouse(from);
		Engine.RunFrames(1);
		// Holding the drag keeps the launch path visible.
		Controls.MoveMouse(Camera.main.WorldToScreenPoint(ZombieControl.main.dragStartsFrom.position - poolPull));
		for (int i = 0; i < 20; i++)
		{
			Engine.RunFrames(2);
			Assert.True(dive.path.showingPath);
			// The marker rides the path at t = Lerp(1, 2, 0.5·sin(2·time) + 0.5), so t swings
			// between 1 and 2. At sin = 0, t = 1.5.
			float t = Mathf.Lerp(1, 2, 0.5f * Mathf.Sin(Time.time * 2) + 0.5f);
			Assert.InRange((marker.transform.position - dive.path.CalculateFor(t)).magnitude, 0, 1e-4f);
		}
		// Releasing hides the path, and the marker parks again.
		Controls.ReleaseMouse();
		Engine.RunFrames(2);
		Assert.Equal(new Vector3(0, -1000, 0), marker.transform.position);
		AssertNoErrors();
	}

	[Fact]
	public void NewModeLabelsShowOnceTheirModeOpensAndRemoveThemselvesOnceItWasPlayed()
	{
		Build<SequenceCollection>("Friend Events", c => { c.levelMode = ModeType.FriendMode; c.sequences = new CompetitionSequenceBase[0]; });
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial);
		// A completed tutorial collection that unlocks the friend dive makes both modes new, and
		// neither has been played yet.
		tutorial.current.unlockFriendDive = tutorial.current.hasBeenCompleted = true;
		var friendLabel = Make<SpechialLableForIcons>("Friend New");
		GameObject friendText = Make("Text", Vector3.zero, friendLabel.transform);
		var tutorialLabel = Make<TutorialSpecialLable>("Tutorial New");
		Engine.RunFrames(2);
		Assert.True(friendLabel && tutorialLabel);
		Assert.True(tutorialLabel.gameObject.active);
		// The friend label's text starts hidden and shows within 10 seconds.
		Assert.False(friendText.active);
		Engine.RunSeconds(10);
		Assert.True(friendText.active);
		// Once both modes are marked played, newly made labels destroy themselves within two
		// frames.
		SequenceCollection.SetModePlayed(ModeType.FriendMode);
		SequenceCollection.SetModePlayed(ModeType.Tutorial);
		friendLabel = Make<SpechialLableForIcons>("Friend New");
		tutorialLabel = Make<TutorialSpecialLable>("Tutorial New");
		Engine.RunFrames(2);
		Assert.False(friendLabel);
		Assert.False(tutorialLabel);
		AssertNoErrors();
	}

	[Fact]
	public void AchievementIconDropsItsLockOnceGameCenterLoadsTheAchievementAsDone()
	{
		// WaytoGo was earned on an earlier run and TopGun was not. Both icons stay locked until
		// Game Center loads the earned list.
		EarnedOnAnEarlierRun(Achievement.WaytoGo);
		AchievementIcon wayToGo = Wired<AchievementIcon>("Way to Go", a => a.achievementID = Achievement.WaytoGo);
		AchievementIcon topGun = Wired<AchievementIcon>("Top Gun", a => a.achievementID = Achievement.TopGun);
		Engine.RunFrames(1);
		Assert.True(wayToGo.lockIcon.enabled && topGun.lockIcon.enabled);
		// Authenticating with LoggedInToGameCenter as the callback loads the earned list, which
		// unlocks only WaytoGo.
		Social.localUser.Authenticate(Score.LoggedInToGameCenter);
		Engine.RunFrames(3);
		Assert.False(wayToGo.lockIcon.enabled);
		Assert.True(topGun.lockIcon.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void GraphicStatsCountsFramesPerSecondAndTogglesItsParts()
	{
		MakeCamera();
		GraphicStats stats = Wired<GraphicStats>("Stats", s => s.myDrawer.neverChangeActivationStateOnThese = new Transform[0]);
		Engine.RunSeconds(0.5f);
		Assert.False(stats.myDrawer.submenuActive);
		// The stats component sets the target frame rate to 60.
		Assert.Equal(60, Application.targetFrameRate);
		// The D key opens the drawer. At a steady 60 fps the current, low and high rates all read
		// 60.0.
		Controls.PressKey(KeyCode.D);
		Engine.RunSeconds(0.5f);
		Assert.True(stats.myDrawer.submenuActive);
		Assert.Equal("FPS: 60.0\nLow: 60.0\nHigh: 60.0\n", stats.fpsText.text);
		// The two buttons turn off the sky and the launch path and leave scape active.
		Press(MakeButton(stats, "ToggleSky", new Vector3(-2, 0, 0)));
		Press(MakeButton(stats, "ToggleLaunchPath", new Vector3(2, 0, 0)));
		Assert.False(stats.sky.active);
		Assert.False(stats.launchPath.active);
		Assert.True(stats.scape.active);
		AssertNoErrors();
	}
}
