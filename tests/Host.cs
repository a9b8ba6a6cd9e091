using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the host's command loop as a user would, and gives back what it printed.
public static class Host
{
	public static string Run(string scene, string commands)
	{
		Shell.Start(scene);
		return More(commands);
	}

	public static string More(string commands)
	{
		return More(() =>
		{
			foreach (string line in commands.Split('\n')) Shell.Execute(line);
		});
	}

	private static string More(Action run)
	{
		StringWriter output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try
		{
			run();
		}
		finally
		{
			// Restored even when a command throws, so later tests print to the real console.
			Console.SetOut(old);
		}
		return output.ToString();
	}

	// The program itself on the given scene and input: at the input's end the application quits.
	public static string Main(string scene, string commands)
	{
		TextReader old = Console.In;
		// The program reads its commands from this reader until it runs out.
		Console.SetIn(new StringReader(commands));
		try
		{
			return More(() => Program.Main(new[] { scene }));
		}
		finally
		{
			Console.SetIn(old);
		}
	}

	// n clicks at a GUI point, a frame each.
	public static string Clicks(float x, float y, int n)
	{
		return string.Concat(System.Linq.Enumerable.Repeat("click " + x + " " + y + "\nframes 1\n", n));
	}

	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
