/*
 * Scene tests for the camera and effects: the dive camera's dragging, bounds, spring-back and
 * flight tracking, explosions and their shake, particle zones, obstacle spawners, oily sprite
 * swaps, the spotlight and fader, spinning menu boards, the parallax backdrop, the screen-size
 * view and the GUI anchors. Each test builds its objects, runs engine frames or seconds, and
 * checks positions, flags and values against the numbers the components were given. Mapped
 * recomputes where the flight camera should sit, so tracking and shake are measured against it.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class CameraAndEffectsTests : SceneTest
{
	/// <summary>
	/// Expected flight camera x: the zombie's x as a fraction of zombieXMin..zombieXMax, clamped to
	/// 0..1, laid onto cameraXMin..cameraXMax; with 0..10 mapped onto 2..4, x = 5 gives 3 and x =
	/// 12 clamps to 4.
	/// </summary>
	static float Mapped(CameraFollower f, float zombieX)
	{
		return Mathf.Clamp01((zombieX - f.zombieXMin) / (f.zombieXMax - f.zombieXMin)) * (f.cameraXMax - f.cameraXMin) + f.cameraXMin;
	}

	/// <summary>
	/// Compares x and y only, within 0.001, so depth is ignored.
	/// </summary>
	static void Near(Vector2 expected, Vector3 actual)
	{
		Assert.True((expected - (Vector2)actual).magnitude < 0.001f, expected + " != " + actual);
	}

	[Fact]
	public void TheViewIsDraggedAndFlungStaysInItsBoundsSpringsBackAndFollowsTheFlight()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		CameraFollower follower = dive.cameraFollower;
		follower.cameraDraggingMovementFactor = 20;
		follower.constraints.size = new Vector3(40, 40, 200);
		// Waits out the slow track that runs at the start of the dive before dragging.
		Assert.True(Engine.RunUntil(() => !follower.isSlowTracking));
		Vector3 start = follower.transform.position;
		Controls.PressMouse(new Vector2(800, 200));
		Engine.RunFrames(1);
		// A 192-pixel leftward drag moves the view about 5 units right.
		Controls.MoveMouse(new Vector2(608, 200));
		Engine.RunFrames(1);
		Assert.InRange(follower.transform.position.x - start.x, 4.9f, 5.1f);
		Controls.ReleaseMouse();
		Engine.RunSeconds(0.5f);
		// Half the view's width from a half height of 5 and the 1024/768 aspect, about 6.67; the
		// fling is expected to stop with the view's right edge at x = 20, still marked as
		// dragging.
		float halfWidth = 5f * 1024 / 768;
		Assert.InRange(follower.transform.position.x, 20 - halfWidth - 0.01f, 20 - halfWidth + 0.01f);
		Assert.True(follower.isDraggingCamera);
		// Three seconds later the view has sprung back onto the body and neither drag nor slow
		// track is on.
		Engine.RunSeconds(3f);
		Vector3 body = dive.zombie.body.position;
		Assert.InRange(new Vector2(follower.transform.position.x - body.x, follower.transform.position.y - body.y).magnitude, 0, 0.01f);
		Assert.False(follower.isDraggingCamera || follower.isSlowTracking);
		DragAndRelease(poolPull);
		Engine.RunSeconds(0.3f);
		Assert.True(dive.zombie.isInFlight);
		// In flight the view follows Mapped within 0.1.
		Assert.InRange(follower.transform.position.x - Mapped(follower, dive.zombie.body.position.x), -0.1f, 0.1f);
		AssertNoErrors();
	}

	[Fact]
	public void AJumpBegunDuringASlowTrackOrADragFreesTheView()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		DragAndRelease(poolPull);
		Assert.False(dive.cameraFollower.isSlowTracking);
		// Second case in a fresh scene: a press and release on the view, then a launch, after
		// which no drag is left on.
		Engine.Reset();
		dive = BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		Assert.True(Engine.RunUntil(() => !dive.cameraFollower.isSlowTracking));
		Controls.PressMouse(new Vector2(800, 200));
		Engine.RunFrames(1);
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
		DragAndRelease(poolPull);
		Assert.False(dive.cameraFollower.isDraggingCamera);
		AssertNoErrors();
	}

	[Fact]
	public void AnExplosionPushesBodiesAndTheDiverAwayAndShakesTheView()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		DragAndRelease(poolPull);
		Vector3 at = dive.zombie.body.position;
		Rigidbody crate = Make("Crate", at + new Vector3(3.5f, 0, 0)).AddComponent<Rigidbody>();
		crate.gameObject.AddComponent<BoxCollider>();
		// The blast sits 2 units right of the diver and 1.5 left of the crate, so it drives the
		// diver left faster than 40 units a second and the crate right.
		Build<Explode>("Explosion", e => { e.transform.position = at + new Vector3(2, 0, 0); e.shakeCameraMagnitude = 1; e.shakeCameraDuration = 0.5f; });
		Engine.RunFrames(1);
		Assert.True(dive.zombie.rigidbody.velocity.x < -40);
		Assert.True(crate.velocity.x > 0);
		float shaken = 0;
		// Over ten frames the view is expected to stray more than 0.2 from Mapped: the shake.
		for (int i = 0; i < 10; i++)
		{
			Engine.RunFrames(1);
			shaken = Mathf.Max(shaken, Mathf.Abs(dive.cameraFollower.transform.position.x - Mapped(dive.cameraFollower, dive.zombie.body.position.x)));
		}
		Assert.True(shaken > 0.2f);
		// After the 0.5-second shake the view is back on Mapped.
		Engine.RunSeconds(0.5f);
		Assert.InRange(dive.cameraFollower.transform.position.x - Mapped(dive.cameraFollower, dive.zombie.body.position.x), -0.01f, 0.01f);
		// The push is given once: the crate's x speed holds over the next five frames.
		float crateSpeed = crate.velocity.x;
		Engine.RunFrames(5);
		Assert.Equal(crateSpeed, crate.velocity.x);
		AssertNoErrors();
	}

	[Fact]
	public void AHitInAZoneEmitsItsParticlesThereAndElsewhereTheFallback()
	{
		DiveScene dive = BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		var master = Make<ParticleSpawnMaster>("Particles");
		master.fallbackParticle = Make("Fallback");
		master.fallbackParticle.AddComponent<ParticleSystem>();
		master.roofHitParticle = Make("Roof");
		// The zone spans x -7..-6 and y 8..11, so the post at -6.5 is inside it and the one at
		// -5.5 is not.
		BoxCollider volume = Make<BoxCollider>("Sparks Zone", new Vector3(-6.5f, 9.5f, 0), master.transform);
		volume.size = new Vector3(1, 3, 4);
		volume.isTrigger = true;
		var zone = volume.gameObject.AddComponent<ParticleSpawnZone>();
		zone.scaleNumberOfParticlesWithForce = true;
		zone.theseParticles = Make("Sparks");
		zone.theseParticles.AddComponent<ParticleEmitter>();
		foreach (float x in new[] { -6.5f, -5.5f })
			Make("Post", new Vector3(x, 9, 0)).AddComponent<BoxCollider>().size = new Vector3(0.2f, 1, 1);
		DragAndRelease(poolPull);
		Engine.RunSeconds(0.6f);
		Assert.True(dive.zombie.isInFlight && !dive.zombie.isCrashed);
		// Hitting the inside post emits 5 to 15 zone particles near it; the outside post gets 3
		// fallback particles.
		Assert.InRange(zone.theseParticles.particleEmitter.particleCount, 5, 15);
		Assert.InRange(zone.theseParticles.transform.position.x, -7, -6.5f);
		Assert.Equal(3, master.fallbackParticle.GetComponent<ParticleSystem>().particleCount);
		Assert.InRange(master.fallbackParticle.transform.position.x, -6, -5.5f);
		AssertNoErrors();
	}

	[Fact]
	public void APlatformSpawnsItsObstaclesAtRandomPlacesAndSizesTheyDriftAndWrapAndLeaveWithIt()
	{
		var req = new ScoreRequirements { requiredJudgePoints = 20 };
		DiveScene dive = BuildDive(req);
		dive.competition.sequence.allPlatforms = new[] { dive.competition.sequence.allPlatforms[0],
			new CompetitionPlatform { m_jumpFromName = "P1", allRequirements = new[] { req }, randomDialogStrings = new string[0] } };
		GameObject bat = Engine.MakePrefab("Bat");
		bat.AddComponent<tk2dSprite>();
		bat.AddComponent<ObstacleMover>();
		foreach (string name in new[] { "P0", "P1" })
			GameObject.Find(name).GetComponent<StartPosition>().enableAllSpawners = new[] { Build<ObstacleSpawner>(name + " Bats", o =>
			{
				o.transform.position = new Vector3(-14, 2, 0);
				o.spawnPrefab = bat;
				// P0 spawns 3 bats and P1 2, each within 0.5 of (-14, 2) and scaled 0.5 to 1.5.
				o.spawnCount = name == "P0" ? 3 : 2;
				o.positionRandomization = 0.5f;
				o.presimulateMovementRandomlyUpTo = 0;
				o.randomnessUponSpawning.minScale = 0.5f;
				o.randomnessUponSpawning.maxScale = 1.5f;
			}) };
		Engine.RunFrames(1);
		// Resetting the platform spawns only P0's bats; 0.6 below allows the 0.5 spread plus
		// slack.
		dive.competition.ResetPlatform();
		Engine.RunFrames(1);
		Object[] bats = Object.FindObjectsOfType(typeof(ObstacleMover));
		Assert.Equal(3, bats.Length);
		foreach (ObstacleMover b in bats)
		{
			Assert.InRange((b.transform.position - new Vector3(-14, 2, 0)).magnitude, 0, 0.6f);
			Assert.InRange(b.GetComponent<tk2dSprite>().scale.x, 0.5f, 1.5f);
		}
		Assert.NotEqual(((ObstacleMover)bats[0]).transform.position, ((ObstacleMover)bats[1]).transform.position);
		Assert.NotEqual(((ObstacleMover)bats[0]).GetComponent<tk2dSprite>().scale, ((ObstacleMover)bats[1]).GetComponent<tk2dSprite>().scale);
		float x = ((ObstacleMover)bats[0]).transform.position.x;
		Engine.RunSeconds(0.5f);
		// A leftward drift of about 1 to 1.5 units a second.
		Assert.InRange(x - ((ObstacleMover)bats[0]).transform.position.x, 0.49f, 0.76f);
		Engine.RunSeconds(5);
		// After five more seconds every bat is still near the spawner, so they wrap rather than
		// leave.
		foreach (ObstacleMover b in bats)
			Assert.InRange(b.transform.position.x, -15.1f, -13.5f);
		// Moving to P1 removes P0's three bats and spawns its own two.
		dive.competition.currentStartIndex = 1;
		Engine.RunFrames(1);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(ObstacleMover)).Length);
		AssertNoErrors();
	}

	[Fact]
	public void WhatFallsInTheOilTurnsOily()
	{
		BeginDive(new ScoreRequirements { requiredJudgePoints = 20 });
		GameObject.Find("Oil").AddComponent<GetOilyContainer>();
		GameObject crate = Make("Crate", new Vector3(3, -4, 0));
		crate.AddComponent<Rigidbody>();
		crate.AddComponent<BoxCollider>();
		tk2dSprite box = crate.AddComponent<tk2dSprite>(), lid = Make<tk2dSprite>("Lid", new Vector3(3, -3.6f, 0), crate.transform);
		// The shared collection keeps one id per name, made on first request, so the checks below
		// hold only when each sprite uses that name's id.
		box.spriteId = box.GetSpriteIdByName("Crate");
		lid.spriteId = lid.GetSpriteIdByName("Lid");
		crate.AddComponent<SpriteSwapToBecomeOily>();
		lid.gameObject.AddComponent<SpriteSwapToBecomeOily>();
		Engine.RunFrames(1);
		Assert.Equal(box.GetSpriteIdByName("Crate"), box.spriteId);
		// y below -8.5 is taken as inside the oil.
		Assert.True(Engine.RunUntil(() => crate.transform.position.y < -8.5f, 120));
		Assert.Equal(box.GetSpriteIdByName("Crate_Oily"), box.spriteId);
		Assert.Equal(lid.GetSpriteIdByName("Lid_Oily"), lid.spriteId);
		AssertNoErrors();
	}

	[Fact]
	public void TheSpotlightLocksOnItsTargetLetsGoAndTheFaderDimsTheScreenAndClears()
	{
		Camera cam = MakeCamera();
		var light = Build<SpotlightCircle>("Spotlight", l =>
		{
			l.matchOrthoCamera = cam;
			l.matchCameraRotation = cam.transform;
			l.spotlightMat = new Material((Shader)null);
		});
		// x = 10/3 lands at 0.75 across a view 40/3 wide centred on 0: (10/3 + 20/3) / (40/3) =
		// 0.75.
		GameObject target = Make("Target", new Vector3(10f / 3, 0, 0));
		Engine.RunFrames(1);
		SpotlightCircle.LockSpotlight(target.transform);
		Engine.RunSeconds(1);
		Mesh mesh = light.GetComponent<MeshFilter>().mesh;
		Assert.InRange((light.centerNormalized - new Vector2(0.75f, 0.5f)).magnitude, 0, 0.001f);
		Assert.InRange(light.sizeNormalized, 0.37f, 0.43f);
		Assert.InRange((mesh.vertices[5] - new Vector3(0.75f - light.sizeNormalized * 0.75f, 0.5f + light.sizeNormalized, 0)).magnitude, 0, 0.001f);
		Assert.True(light.renderer.enabled);
		Assert.Equal(0.7f, light.spotlightMat.color.a);
		SpotlightCircle.FreeSpotlight();
		Engine.RunSeconds(1);
		// Freed, the circle grows to about 2, wider than the screen.
		Assert.InRange(light.sizeNormalized, 1.96f, 2.04f);
		// The fader ramps alpha up to 0.5 at about 1 per second, then holds a collapsed circle
		// with vertices 5 and 6 equal.
		SpotlightCircle.EnableFader(0.5f);
		Engine.RunSeconds(0.25f);
		Assert.InRange(light.spotlightMat.color.a, 0.24f, 0.26f);
		Engine.RunSeconds(0.5f);
		Assert.Equal(0.5f, light.spotlightMat.color.a);
		Assert.True(light.renderer.enabled);
		mesh = light.GetComponent<MeshFilter>().mesh;
		Assert.Equal(mesh.vertices[5], mesh.vertices[6]);
		// Disabling ramps alpha back down, at 0.25 after 0.25 s, and ends the fader role.
		SpotlightCircle.DisableFader();
		Engine.RunSeconds(0.25f);
		Assert.InRange(light.spotlightMat.color.a, 0.24f, 0.26f);
		Engine.RunSeconds(0.5f);
		Assert.False(light.isBeingUsedAsFader);
		AssertNoErrors();
	}

	[Fact]
	public void TheMenuBoardTurnsOverHalfARoundAndLandsFaceOn()
	{
		// Layer 9 gets the name Spinning Menu; the test expects the camera to cull it only while a
		// spin runs.
		Controls.SetLayerName(9, "Spinning Menu");
		Camera cam = MakeCamera();
		var spinner = Make<SpinnyBoard3D>("Spinny Board");
		Make<SpinnyBoard3D>("Second Spinny Board");
		GameObject map = Make("Map");
		Make("Road", Vector3.zero, map.transform);
		Engine.RunFrames(1);
		// Field reads private members: the turning board and its two faces.
		var board = (Transform)Field(spinner, "board");
		var face = (MeshRenderer)Field(spinner, "boardSide1");
		int shown = cam.cullingMask;
		spinner.RenderToFrontBuffer(map);
		spinner.RenderToBackBuffer(map);
		// Rendering the map into either buffer leaves its objects on layer 0.
		Assert.Equal(0, map.transform.Find("Road").gameObject.layer);
		spinner.Spin();
		Engine.RunSeconds(0.2f);
		Assert.InRange(Quaternion.Angle(Quaternion.identity, board.localRotation), 30, 150);
		Assert.True(face.gameObject.active);
		Assert.Equal(shown & ~(1 << 9), cam.cullingMask);
		Engine.RunSeconds(0.3f);
		// A spin ends half a turn round, the back face showing the back buffer and the front face
		// hidden.
		Assert.Equal(Quaternion.Euler(0, 180, 0), board.localRotation);
		Assert.Equal(Field(spinner, "backBuffer"), ((MeshRenderer)Field(spinner, "boardSide2")).material.mainTexture);
		Assert.False(face.gameObject.active);
		Assert.Equal(shown, cam.cullingMask);
		// SuppressNextSpin swallows one Spin; the following Spin turns the board back to identity.
		spinner.SuppressNextSpin();
		spinner.Spin();
		Engine.RunSeconds(0.5f);
		Assert.Equal(Quaternion.Euler(0, 180, 0), board.localRotation);
		spinner.Spin();
		Engine.RunSeconds(0.5f);
		Assert.Equal(Quaternion.identity, board.localRotation);
		AssertNoErrors();
	}

	[Fact]
	public void BoardsSpinRoundAndLandFaceOnAndAHiddenOneSpinsWhenShown()
	{
		var shown = Make<SpinnyBoard>("Shown Board");
		var hidden = Make<SpinnyBoard>("Hidden Board");
		Engine.RunFrames(1);
		hidden.gameObject.active = false;
		SpinnyBoard.SpinAllBoards();
		// Spins take 0.4 seconds; a board hidden when they start is flagged, spins when shown, and
		// clears the flag once it lands.
		Assert.Equal(0.4f, SpinnyBoard.GetDuration());
		Engine.RunSeconds(0.2f);
		Assert.InRange(Quaternion.Angle(Quaternion.identity, shown.transform.rotation), 60, 180);
		Assert.True(hidden.spinOnEnable);
		hidden.gameObject.active = true;
		Engine.RunSeconds(0.2f);
		Assert.Equal(Quaternion.identity, shown.transform.rotation);
		Assert.InRange(Quaternion.Angle(Quaternion.identity, hidden.transform.rotation), 60, 180);
		Engine.RunSeconds(0.3f);
		Assert.Equal(Quaternion.identity, hidden.transform.rotation);
		Assert.False(hidden.spinOnEnable);
		AssertNoErrors();
	}

	[Fact]
	public void TheBackdropMovesAtItsParallaxRateWithinItsRange()
	{
		Camera cam = MakeCamera();
		cam.transform.position = new Vector3(5, 4, -10);
		var backdrop = Build<BackgroundCameraFollower>("Backdrop", b =>
		{
			b.transform.position = new Vector3(0, 0, 20);
			b.highestCameraX = 10; b.highestBackgroundX = 2;
			b.highestCameraY = 10; b.highestBackgroundY = 5;
		});
		Engine.RunFrames(1);
		// Camera (5, 4) gives (5/10 × 2, 4/10 × 5) = (1, 2); camera (20, -3) clamps to (2, 0), so
		// the backdrop stays between 0 and its highest value on each axis.
		Assert.Equal(new Vector3(1, 2, 20), backdrop.transform.position);
		cam.transform.position = new Vector3(20, -3, -10);
		Engine.RunFrames(1);
		Assert.Equal(new Vector3(2, 0, 20), backdrop.transform.position);
	}

	[Fact]
	public void TheViewSizeFollowsTheScreenHeightWithinItsLimits()
	{
		Controls.SetScreenSize(2048, 1536);
		var rig = Make<ModifyCameraForIPad>("Camera Rig");
		Camera cam = Make("Camera", Vector3.zero, rig.transform).AddComponent<Camera>();
		cam.orthographic = true;
		Engine.RunSeconds(0.2f);
		// At 2048 × 1536 the rig sets orthographic size 6 and a pixel multiplier of 0.5, and
		// registers itself as main.
		Assert.Equal(6, cam.orthographicSize);
		Assert.Equal(0.5f, rig.calculatedPPMultiplier);
		Assert.Same(rig, ModifyCameraForIPad.main);
	}

	[Fact]
	public void GuiAnchorsHoldTheirScreenCornersAndSlideOffWhenHidden()
	{
		Transform corner = Make("Bottom Right").transform, topLeft = Make("Top Left").transform;
		var gui = Build<GUIAnchors>("GUI Camera", g =>
		{
			g.renderingCamera = g.gameObject.AddComponent<Camera>();
			g.renderingCamera.orthographic = true;
			// Slots 2 and 6 are the bottom-right and top-left anchors this test reads.
			g.allAnchors = new Transform[9];
			g.allAnchors[2] = corner;
			g.allAnchors[6] = topLeft;
		});
		Camera cam = gui.camera;
		Near(new Vector2(1, 0), cam.WorldToViewportPoint(corner.position));
		Near(new Vector2(0, 1), cam.WorldToViewportPoint(topLeft.position));
		gui.guiVisible = false;
		Engine.RunSeconds(0.1f);
		// Hidden, the bottom-right anchor slides one screen width right: part way after 0.1 s, at
		// viewport x 2 by 0.6 s, and back once shown.
		Assert.InRange(cam.WorldToViewportPoint(corner.position).x, 1.1f, 1.9f);
		Engine.RunSeconds(0.5f);
		Near(new Vector2(2, 0), cam.WorldToViewportPoint(corner.position));
		gui.guiVisible = true;
		Engine.RunSeconds(0.5f);
		Near(new Vector2(1, 0), cam.WorldToViewportPoint(corner.position));
		Near(new Vector2(0, 1), cam.WorldToViewportPoint(topLeft.position));
	}
}
