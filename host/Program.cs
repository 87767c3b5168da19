// The start: what the engine does for scene 0. It sets the screen size (optional arguments: width
// height), creates a GameObject with Preload on it, runs frames until the level load has happened,
// then prints the platform chosen and the level loaded. Later scenes are not written, so they load empty.
using System;
using StandIn;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int width = args.Length > 0 ? int.Parse(args[0]) : 1024;
		int height = args.Length > 1 ? int.Parse(args[1]) : 768;
		Engine.Reset();
		Controls.SetScreenSize(width, height);
		new GameObject("Preload").AddComponent<Preload>();
		bool loaded = Engine.RunUntil(() => Application.loadedLevel != 0, 600);
		Console.WriteLine("Screen: " + width + "x" + height);
		Console.WriteLine("Platform: " + tk2dSystem.CurrentPlatform);
		Console.WriteLine("Level loaded: " + (loaded ? Application.loadedLevel.ToString() : "none"));
		return loaded && Engine.Errors.Count == 0 ? 0 : 1;
	}
}
