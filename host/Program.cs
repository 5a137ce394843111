// The start: a console program that does the part of the game's host (Unity) and no more.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string line;
			while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (words[0] == "quit") break;
				if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], out float seconds)) EngineHost.Run(seconds);
			}
			return 0;
		}
	}
}
