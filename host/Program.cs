// The program: starts the game at its main menu, then reads commands from standard input, one a
// line, and prints what they show, until quit, the end of input or the game quits.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		GameHost.Start();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string output;
			try
			{
				output = GameHost.Execute(line);
			}
			catch (Exception e)
			{
				output = "error: " + e.Message;
			}
			if (output.Length > 0)
			{
				Console.WriteLine(output);
			}
			if (line.Trim() == "quit")
			{
				break;
			}
		}
	}
}
