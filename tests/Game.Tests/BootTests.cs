/*
 * Boot tests: Preload picks the tk2d platform from the screen size and loads level 1, and
 * KeepAssetsInMemory outlives a level load that destroys other scene objects.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class BootTests : SceneTest
{
	/// <summary>
	/// Either orientation of 2048 × 1536 picks 2x; 1024 × 768 picks 1x.
	/// </summary>
	[Theory]
	[InlineData(2048, 1536, "2x")]
	[InlineData(1536, 2048, "2x")]
	[InlineData(1024, 768, "1x")]
	public void PreloadPicksThePlatformThenLoadsLevelOne(int width, int height, string platform)
	{
		Controls.SetScreenSize(width, height);
		Make<Preload>("Preload");
		Engine.RunFrames(2);
		Assert.Equal(platform, tk2dSystem.CurrentPlatform);
		Assert.Equal(1, Application.loadedLevel);
		AssertNoErrors();
	}

	[Fact]
	public void KeepAssetsInMemorySurvivesALevelLoad()
	{
		var keeper = Build<KeepAssetsInMemory>("Assets", k => k.bigAssets = new[] { new Texture2D(4, 4) });
		GameObject other = Make("Scene object");
		Engine.RunFrames(1);
		Application.LoadLevel(1);
		Engine.RunFrames(1);
		Assert.True(keeper);
		Assert.False(other);
	}
}
