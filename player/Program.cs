// Starts TelmeLor as Unity's player would: `dotnet run --project player [data folder]`, then commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		private const float k_frameTime = 1.0f / 60.0f;

		public static int Main(string[] args)
		{
			Game game = new Game(args.Length > 0 ? args[0] : "./save");
			BlockingCollection<string> lines = new BlockingCollection<string>();
			// Reads standard input on its own thread so that a blocking read never stops frames.
			// At end of input it queues "quit".
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			game.Start();
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0.0;
			double waitUntil = 0.0;
			while (!Host.QuitRequested)
			{
				double now = clock.Elapsed.TotalSeconds;
				// Lines are taken only once the wait has passed, so "wait 1.5" read at 2 seconds
				// holds every later line until 3.5 seconds while frames keep running.
				while (now >= waitUntil && lines.TryTake(out string line))
				{
					string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 0 && words[0] == "quit")
					{
						return 0;
					}
					// A bare "wait" with no number is passed to Execute, which reports it as an
					// unknown command.
					if (words.Length > 1 && words[0] == "wait")
					{
						waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
						continue;
					}
					string output = game.Execute(line);
					if (output.Length > 0)
					{
						Console.WriteLine(output.TrimEnd());
					}
				}
				// Each frame's delta is the real time since the last frame; the first frame gets
				// all the time since the clock started.
				game.Frame((float)(now - last));
				last = now;
				// Sleeps for whatever is left of the 1/60 second after the commands and the frame
				// have run.
				double sleep = k_frameTime - (clock.Elapsed.TotalSeconds - now);
				if (sleep > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(sleep));
				}
			}
			return 0;
		}
	}
}
