/*
 * Drives UI components in a test scene built with Make and Build, advances time with
 * Engine.RunSeconds or RunFrames, and asserts what each component shows, hides or changes. Each
 * test wires its component's fields before anything runs, so the component finds its children and
 * references when it starts. One test sets a static on CompetitionSequenceBase and clears it
 * before asserting, so it cannot carry into other tests.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class UiTests : SceneTest
{
	[Fact]
	public void ButtonCostShowsTheNumberAndIconOrOnlyTheFreeLabel()
	{
		var cost = Make<ButtonCost>("Cost");
		cost.textLabel = Make<tk2dTextMesh>("Label", Vector3.zero, cost.transform);
		cost.icon = Make<tk2dSprite>("Icon", Vector3.zero, cost.transform);
		cost.freeText = Make<tk2dTextMesh>("Free", Vector3.zero, cost.transform);
		// A positive cost shows its number beside the icon; zero is expected to hide both and show
		// only the free label.
		cost.SetCost(3);
		Assert.Equal("3", cost.textLabel.text);
		Assert.True(cost.textLabel.gameObject.active && cost.icon.gameObject.active);
		Assert.False(cost.freeText.gameObject.active);
		cost.SetCost(0);
		Assert.False(cost.textLabel.gameObject.active || cost.icon.gameObject.active);
		Assert.True(cost.freeText.gameObject.active);
	}

	[Fact]
	public void LoadingBlockShowsAndHidesItselfAndItsChildren()
	{
		var block = Make<LoadingBlock>("Loading");
		GameObject spinner = Make("Spinner", Vector3.zero, block.transform);
		// The static main refers to the block just made, so Hide and Show through it act on this
		// instance and on its child.
		Assert.Same(block, LoadingBlock.main);
		LoadingBlock.main.Hide();
		Assert.False(block.gameObject.active || spinner.active);
		LoadingBlock.main.Show();
		Assert.True(block.gameObject.active && spinner.active);
	}

	[Fact]
	public void TextFieldTyperTypesOneCharacterPerDelay()
	{
		GameObject field = Make("Speech");
		field.AddComponent<AudioSource>();
		tk2dTextMesh label = Make<tk2dTextMesh>("Text", Vector3.zero, field.transform);
		label.text = "Brains";
		var typer = field.AddComponent<TextFieldTyper>();
		typer.typingDelay = 0.1f;
		// Reset empties the label; StartTyping then shows the first letter at once.
		typer.Reset();
		Assert.Equal("", label.text);
		typer.StartTyping();
		Assert.Equal("B", label.text);
		// With a 0.1 second delay, 0.2 more seconds add two letters: B plus r and a gives Bra.
		Engine.RunSeconds(0.2f);
		Assert.Equal("Bra", label.text);
		Assert.True(typer.isTyping);
		// By 0.7 seconds all six letters are out, typing has stopped and the audio source is
		// silent.
		Engine.RunSeconds(0.5f);
		Assert.Equal("Brains", label.text);
		Assert.False(typer.isTyping);
		Assert.False(field.audio.isPlaying);
	}

	[Fact]
	public void TapMeHelperPlaysTheTapAnimationThenRemovesItself()
	{
		GameObject target = Make("Hand");
		Animation anim = target.AddComponent<Animation>();
		anim.AddClip(Assets.AnimationClip("TapMeAnimation", 5f), "TapMeAnimation");
		var helper = Build<TapMeHelper>("Helper", h => h.objectToManipulate = target);
		Engine.RunFrames(1);
		Assert.True(anim.IsPlaying("TapMeAnimation"));
		Engine.RunSeconds(1.9f);
		// Unity objects test false once destroyed, so the helper removes itself between 1.9 and
		// 2.1 seconds, well before the five-second clip ends.
		Assert.True(helper);
		Engine.RunSeconds(0.2f);
		Assert.False(helper);
	}

	[Fact]
	public void TheTutorialHandStopsHiddenInFriendMode()
	{
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = "Kiddie.FriendMode.0.";
		var tracer = Build<TutorialPathTracer>("TutorialDragHere", p =>
		{
			p.tutorialLaunchPath = Make<LaunchPath>("Tutorial Path");
			p.pathTracer = Make<tk2dSprite>("Hand");
			p.pathPoints = new[] { Make<tk2dSprite>("Dot 1"), Make<tk2dSprite>("Dot 2") };
		});
		Engine.RunSeconds(0.3f);
		// Cleared before the asserts so a failing assert cannot leave the static set for later
		// tests.
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = null;
		Assert.False(tracer.pathTracer.gameObject.active || tracer.isLooping);
		AssertNoErrors();
	}

	[Fact]
	public void SpriteChangerSwitchesTheSpriteOnItsMessage()
	{
		var sprite = Make<tk2dSprite>("Icon");
		sprite.gameObject.AddComponent<SpriteChanger>();
		sprite.SendMessage("SetSpriteId", 7);
		Assert.Equal(7, sprite.spriteId);
	}

	[Fact]
	public void CircleAnimationAndProgressBarFollowTheTime()
	{
		var circle = Make<CircleAnimation>("Circle");
		circle.smallSprite = Make<tk2dSprite>("Small");
		circle.bigSprite = Make<tk2dSprite>("Big");
		GameObject bar = Make("Bar");
		bar.AddComponent<MeshRenderer>();
		bar.AddComponent<CircularProgressBar>();
		// Ranges allow for time advancing in frame steps; the second run checks the state at 0.875
		// seconds.
		Engine.RunSeconds(0.5f);
		Assert.InRange(circle.smallSprite.transform.localScale.x, 1.5f, 1.62f);
		Assert.InRange(circle.bigSprite.color.a, 0.3f, 0.36f);
		Assert.InRange(bar.renderer.material.mainTextureOffset.x, 0.024f, 0.026f);
		Engine.RunSeconds(0.375f);
		Assert.InRange(circle.smallSprite.color.a, 0.45f, 0.6f);
		Assert.InRange(circle.bigSprite.transform.localScale.x, 0.85f, 0.9f);
	}

	[Fact]
	public void SetRenderQueueSetsTheMaterialsQueues()
	{
		GameObject go = Make("Glow");
		// SetRenderQueue is attached while inactive and only after the renderer holds both
		// materials, then the object is activated.
		go.active = false;
		go.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
		go.AddComponent<SetRenderQueue>();
		go.active = true;
		Material[] materials = go.renderer.sharedMaterials;
		Assert.Equal(3000, materials[0].renderQueue);
		Assert.Equal(2000, materials[1].renderQueue);
	}
}
