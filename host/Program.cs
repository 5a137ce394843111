// The start: a console program that does the part of the game's host (Unity) and no more. It
// launches the game and reads commands, one a line, and prints what the screen shows after each.
using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		private const string Help =
			"Commands:\n" +
			"  tap NAME | tap X Y          tap an object by name, or a screen point in pixels\n" +
			"  drag NAME DX DY [S]         drag an object by DX, DY world units over S seconds (pull back a blob)\n" +
			"  drag X1 Y1 X2 Y2 [S]        drag between two screen points\n" +
			"  type TEXT                   type into the input field last tapped\n" +
			"  wait SECONDS                let the game run\n" +
			"  away | back                 send the app to the background, bring it back\n" +
			"  show                        print the screen\n" +
			"  help | quit";

		/// <summary>
		/// Starts the host and prints the help and the first screen, then runs one command per line
		/// until Application.quitRequested is set, input ends or the line is "quit"; it returns 0
		/// in each case.
		/// </summary>
		public static int Main(string[] args)
		{
			GameHost.Start();
			Console.WriteLine(Help);
			Console.WriteLine(GameHost.Screen());
			string line;
			while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			{
				// Empty entries are dropped, so runs of spaces count as one and a blank line is
				// skipped.
				string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (words[0] == "quit") break;
				try
				{
					// Run returns false only for an unknown word, which has already printed the
					// help instead.
					if (Run(words)) Console.WriteLine(GameHost.Screen());
				}
				catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
				{
					Console.WriteLine("? " + e.Message);
				}
			}
			return 0;
		}

		private static float F(string word) => float.Parse(word, CultureInfo.InvariantCulture);

		private static bool IsNumber(string word) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

		private static bool Run(string[] w)
		{
			switch (w[0])
			{
				// Exactly three words with a number second make a pixel point, so "tap 100 200"
				// taps pixels while "tap GO Success" taps by name.
				case "tap" when w.Length == 3 && IsNumber(w[1]):
					GameHost.Tap(new Vector2(F(w[1]), F(w[2])));
					break;
				case "tap":
					GameHost.Tap(string.Join(" ", w, 1, w.Length - 1));
					break;
				// Any other drag reads w[1] as the object's name, so a dragged name cannot contain
				// spaces; the seconds default to 1 in both forms.
				case "drag" when w.Length >= 5 && IsNumber(w[1]):
					GameHost.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), w.Length > 5 ? F(w[5]) : 1f);
					break;
				case "drag":
					GameHost.Drag(w[1], new Vector2(F(w[2]), F(w[3])), w.Length > 4 ? F(w[4]) : 1f);
					break;
				case "type":
					GameHost.Type(string.Join(" ", w, 1, w.Length - 1));
					break;
				case "wait":
					GameHost.Wait(F(w[1]));
					break;
				case "away":
				case "back":
					GameHost.Background(w[0] == "away");
					break;
				case "show":
					break;
				default:
					Console.WriteLine(Help);
					return false;
			}
			return true;
		}
	}
}
