using System;
using UnityEngine;

/// <summary>
/// The host: does the engine's part. It builds the scene, runs the frame loop as time is asked
/// to pass, and reads one command a line. The first argument is the save folder (default save/).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scene.Load(args.Length > 0 ? args[0] : "save");
		Console.WriteLine("Started; " + Commands.Run("state") + ". Type help for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string answer = Commands.Run(line);
			if (answer.Length > 0) Console.WriteLine(answer);
		}
		PlayerPrefs.Save();
		return 0;
	}
}
