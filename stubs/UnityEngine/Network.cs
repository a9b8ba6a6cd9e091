// Stand-in for Unity's legacy networking and master server, in this process: a server binds
// a real UDP socket on 127.0.0.1, the master server is an in-process list, Ping is a real echo,
// and other machines are what the host types (peers joining and leaving, games listed, RPCs
// arriving). What this program sends to other machines is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }

	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, TooManyConnectedPlayers }

	public struct NetworkPlayer
	{
		internal int index;

		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;

		public NetworkViewID(int id) { this.id = id; }

		public override string ToString() { return "AllocatedID: " + id; }
	}

	/// <summary>
	/// Empty in this stub; Unity's carries the sender, a timestamp and the network view.
	/// </summary>
	public struct NetworkMessageInfo { }

	public class BitStream
	{
		private readonly List<object> values = new List<object>();
		private int next;

		public bool isWriting { get; internal set; }

		// A stream that hands back, in order, the values typed (what a peer serialized).
		internal static BitStream Reading(string[] values)
		{
			BitStream stream = new BitStream();
			stream.values.AddRange(values);
			return stream;
		}

		private void Take<T>(ref T value)
		{
			if (isWriting) values.Add(value);
			else value = (T)Convert.ChangeType(values[next++], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Serialize(ref int value) { Take(ref value); }
		public void Serialize(ref float value) { Take(ref value); }

		public void Serialize(ref Vector3 value)
		{
			if (isWriting) { Take(ref value); return; }
			Take(ref value.x); Take(ref value.y); Take(ref value.z);
		}
	}

	public class NetworkView : Behaviour
	{
		public NetworkPlayer owner;
		internal int id;

		public Component observed;

		public NetworkViewID viewID
		{
			get
			{
				if (id == 0) id = ++Network.lastViewID;
				return new NetworkViewID(id);
			}
		}

		public bool isMine { get { return owner.index == Network.player.index; } }

		public static NetworkView Find(NetworkViewID viewID)
		{
			return Engine.SceneObjects().SelectMany(g => g.components.OfType<NetworkView>()).FirstOrDefault(v => v.id == viewID.id);
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Network.Started())
			{
				Debug.Log("Can't send RPC function since no connection was started");
				return;
			}
			if (Unsupported(name, args)) return;
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			if (mode != RPCMode.Server || !local)
				Debug.Log("RPC " + name + " -> " + (mode == RPCMode.Server ? "Server" : "Others") + " (" + string.Join(", ", args) + ")");
			if (local) Run(name, args);
		}

		// An RPC to one peer (the host tells a newcomer how the game ended).
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (!Unsupported(name, args)) Debug.Log("RPC " + name + " -> Player " + target + " (" + string.Join(", ", args) + ")");
		}

		// RPC parameters are plain values (int, float, bool, string, IDs, vectors), never arrays.
		private static bool Unsupported(string name, object[] args)
		{
			object array = args.FirstOrDefault(a => a is System.Array);
			if (array != null) Debug.Log("Sending RPC '" + name + "' failed: parameter type " + array.GetType().Name + " is not supported");
			return array != null;
		}

		internal void Run(string name, object[] args)
		{
			foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToList())
				foreach (MethodInfo m in Engine.Methods(mb.GetType(), name).Where(m => m.IsDefined(typeof(RPC), true)))
					Engine.Invoke(mb, m, args);
		}
	}

	public static class Network
	{
		internal static int lastViewID;
		internal static NetworkPlayer player;
		public static bool isServer { get; private set; }
		private static HostData server;
		private static UdpClient socket;
		internal static int maxConnections;
		private static int lastPlayer;
		private static double lastSend;
		internal static readonly List<NetworkPlayer> peers = new List<NetworkPlayer>();
		private static readonly List<KeyValuePair<int, Action>> messages = new List<KeyValuePair<int, Action>>();

		internal static void Reset()
		{
			if (socket != null) socket.Dispose();
			socket = null;
			isServer = false;
			server = null;
			player = new NetworkPlayer();
			lastViewID = lastPlayer = 0;
			lastSend = 0;
			peers.Clear();
			messages.Clear();
			MasterServer.hosts.Clear();
			MasterServer.fetched = new HostData[0];
		}

		private static void Later(Action message) { messages.Add(new KeyValuePair<int, Action>(Engine.frame, message)); }

		internal static int serverPort;

		/// <summary>
		/// useNat is ignored and only the loopback address is bound, while Unity listens on the
		/// machine's interfaces and can use NAT punchthrough.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			try
			{
				socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, listenPort));
			}
			catch (SocketException)
			{
				Debug.Log("Failed to initialize network interface. Is the listen port already in use?");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			isServer = true;
			maxConnections = connections;
			serverPort = listenPort;
			Later(() => Engine.Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Always false here; Unity reports whether this machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		/// <summary>
		/// Returns nothing and sends no packet: the join succeeds on a later frame unless the host
		/// data shows the game full, while Unity returns a NetworkConnectionError and connects over
		/// the network.
		/// </summary>
		public static void Connect(HostData host)
		{
			if (host.connectedPlayers >= host.playerLimit)
			{
				Later(() => Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers));
				return;
			}
			server = host;
			player = new NetworkPlayer { index = host.connectedPlayers };
			host.connectedPlayers++;
			Later(() => Engine.Broadcast("OnConnectedToServer"));
		}

		public static void Disconnect()
		{
			if (socket != null) socket.Dispose();
			socket = null;
			MasterServer.hosts.RemoveAll(h => h.local);
			peers.Clear();
			bool was = Started();
			if (server != null) server.connectedPlayers--;
			isServer = false;
			server = null;
			player = new NetworkPlayer();
			if (was) Engine.Broadcast("OnDisconnectedFromServer");
		}

		/// <summary>
		/// group is ignored and no other peer is told of the copy, whereas Unity buffers the
		/// instantiation for every connected machine.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return InstantiateFor(player, prefab, position, rotation);
		}

		// A copy whose network views get new IDs owned by the given player.
		public static Object InstantiateFor(NetworkPlayer owner, Object prefab, Vector3 position, Quaternion rotation)
		{
			GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
			foreach (NetworkView v in source.components.OfType<NetworkView>()) { v.owner = owner; v.id = ++lastViewID; }
			Object copy = Object.Instantiate(prefab, position, rotation);
			foreach (NetworkView v in source.components.OfType<NetworkView>()) v.id = 0;
			return copy;
		}

		/// <summary>
		/// Only logs here; Unity removes the player's buffered RPCs from the server.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { Debug.Log("RemoveRPCs " + playerToRemove); }

		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy)
		{
			foreach (NetworkView v in Engine.SceneObjects().SelectMany(g => g.components.OfType<NetworkView>()).Where(v => v.owner.index == playerToDestroy.index).ToList())
				Object.Destroy(v.gameObject);
		}

		// A remote player joins this server.
		public static NetworkPlayer AddPeer()
		{
			NetworkPlayer peer = new NetworkPlayer { index = ++lastPlayer };
			peers.Add(peer);
			return peer;
		}

		public static void Connected(NetworkPlayer peer) { Engine.Broadcast("OnPlayerConnected", peer); }

		// A remote player leaves.
		public static bool Drop(int index)
		{
			if (peers.RemoveAll(p => p.index == index) == 0) return false;
			Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer { index = index });
			return true;
		}

		// An RPC from another peer arrives at a view: the typed arguments become the method's parameter types.
		public static void Arrive(NetworkView view, string name, string[] args)
		{
			MethodInfo method = view.gameObject.components.OfType<MonoBehaviour>()
				.SelectMany(mb => Engine.Methods(mb.GetType(), name)).FirstOrDefault(m => m.IsDefined(typeof(RPC), true));
			if (method == null) { Debug.Log("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.gameObject.name + "'"); return; }
			ParameterInfo[] ps = method.GetParameters();
			if (ps.Length != args.Length) { Debug.Log("RPC " + name + " takes " + ps.Length + " arguments"); return; }
			view.Run(name, ps.Select((p, i) => Parse(args[i], p.ParameterType)).ToArray());
		}

		// What the peer owning a view serialized arrives: its observed script reads the typed values in order.
		public static void Sync(NetworkView view, string[] values)
		{
			if (view.observed is MonoBehaviour mb) Engine.Call(mb, "OnSerializeNetworkView", BitStream.Reading(values), new NetworkMessageInfo());
		}

		private static object Parse(string arg, Type type)
		{
			if (type == typeof(NetworkViewID)) return new NetworkViewID(int.Parse(arg));
			return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		// A server was started or this program joined one.
		public static bool Started() { return isServer || server != null; }

		internal static bool Connected() { return server != null || (isServer && peers.Count > 0); }

		internal static void Tick()
		{
			foreach (KeyValuePair<int, Action> m in messages.Where(m => m.Key < Engine.frame).ToList())
			{
				messages.Remove(m);
				m.Value();
			}
			if (!Connected() || Engine.time - lastSend < 1.0 / 15 - 1e-6) return;
			lastSend = Engine.time;
			foreach (NetworkView v in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<NetworkView>()).Where(v => v.isMine && v.observed is MonoBehaviour).ToList())
				Engine.Call((MonoBehaviour)v.observed, "OnSerializeNetworkView", new BitStream { isWriting = true }, new NetworkMessageInfo());
		}
	}

	public class HostData
	{
		public string gameName;
		public int connectedPlayers;
		public int playerLimit;
		public string[] ip;
		internal string type;
		internal bool local;
	}

	public static class MasterServer
	{
		// The master server's address: this machine, its port a setting.
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		internal static readonly List<HostData> hosts = new List<HostData>();
		internal static HostData[] fetched = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer) return;
			hosts.RemoveAll(h => h.local);
			hosts.Add(new HostData { type = gameTypeName, gameName = gameName, connectedPlayers = 1 + Network.peers.Count, playerLimit = Network.maxConnections + 1, ip = new[] { ipAddress }, local = true });
		}

		// A game hosted on another machine.
		public static void AddGame(string gameTypeName, string gameName, int players, int limit)
		{
			hosts.Add(new HostData { type = gameTypeName, gameName = gameName, connectedPlayers = players, playerLimit = limit, ip = new[] { ipAddress } });
		}

		public static void RequestHostList(string gameTypeName) { fetched = hosts.Where(h => h.type == gameTypeName).ToArray(); }

		public static HostData[] PollHostList() { return fetched; }
	}

	public class Ping
	{
		private readonly System.Threading.Tasks.Task<System.Net.NetworkInformation.PingReply> reply;

		public Ping(string address) { reply = new System.Net.NetworkInformation.Ping().SendPingAsync(address, 1000); }

		public bool isDone { get { return reply.IsCompleted; } }

		public int time { get { return reply.IsCompletedSuccessfully && reply.Result.Status == System.Net.NetworkInformation.IPStatus.Success ? (int)reply.Result.RoundtripTime : -1; } }
	}
}
