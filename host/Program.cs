using System;
using UnityEngine;

// The start: does Unity's part. Builds the "title" scene, runs frames and prints the log; ends on
// Application.Quit or after the number of frames given on the command line.
public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		EngineLoop.Reset();
		TitleScene.Build();
		int frame = 0;
		while(!EngineLoop.QuitRequested && frame < maxFrames)
		{
			EngineLoop.Step();
			frame++;
		}
		Debug.Log(EngineLoop.QuitRequested ? "host: ended by Application.Quit after " + frame + " frames" : "host: ran " + frame + " frames");
		return 0;
	}
}
