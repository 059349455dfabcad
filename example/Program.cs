// The start: does the host's part (Unity's) and no more: registers the scenes, loads the first, runs frames on typed commands.
using System;
using UnityEngine;

public static class Scenes
{
	// The base address of the game server stand-in, once started; the Main scene points the game's server settings at it.
	public static string serverUrl;

	public static void Register()
	{
		Host.RegisterScene("Main", MainScene.Build);
		Host.RegisterScene("Gameplay", GameplayScene.Build);
		Host.RegisterScene("Story", StoryScene.Build);
	}

	public static void StartServer()
	{
		if (serverUrl == null)
			serverUrl = GameServer.Start();
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.StartServer();
		Scenes.Register();
		Host.LoadFirstScene("Main");
		Host.Run(Commands.settle);
		Console.Error.WriteLine(Commands.help);
		string line;
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				string output = Commands.Execute(line);
				if (output.Length > 0)
					Console.WriteLine(output);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
		}
		if (!Host.quitRequested)
			Application.Quit();
	}
}
