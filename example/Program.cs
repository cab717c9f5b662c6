// The start: sets the save folder, starts the game and plays the commands typed on standard input, one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string saves = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cat-slingshot");
		Scenes.Start(saves);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				if (!Player.Run(line, Console.Out)) Console.WriteLine("? tap NAME | tap X Y | drag NAME X Y | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | key escape | wait SECONDS | show");
			}
			catch (ArgumentException e)
			{
				Console.WriteLine(e.Message);
			}
		}
	}
}
