using System;
using System.IO;
using UnityEngine;
using Xunit;

// The older scoreboard, without teams: no scene holds it and no script calls it, so the test
// puts it on an object with a NetworkView once this program hosts a game, sends it what a host
// sends and calls it as a host script would.
public class ScoreBoard1Tests
{
	/// <summary>
	/// Captures what act writes to the console. The old writer is restored even if act throws.
	/// </summary>
	private static string Printed(Action act)
	{
		StringWriter output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try { act(); }
		finally { Console.SetOut(old); }
		return output.ToString();
	}

	private static GameObject Viewed(string name)
	{
		GameObject go = new GameObject(name);
		// RPCs to the object go through this NetworkView.
		go.AddComponent<NetworkView>();
		return go;
	}

	[Fact]
	public void AFirstSyncFillsAnEmptyBoardTheHostSendsItsListsAsTextAndResetClearsThem()
	{
		Host.Run("main", "frames 1\nclick Create Game\nframes 3");
		ScoreBoard1 board = Viewed("OldBoard").AddComponent<ScoreBoard1>();
		// Each list arrives as comma-joined text and must split into two entries.
		string screen = Host.More("rpc OldBoard SendScoreBoard \"AllocatedID: 5,AllocatedID: 6\" 3,1 0,2\nframes 1\nscreen");
		Assert.Equal(new object[] { 3, 1, 0, 2 }, new[] { board.kills[0], board.kills[1], board.deaths[0], board.deaths[1] });
		Assert.Contains("Label (100, 0, 100, 100) \"AllocatedID: 5\"", screen);
		Assert.Contains("Label (100, 10, 100, 100) \"AllocatedID: 6\"", screen);
		Assert.Contains("Label (100, 100, 100, 100) \"RPC!!\"", screen);
		board.Reset();
		// Marked as host so that Add and Remove send the lists to the others.
		board.isHost = true;
		GameObject a = Viewed("a"), b = Viewed("b");
		Assert.Contains("RPC SendScoreBoard -> Others (AllocatedID: 2, 0, 0)", Printed(() => board.Add(a)));
		board.Add(b);
		Host.More("frames 1");
		UnityEngine.Object.Destroy(a);
		Host.More("frames 1");
		// After a frame the destroyed player is listed as Disconnected, with its scores kept.
		Assert.Contains("RPC SendScoreBoard -> Others (Disconnected,AllocatedID: 3, 0,0, 0,0)", Printed(board.Remove));
		board.Reset();
		Assert.Equal(0, board.playerIDs.length + board.kills.length + board.deaths.length);
	}
}
