/*
 * Checks components that remove or move their own objects over time. Survival is tested through
 * UnityEngine.Object's bool conversion, which turns false once the object is destroyed.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class ObjectLifeTests : SceneTest
{
	[Fact]
	public void TimedObjectDestructorRemovesItsObjectAfterTimeOut()
	{
		var timed = Build<TimedObjectDestructor>("Timed", t => { t.timeOut = 0.5f; t.detachChildren = true; });
		GameObject child = Make("Child", Vector3.zero, timed.transform);
		Engine.RunSeconds(0.4f);
		// 0.4 s is still under the 0.5 s time-out, so the object must survive.
		Assert.True(timed);
		Engine.RunSeconds(0.2f);
		// 0.6 s in total is past the time-out. Because detachChildren was set, the child outlives
		// its parent and ends up with no parent.
		Assert.False(timed);
		Assert.True(child);
		Assert.Null(child.transform.parent);
	}

	[Fact]
	public void MoveDownwardThenDestroyFallsThenGoes()
	{
		var mover = Make<MoveDownwardThenDestroy>("Falling");
		Engine.RunSeconds(1f);
		// One second of falling lands near y = -1.5. The object is expected to be gone by 4.1 s in
		// total.
		Assert.InRange(mover.transform.position.y, -1.6f, -1.4f);
		Engine.RunSeconds(3.1f);
		Assert.False(mover);
	}

	[Fact]
	public void DestroyWhenOffScreenGoesOnceItLeavesTheScreen()
	{
		MakeCamera();
		var watcher = Make<DestroyWhenOffScreen>("Watcher", new Vector3(6, 0, 0));
		Engine.RunFrames(2);
		Assert.True(watcher);
		// With an orthographic size of 5 centred on the origin, the camera shows y from -5 to 5,
		// so 5.5 is above the top edge.
		watcher.transform.position = new Vector3(0, 5.5f, 0);
		Engine.RunFrames(1);
		Assert.False(watcher);
	}

	[Fact]
	public void DisableOniPhone4RemovesTheListedObjectsOnlyOnAnIPhone4()
	{
		foreach (var device in new[] { iPhoneGeneration.iPhone4, iPhoneGeneration.iPhone5 })
		{
			Controls.SetDevice(device);
			GameObject heavy = Make("Heavy effect");
			var remover = Build<DisableOniPhone4>("Remover", d => d.objectsToDestroyIphone4 = new[] { heavy });
			Engine.RunFrames(1);
			// The listed object survives only on devices other than an iPhone 4. The remover
			// destroys itself on both devices.
			Assert.Equal(device != iPhoneGeneration.iPhone4, (bool)heavy);
			Assert.False(remover);
		}
	}
}
