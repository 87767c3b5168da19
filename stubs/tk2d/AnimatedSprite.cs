// Stand-in for 2D Toolkit's sprite animation: the animation library of clips and the animated
// sprite that plays them. Clips have no frames unless a test gives them some; while a clip plays,
// its frames advance by fps in scaled time and set the sprite's spriteId.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30;
	public WrapMode wrapMode = WrapMode.Loop;
}

[Serializable]
public class tk2dSpriteAnimation
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim = new tk2dSpriteAnimation();
	public int clipId;
	bool playing;
	float clipTime;

	public bool isPlaying { get { return playing; } }

	/// <summary>-1 when the library has no clip of that name.</summary>
	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < anim.clips.Length; i++)
			if (anim.clips[i].name == name) return i;
		return -1;
	}

	public void Play() { Play(clipId); }

	public void Play(int id)
	{
		clipId = id;
		clipTime = 0;
		tk2dSpriteAnimationClip clip = CurrentClip;
		playing = clip != null && clip.frames.Length > 0 && clip.fps > 0;
		if (clip != null && clip.frames.Length > 0) spriteId = clip.frames[0].spriteId;
	}

	public void Stop() { playing = false; }

	public void StopAndResetFrame()
	{
		Stop();
		clipTime = 0;
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip != null && clip.frames.Length > 0) spriteId = clip.frames[0].spriteId;
	}

	tk2dSpriteAnimationClip CurrentClip
	{
		get { return anim != null && clipId >= 0 && clipId < anim.clips.Length ? anim.clips[clipId] : null; }
	}

	void Update()
	{
		if (!playing) return;
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip == null || clip.frames.Length == 0) { playing = false; return; }
		clipTime += Time.deltaTime;
		int frame = (int)(clipTime * clip.fps);
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= clip.frames.Length)
		{
			frame = clip.frames.Length - 1;
			playing = false;
		}
		spriteId = clip.frames[frame % clip.frames.Length].spriteId;
	}
}
