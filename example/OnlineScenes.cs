// The online scenes: main (the lobby) and the online levels, with the online player prefab.
using UnityEngine;

public static partial class Scenes
{
	private static void RegisterOnline()
	{
	}

	// A remote player joins this server.
	public static void Peer()
	{
	}
}
