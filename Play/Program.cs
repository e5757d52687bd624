// The start's console: boots the game and runs the commands typed on standard input, one a line.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Game.Boot();
		string line;
		while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			string said = Game.Execute(line);
			if (said != "") Console.WriteLine(said);
		}
	}
}
