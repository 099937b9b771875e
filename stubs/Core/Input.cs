// Stand-in for the PSM SDK's touch screen and system events (Sce.PlayStation.Core.Input and .Environment),
// which can't be had here. Touches are typed into the terminal, one line each, read in the background:
//   tap X Y     a finger goes down at screen pixel (X, Y) of the 960 x 544 screen and is lifted on the next frame
//   down X Y    a finger goes down there and stays (Move on the following frames) until "up"
//   up          the finger is lifted
//   text NAME WORDS   the shown scene's editable text NAME gets WORDS, as the on-screen keyboard would do
//   quit        (and the end of input) the system closes the program
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { Down, Up, Move }

	public struct TouchData
	{
		public float X;			// -0.5 (left) .. 0.5 (right)
		public float Y;			// -0.5 (top) .. 0.5 (bottom)
		public TouchStatus Status;
	}

	public static class Touch
	{
		internal static List<TouchData> s_Touches = new List<TouchData>();

		public static List<TouchData> GetData(int DeviceIndex)
		{
			return new List<TouchData>(s_Touches);
		}
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		private static ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
		private static Thread s_Reader;
		private static bool s_Held;

		// applies what has been typed: at most one touch line a frame, so that each is seen by the game
		public static void CheckEvents()
		{
			if (s_Reader == null)
			{
				s_Reader = new Thread(Read);
				s_Reader.IsBackground = true;
				s_Reader.Start();
			}

			List<TouchData> Touches = new List<TouchData>();
			foreach (TouchData Data in Touch.s_Touches)
			{
				if (Data.Status == TouchStatus.Up) continue;

				TouchData Next = Data;
				Next.Status = s_Held ? TouchStatus.Move : TouchStatus.Up;
				Touches.Add(Next);
			}
			Touch.s_Touches = Touches;

			bool Touched = Touches.Exists(Data => Data.Status == TouchStatus.Up);
			string Line;
			while (!Touched && s_Lines.TryDequeue(out Line))
			{
				Touched = Apply(Line);
			}
		}

		private static void Read()
		{
			string Line;
			while ((Line = Console.In.ReadLine()) != null) s_Lines.Enqueue(Line);
			s_Lines.Enqueue("quit");
		}

		private static bool Apply(string Line)
		{
			string[] Words = Line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			float X, Y;

			switch (Words.Length > 0 ? Words[0] : "")
			{
			case "":
				return false;
			case "tap":
			case "down":
				if (Words.Length < 3 || !float.TryParse(Words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out X)
					|| !float.TryParse(Words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Y)) break;

				s_Held = Words[0] == "down";
				Touch.s_Touches = new List<TouchData> { new TouchData { X = X / 960.0f - 0.5f, Y = Y / 544.0f - 0.5f, Status = TouchStatus.Down } };
				return true;
			case "up":
				s_Held = false;
				return true;
			case "text":
				if (Words.Length < 2) break;
				if (!UISystem.SetText(Words[1], Words.Length > 2 ? Words[2] : "")) Console.WriteLine("input: no editable text " + Words[1]);
				return false;
			case "quit":
				global::System.Environment.Exit(0);
				return false;
			}

			Console.WriteLine("input: tap X Y | down X Y | up | text NAME WORDS | quit");
			return false;
		}
	}
}
