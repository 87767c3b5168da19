/*
 * Plays whole dives in a live scene and checks what follows from them. Each test builds a dive
 * with BeginDive or BuildLevel, then drives it through mouse input (DragAndRelease or Controls)
 * and steps the engine by frames, by seconds or until a condition holds. It then asserts on the
 * zombie's flags and joints, on the competition's result and score data, on the meters and menus,
 * and on PlayerPrefs. Tests that loop over cases call Engine.Reset before each BeginDive, and
 * every test ends with AssertNoErrors.
 */
using System.Globalization;
using StandIn;
using UnityEngine;
using Xunit;

public class DiveTests : SceneTest
{
	/// <summary>
	/// Launches with the given pull, then steps the engine until the zombie is no longer in flight,
	/// with 300 as the limit. The dive fails if landing isn't reached, and the zombie is returned
	/// for the caller's own asserts.
	/// </summary>
	static ZombieControl Land(DiveScene dive, Vector3 pull)
	{
		DragAndRelease(pull);
		Assert.True(Engine.RunUntil(() => !dive.zombie.isInFlight, 300));
		return dive.zombie;
	}

	[Fact]
	public void ADragLaunchesTheZombieIntoTheOilAndAGoodDivePasses()
	{
		// With spinRequired 0 no rotation can fail the trick check, so only the judge points
		// matter.
		DiveScene dive = BeginDive(new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 20 });
		ZombieControl zombie = dive.zombie;
		// Exactly one zombie must exist, so the scene set-up did not spawn a second diver.
		Assert.Single(Object.FindObjectsOfType(typeof(ZombieControl)));
		Vector3 onPlatform = zombie.transform.position;
		// Before any drag the zombie must hold still on the platform for half a second.
		Engine.RunSeconds(0.5f);
		Assert.Equal(onPlatform, zombie.transform.position);
		DragAndRelease(poolPull);
		// Release alone launches: in-flight is set, relaunching is blocked and the aim path is
		// hidden, all before any frame is stepped.
		Assert.True(zombie.isInFlight && !zombie.canBeLaunched && !dive.path.showingPath);
		Assert.InRange((dive.competition.lastJumpTrajectory - new Vector3(3.6f, 3, 0)).magnitude, 0, 0.01f);
		// The head spring target tracks the pose: 0 on the platform, 30 in flight, 20 when tucked
		// and 40 after a crash.
		Assert.Equal(30, zombie.head.hingeJoint.spring.targetPosition);
		Assert.True(Engine.RunUntil(() => !zombie.isInFlight, 300));
		Assert.True(zombie.isLanded && !zombie.isCrashed);
		Assert.InRange(zombie.transform.position.x, -5, 5);
		Assert.True(dive.cameraFollower.transform.position.y < -5);
		Assert.Equal(JumpResult.JumpPassed, dive.competition.currentResult);
		Assert.Equal(10000, dive.competition.lastJumpScoreData.rawScore);
		// The saved high-score string begins with the name, the raw score and then 0.
		Assert.StartsWith("Mine:10000,0,", PlayerPrefs.GetString("High Scores"));
		// On a device whose decimal separator is a comma, the height still reads back whole.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under German formatting 12.5 prints as "12,5", so this save-and-load round trip only
		// returns 12.5 if both ends parse independently of culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Score.allHighScores["Mine"].jumpHeight = 12.5f;
			Score.SaveHighScores();
			Score.LoadHighScores();
			Assert.Equal(12.5f, Score.allHighScores["Mine"].jumpHeight);
		}
		finally { CultureInfo.CurrentCulture = culture; }
		AssertNoErrors();
	}

	[Fact]
	public void TheWrongEndFirstOrTooLittleSpinFailsByTrickAndAHardHitCrashes()
	{
		// The first letter of each case picks it: 'f' demands 180 degrees of spin, 'n' 360, and
		// 'i' demands none but adds a wall.
		foreach (string way in new[] { "feet first for a header", "no turn for a somersault", "into a wall" })
		{
			Engine.Reset();
			DiveScene dive = BeginDive(new ScoreRequirements { spinRequired = way[0] == 'f' ? 180 : way[0] == 'n' ? 360 : 0, requiredJudgePoints = 20 });
			bool wall = way[0] == 'i';
			if (wall)
				Make("Wall", new Vector3(-2, 4, 0)).AddComponent<BoxCollider>().size = new Vector3(1, 10, 1);
			ZombieControl zombie = Land(dive, poolPull);
			// A wall hit reports a collision failure, while the other two land cleanly but miss
			// their spin and fail by trick.
			Assert.Equal(wall ? JumpResult.JumpFailedByCollision : JumpResult.JumpFailedByTrick, dive.competition.currentResult);
			Assert.Equal(wall, zombie.isCrashed);
			Assert.Equal(!wall, zombie.isLanded);
			if (wall)
			{
				Assert.Equal(40, zombie.head.hingeJoint.spring.targetPosition);
				Assert.True(SlowMotion.main.isSlowMotion);
				Engine.RunSeconds(0.5f);
				// Half a second after the crash, the camera must be centred on the body in x and
				// y, and its z offset is ignored.
				Vector3 view = dive.cameraFollower.transform.position - zombie.body.position;
				Assert.InRange(new Vector2(view.x, view.y).magnitude, 0, 0.01f);
			}
			AssertNoErrors();
		}
	}

	[Fact]
	public void TuckingSpinsTheDiverTheMetersShowItAndWindPushesOnlyInFlight()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { spinRequired = 180, spinIsClockwise = true });
		ZombieControl zombie = dive.zombie;
		SubmenuController goals = GoalsSubmenu.main.GetComponent<SubmenuController>();
		LiveSpinMeter meter = LiveSpinMeter.main;
		// A 180-degree requirement is shown as half a turn.
		Assert.Equal("1/2", GameObject.Find("Text Angle").GetComponent<tk2dTextMesh>().text);
		Assert.True(goals.submenuActive);
		Wind.main.Set(4, 4);
		float x = zombie.transform.position.x;
		Engine.RunSeconds(0.5f);
		// Wind set before launch must not move the zombie while it waits on the platform.
		Assert.Equal(x, zombie.transform.position.x);
		DragAndRelease(new Vector3(0, 2, 0));
		Engine.RunSeconds(0.5f);
		// A straight-up pull has no x velocity, so any drift beyond 0.3 in half a second comes
		// from the wind in flight.
		Assert.True(zombie.transform.position.x > x + 0.3f);
		// Launching swaps the goals submenu for the live spin meter.
		Assert.False(goals.submenuActive);
		Assert.True(meter.mySubmenuController.submenuActive);
		Assert.Equal("0", meter.turnText.text);
		// Holding the mouse anywhere keeps the diver tucked, and 0.6 seconds of tuck must turn it
		// between 180 and 270 degrees, all of it clockwise.
		Controls.PressMouse(Vector2.zero);
		Engine.RunSeconds(0.6f);
		Assert.True(zombie.isContracted);
		Assert.Equal(20, zombie.head.hingeJoint.spring.targetPosition);
		Assert.InRange(zombie.totalClockwiseRotation, 180, 270);
		Assert.Equal(0, zombie.totalCounterclockwiseRotation);
		Assert.Equal("1/2", meter.turnText.text);
		// Once the half turn is met, the meter shows it in its success colour.
		Assert.Equal(meter.successColor, meter.turnText.color);
		// Letting go untucks within one frame and restores the flight head target of 30.
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
		Assert.False(zombie.isContracted);
		Assert.Equal(30, zombie.head.hingeJoint.spring.targetPosition);
		AssertNoErrors();
	}

	[Fact]
	public void TheGoalsStayHiddenInTheTutorialWhileTheDiverIsPulledBack()
	{
		DiveScene dive = BeginDive(new ScoreRequirements());
		// Tutorial mode is set after the scene starts, so the goals must hide while the drag is
		// underway.
		Object.FindObjectOfType<SequenceCollection>().levelMode = ModeType.Tutorial;
		Controls.PressMouse(Camera.main.WorldToScreenPoint(dive.zombie.dragStartsFrom.position));
		Engine.RunFrames(2);
		Assert.True(dive.zombie.isDragging);
		Assert.False(GoalsSubmenu.main.GetComponent<SubmenuController>().submenuActive);
		AssertNoErrors();
	}

	[Fact]
	public void TheAimEndSitsUnderTheLastDotAboveTheOil()
	{
		DiveScene dive = BeginDive(new ScoreRequirements());
		dive.path.aimEnd = Make("Aim End").transform;
		Vector3 from = dive.zombie.dragStartsFrom.position;
		Controls.PressMouse(Camera.main.WorldToScreenPoint(from));
		Engine.RunFrames(1);
		// The mouse is moved by a world offset of (-1.2, +1, 0) from the drag start and given two
		// frames to redraw the path.
		Controls.MoveMouse(Camera.main.WorldToScreenPoint(from - new Vector3(1.2f, -1, 0)));
		Engine.RunFrames(2);
		// The dot array is private, so it is read by reflection.
		var dots = (GameObject[])Field(dive.path, "allDots");
		int last = System.Array.FindLastIndex(dots, d => d.transform.position.y > -10);
		// The last dot above y = -10 may not be the final dot, so the path must carry on below
		// that height.
		Assert.InRange(last, 0, dots.Length - 2);
		Assert.Equal(dots[last].transform.position.x, dive.path.aimEnd.position.x);
		AssertNoErrors();
	}

	[Fact]
	public void ABadAimIsRefusedAndReportedAndAGoodOneStillLaunches()
	{
		DiveScene dive = BeginDive(new ScoreRequirements());
		ZombieControl zombie = dive.zombie;
		// With bad jumps disallowed, a poor aim must be refused instead of launched.
		zombie.disallowBadJumps = true;
		DragAndRelease(new Vector3(4 / 3f, 1, 0));
		Assert.True((bool)Field(dive.competition, "diveNotInIdealTrajectory"));
		Assert.False(dive.path.aimIsGood);
		Assert.True(zombie.canBeLaunched && !zombie.isInFlight);
		// The refused zombie stays on the platform with its head target still at 0.
		Assert.Equal(0, zombie.head.hingeJoint.spring.targetPosition);
		// The pull is the ideal velocity divided by three, the same scale the head test uses when
		// it divides its speeds by three.
		DragAndRelease(dive.path.idealVelocity / 3);
		Assert.True(dive.path.aimIsGood);
		Assert.True(zombie.isInFlight && !zombie.canBeLaunched);
		AssertNoErrors();
	}

	[Fact]
	public void TheLandingAngleIsTheTiltOffTheVerticalFixedAtEntry()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { spinRequired = 0 });
		ZombieControl zombie = dive.zombie;
		DragAndRelease(poolPull);
		// Each vector holds a z rotation in degrees, the expected angle off vertical and 1 for
		// head first. For example, 200 degrees gives 20 head first and -60 gives 60 feet first.
		foreach (Vector3 turn in new[] { new Vector3(0, 0, 0), new Vector3(30, 30, 0), new Vector3(-60, 60, 0), new Vector3(90, 90, 0), new Vector3(200, 20, 1), new Vector3(150, 30, 1) })
		{
			zombie.transform.rotation = Quaternion.Euler(0, 0, turn.x);
			Assert.InRange(zombie.CalculateLandingAngle(), turn.y - 0.01f, turn.y + 0.01f);
			Assert.Equal(turn.z == 1, zombie.didLandHeadFirst);
		}
		// After entry the angle is frozen. The last set rotation was 150 degrees, so a later
		// identity rotation still reads 30 and head first, and the score data keeps the same
		// values.
		Assert.True(Engine.RunUntil(() => !zombie.isInFlight, 300));
		zombie.transform.rotation = Quaternion.identity;
		Assert.InRange(zombie.CalculateLandingAngle(), 29.99f, 30.01f);
		Assert.True(zombie.didLandHeadFirst);
		Assert.InRange(dive.competition.lastJumpScoreData.angleEntered, 29.99f, 30.01f);
		Assert.True(dive.competition.lastJumpScoreData.wasHeaderAtLanding);
		AssertNoErrors();
	}

	[Fact]
	public void RotationTotalsAddUpTheDegreesTurnedEachWay()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { spinIsClockwise = true });
		ZombieControl zombie = dive.zombie;
		DragAndRelease(new Vector3(0, 4, 0));
		// With no angular drag, the set spin rates hold exactly.
		zombie.rigidbody.angularDrag = 0;
		// -2π rad/s about z is 360 degrees a second clockwise, so 1.5 s gives about 540. The later
		// π rad/s for 0.5 s gives about 90 counterclockwise.
		zombie.rigidbody.angularVelocity = new Vector3(0, 0, -2 * Mathf.PI);
		Engine.RunSeconds(1.5f);
		zombie.rigidbody.angularVelocity = new Vector3(0, 0, Mathf.PI);
		Engine.RunSeconds(0.5f);
		Assert.InRange(zombie.totalClockwiseRotation, 530, 550);
		Assert.InRange(zombie.totalCounterclockwiseRotation, 85, 95);
		Assert.Equal("1", LiveSpinMeter.main.turnText.text);
		AssertNoErrors();
	}

	[Fact]
	public void OnlyAHardEnoughHitOnTheHeadPopsItOff()
	{
		foreach (float speed in new[] { 2.4f, 4.5f, 9f })
		{
			Engine.Reset();
			DiveScene dive = BeginDive(new ScoreRequirements());
			// The ceiling block sits above the platform, so a straight-up launch strikes it head
			// first.
			Make("Ceiling", new Vector3(-8, 11.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
			DragAndRelease(new Vector3(0, speed / 3, 0));
			Engine.RunSeconds(0.3f);
			ZombieControl zombie = dive.zombie;
			// Speed 2.4 leaves the head on, 4.5 pops it and counts one removal, and 9 also crashes
			// the zombie.
			Assert.Equal(speed < 3, zombie.IsHeadAttached());
			Assert.Equal(speed < 3 ? 0 : 1, PlayerPrefs.GetInt("numTimesHeadRemoved"));
			Assert.Equal(speed > 6, zombie.isCrashed);
			AssertNoErrors();
		}
	}

	/// <summary>
	/// Looks up the name of the sprite's current definition by its id in the collection's instance.
	/// </summary>
	static string SpriteName(tk2dSprite sprite)
	{
		return sprite.Collection.inst.spriteDefinitions[sprite.spriteId].name;
	}

	[Fact]
	public void TheOilEntryOilsTheZombiesOwnSprites()
	{
		DiveScene dive = BeginDive(new ScoreRequirements());
		tk2dSprite head = dive.zombie.head.GetComponent<tk2dSprite>(), arm = dive.zombie.transform.Find("Arm").GetComponent<tk2dSprite>();
		Assert.Equal(("Head", "Arm"), (SpriteName(head), SpriteName(arm)));
		Land(dive, poolPull);
		Assert.True(dive.zombie.isLanded);
		// The same sprite components now show the oily variants, so the switch happens on the
		// zombie's own sprites.
		Assert.Equal(("Head_Oily", "Arm_Oily"), (SpriteName(head), SpriteName(arm)));
		AssertNoErrors();
	}

	[Fact]
	public void APullUnderAMenuNeitherAimsNorLaunchesAndOnceTheMenuIsGoneItLaunches()
	{
		DiveScene dive = BeginDive(new ScoreRequirements());
		ZombieControl zombie = dive.zombie;
		InGameMenuController.main.isMenuShowing = true;
		Controls.PressMouse(Camera.main.WorldToScreenPoint(zombie.dragStartsFrom.position));
		Engine.RunFrames(1);
		Controls.MoveMouse(Camera.main.WorldToScreenPoint(zombie.dragStartsFrom.position - poolPull));
		Engine.RunFrames(1);
		// While the menu shows, the pull neither starts a drag nor draws a path.
		Assert.False(zombie.isDragging || dive.path.showingPath);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
		Assert.True(zombie.canBeLaunched && !zombie.isInFlight);
		InGameMenuController.main.isMenuShowing = false;
		DragAndRelease(poolPull);
		Assert.True(zombie.isInFlight);
		AssertNoErrors();
	}

	[Fact]
	public void AfterThePoseTheHeadShowsItsVictoryFaceOnAPassAndItsFailureFaceOtherwise()
	{
		// A cup of two dives: the first needs no spin and passes, the second needs 360 and fails
		// with a plain pull.
		BuildLevel<StandardCompetition>(ModeType.Cup, new ScoreRequirements { spinRequired = 0, requiredJudgePoints = 20 }, new ScoreRequirements { spinRequired = 360, requiredJudgePoints = 20 });
		foreach (string face in new[] { "Victory", "Failure" })
		{
			WaitToAim();
			// The head is fetched afresh for each dive from the current main zombie.
			tk2dAnimatedSprite head = ZombieControl.main.head.GetComponent<tk2dAnimatedSprite>();
			DragAndRelease(poolPull);
			Engine.RunSeconds(10);
			Assert.Equal(face == "Victory", InGameMenuController.main.previousJumpSucceeded);
			Assert.True(head.isPlaying && head.clipId == head.GetClipIdByName(face));
			// Showing the face clears the ready flag.
			Assert.False(ZombieHeadAnimations.main.readyToShowVictoryOrFailure);
			// Pressing Play moves the cup on to its next dive.
			InGameMenuController.main.PlayButton();
		}
		AssertNoErrors();
	}
}
