/*
 * Scene tests for two audio components: AudioMute pauses the listener and zeroes its volume when
 * MuteSounds is 1, and AudioPlay starts its trigger's source once a falling rigidbody reaches it.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class AudioTests : SceneTest
{
	[Fact]
	public void AudioMuteSilencesTheListenerWhenSoundsAreMuted()
	{
		PlayerPrefs.SetInt("MuteSounds", 1);
		GameObject listener = Make("Listener");
		listener.AddComponent<AudioListener>();
		listener.AddComponent<AudioMute>();
		Engine.RunFrames(2);
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void AudioPlayPlaysItsSourceWhenSomethingEntersItsTrigger()
	{
		GameObject pool = Make("Pool");
		pool.AddComponent<BoxCollider>().isTrigger = true;
		AudioSource source = pool.AddComponent<AudioSource>();
		source.clip = Assets.AudioClip("Splash", 2f);
		source.playOnAwake = false;
		pool.AddComponent<AudioPlay>();
		GameObject diver = Make("Diver", new Vector3(0, 3, 0));
		diver.AddComponent<BoxCollider>();
		diver.AddComponent<Rigidbody>();
		// Dropped from 3 units up, the diver has not reached the pool at 0.3 s but has by 0.9 s.
		Engine.RunSeconds(0.3f);
		Assert.False(source.isPlaying);
		Engine.RunSeconds(0.6f);
		Assert.True(source.isPlaying);
	}
}
