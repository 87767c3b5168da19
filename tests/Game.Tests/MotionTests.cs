/*
 * Checks five motion components by building each on a freshly reset engine, stepping simulated
 * frames or seconds, and reading the resulting transform or rigidbody velocity. Components built
 * with Build get their fields set before they wake. Each assertion allows a small window for frame
 * stepping.
 */
using System;
using StandIn;
using UnityEngine;
using Xunit;

public class MotionTests : SceneTest
{
	[Fact]
	public void SimpleRotationTurnsAboutZAtItsSpeed()
	{
		var spinner = Make<SimpleRotation>("Spinner");
		spinner.rotationSpeed = 90;
		Engine.RunSeconds(1f);
		// 90 degrees per second for one second gives about 90 on z, and the turn must not tilt x.
		Assert.InRange(spinner.transform.eulerAngles.z, 89f, 91f);
		Assert.InRange(spinner.transform.eulerAngles.x, -0.01f, 0.01f);
	}

	[Fact]
	public void HuboCameraClosesOnItsTarget()
	{
		GameObject target = Make("Target", new Vector3(10, 0, 0));
		var follower = Build<HuboCamera>("Camera", c => c.target = target.transform);
		Engine.RunFrames(1);
		float first = follower.transform.position.x;
		// After one frame the camera has covered only part of the 10 units to the target. After
		// two more seconds it should be within half a unit.
		Assert.InRange(first, 0.5f, 1f);
		Engine.RunSeconds(2f);
		Assert.InRange(follower.transform.position.x, 9.5f, 10f);
	}

	[Fact]
	public void AnalogClockHandsShowTheTime()
	{
		var clock = Build<AnalogClock>("Clock", c =>
		{
			c.hourHandBase = Make("Hour").transform;
			c.minuteHandBase = Make("Minute").transform;
			c.secondHandBase = Make("Second").transform;
		});
		DateTime before = DateTime.Now;
		Engine.RunFrames(1);
		DateTime after = DateTime.Now;
		// Measured clockwise, a z of 330 reads as 30 degrees. At 6 degrees a minute, that is
		// minute 5.
		float minuteAngle = (360f - clock.minuteHandBase.eulerAngles.z) % 360f;
		// Either the minute before or the one after the frame is accepted, in case the frame
		// crosses a minute boundary.
		Assert.Contains(Mathf.RoundToInt(minuteAngle / 6f), new[] { before.Minute, after.Minute });
		// Hours 0 and 12 both become 12. The later % 12 compares them as 0, because each hour is
		// 30 degrees and 360 wraps to 0.
		int hour12 = before.Hour % 12 == 0 ? 12 : before.Hour % 12;
		float hourAngle = (360f - clock.hourHandBase.eulerAngles.z) % 360f;
		Assert.Equal(hour12 % 12, Mathf.RoundToInt(hourAngle / 30f) % 12);
	}

	[Fact]
	public void BuoyancyLiftsABodyBelowTheWaterOnlyInsideItsRange()
	{
		Buoyancy MakeFloater(float x)
		{
			GameObject go = Make("Floater", new Vector3(x, -15f, 0));
			go.AddComponent<Rigidbody>();
			return go.AddComponent<Buoyancy>();
		}
		// Both floaters start at y = -15. The test expects the one at x = -3 to be pushed up and
		// the one at x = 1 to keep falling, so x alone decides whether the lift applies.
		Buoyancy inside = MakeFloater(-3f), outside = MakeFloater(1f);
		Engine.RunFrames(3);
		Assert.True(inside.rigidbody.velocity.y > 0);
		Assert.True(outside.rigidbody.velocity.y < 0);
	}

	[Fact]
	public void OffsetForDeviceNudgesOnlyOnItsDevicesWidth()
	{
		foreach (int width in new[] { 1136, 1024 })
		{
			// The reset gives each width its own empty scene and its own offset object.
			Engine.Reset();
			Controls.SetScreenSize(width, 640);
			var offset = Build<OffsetForDevice>("Offset", o => { o.xOffset = 2; o.yOffset = -1; });
			Engine.RunFrames(1);
			// Only a width of 1136 applies the (2, -1) offset; a width of 1024 leaves the object
			// at the origin.
			Assert.Equal(width == 1136 ? new Vector3(2, -1, 0) : Vector3.zero, offset.transform.position);
		}
	}
}
