// Stand-in for the Unity engine: the legacy network, between copies of the program on this machine over
// TCP. The server relays RPCs and Network.Instantiate calls, and keeps the instantiations for copies that
// join later. There is no state synchronisation: a copy moves only the objects it owns.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		internal int id;
		internal NetworkPlayer(int id) { this.id = id; }
		public string ipAddress { get { string a; return Network.addresses.TryGetValue(id, out a) ? a.Split(':')[0] : "127.0.0.1"; } }
		public int port { get { string a; return Network.addresses.TryGetValue(id, out a) ? int.Parse(a.Split(':')[1]) : 0; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		internal NetworkViewID(int id) { this.id = id; }
		// Scene views are the server's; the others belong to the player whose number leads the id.
		public NetworkPlayer owner { get { return new NetworkPlayer(id / 100000); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	/// <summary>
	/// Unity also has buffered modes that are replayed to players who join later; this stub replays
	/// only Network.Instantiate calls.
	/// </summary>
	public enum RPCMode { Server, Others, All }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, AlreadyConnectedToAnotherServer, ConnectionFailed }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public NetworkPlayer owner { get { return viewID.owner; } }
		public bool isMine { get { return owner == Network.player; } }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, mode == RPCMode.Server ? 0 : mode == RPCMode.Others ? 1 : 2, 0, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, 3, target.id, args); }

		public static NetworkView Find(NetworkViewID id)
		{
			return Engine.objects.SelectMany(g => g.components.OfType<NetworkView>()).FirstOrDefault(v => v.viewID == id && !v.destroyed);
		}

		internal override string State() { return "(" + viewID + ", owner " + owner + ")"; }
	}

	public static class Network
	{
		public static NetworkPeerType peerType;
		public static int maxConnections;
		public static bool useNat;
		public static NetworkPlayer player;
		internal static Dictionary<int, string> addresses = new Dictionary<int, string>();
		static TcpListener listener;
		static Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
		static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static List<byte[]> instantiated = new List<byte[]>();
		static int nextPlayer, nextView;

		class Peer
		{
			public int id;
			public TcpClient client;
			public BinaryWriter writer;
		}

		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			try {
				// This stub listens only on the loopback address, so only copies on this machine
				// can join, unlike Unity, which accepts remote players; it never reads useNat.
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Start();
			} catch (SocketException) {
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			peerType = NetworkPeerType.Server;
			maxConnections = connections;
			player = new NetworkPlayer(0);
			nextPlayer = 1;
			nextView = 0;
			TcpListener l = listener;
			new Thread(() => Accept(l)) { IsBackground = true }.Start();
			inbox.Enqueue(() => Engine.Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		static void Accept(TcpListener l)
		{
			try {
				while (true) {
					TcpClient c = l.AcceptTcpClient();
					inbox.Enqueue(() => Join(c));
				}
			} catch (Exception) { }
		}

		// On the server: a copy has connected. It gets its number, then every instantiation so far.
		static void Join(TcpClient c)
		{
			if (!isServer || maxConnections < 0 || peers.Count >= maxConnections) { c.Close(); return; }
			var p = new Peer { id = nextPlayer++, client = c, writer = new BinaryWriter(c.GetStream()) };
			peers[p.id] = p;
			addresses[p.id] = c.Client.RemoteEndPoint.ToString();
			Write(p, new byte[] { (byte)'W' }.Concat(BitConverter.GetBytes(p.id)).ToArray());
			foreach (byte[] m in instantiated) Write(p, m);
			Listen(p);
			Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(p.id));
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			var c = new TcpClient();
			try {
				c.Connect(IP, remotePort);
			} catch (Exception) {
				return NetworkConnectionError.ConnectionFailed;
			}
			peerType = NetworkPeerType.Connecting;
			var p = new Peer { id = 0, client = c, writer = new BinaryWriter(c.GetStream()) };
			peers[0] = p;
			Listen(p);
			return NetworkConnectionError.NoError;
		}

		static void Listen(Peer p)
		{
			new Thread(() => {
				try {
					var reader = new BinaryReader(p.client.GetStream());
					while (true) {
						byte[] m = reader.ReadBytes(reader.ReadInt32());
						inbox.Enqueue(() => Receive(p, m));
					}
				} catch (Exception) {
					inbox.Enqueue(() => Lost(p));
				}
			}) { IsBackground = true }.Start();
		}

		static void Lost(Peer p)
		{
			if (!peers.ContainsKey(p.id) || peers[p.id] != p) return;
			peers.Remove(p.id);
			if (isServer) {
				// The leaving player's instantiations are dropped from the replay buffer here.
				// Unity keeps buffered calls until Network.RemoveRPCs removes them. Objects
				// already spawned stay in either case.
				instantiated.RemoveAll(m => BitConverter.ToInt32(m, 1) == p.id);
				Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(p.id));
			} else {
				bool wasConnected = peerType == NetworkPeerType.Client;
				peerType = NetworkPeerType.Disconnected;
				Engine.Broadcast(wasConnected ? "OnDisconnectedFromServer" : "OnFailedToConnect");
			}
		}

		public static void Disconnect()
		{
			// This stub broadcasts no message on disconnecting, unlike Unity, where
			// Network.Disconnect also raises OnDisconnectedFromServer on this side.
			if (listener != null) listener.Stop();
			listener = null;
			foreach (Peer p in peers.Values) p.client.Close();
			peers.Clear();
			instantiated.Clear();
			addresses.Clear();
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(0);
		}

		// Runs what arrived, in order, until a level load is asked for; the rest waits for the load.
		internal static void Poll()
		{
			Action a;
			while (!Application.isLoadingLevel && inbox.TryDequeue(out a)) a();
		}

		static void Write(Peer p, byte[] m)
		{
			try {
				p.writer.Write(m.Length);
				p.writer.Write(m);
				p.writer.Flush();
			} catch (Exception) { }
		}

		static void Receive(Peer from, byte[] m)
		{
			var r = new BinaryReader(new MemoryStream(m));
			char kind = (char)r.ReadByte();
			if (kind == 'W') {
				player = new NetworkPlayer(r.ReadInt32());
				peerType = NetworkPeerType.Client;
				Engine.Broadcast("OnConnectedToServer");
			} else if (kind == 'I') {
				r.ReadInt32();
				Spawn(r);
				if (isServer) {
					instantiated.Add(m);
					foreach (Peer p in peers.Values.Where(p => p != from)) Write(p, m);
				}
			} else {
				int sender = r.ReadInt32(), target = r.ReadInt32(), targetPlayer = r.ReadInt32();
				bool here = !isServer || target != 3 || targetPlayer == 0;
				if (isServer && target != 0)
					foreach (Peer p in peers.Values.Where(p => p.id != sender && (target != 3 || p.id == targetPlayer))) Write(p, m);
				if (here) Call(new NetworkViewID(r.ReadInt32()), r.ReadString(), ReadArgs(r));
			}
		}

		internal static void Send(NetworkView view, string name, int target, int targetPlayer, object[] args)
		{
			if (peerType == NetworkPeerType.Disconnected || peerType == NetworkPeerType.Connecting) {
				Debug.LogError("Can't send RPC function since no connection was started");
				return;
			}
			bool here = target == 2 || (target == 0 && isServer) || (target == 3 && targetPlayer == player.id);
			if (!here || target == 2) {
				var s = new MemoryStream();
				var w = new BinaryWriter(s);
				w.Write((byte)'R');
				w.Write(player.id);
				w.Write(target);
				w.Write(targetPlayer);
				w.Write(view.viewID.id);
				w.Write(name);
				WriteArgs(w, args);
				foreach (Peer p in peers.Values.Where(p => target != 3 || !isServer || p.id == targetPlayer)) Write(p, s.ToArray());
			}
			if (here) Call(view.viewID, name, args);
		}

		static void Call(NetworkViewID id, string name, object[] args)
		{
			NetworkView view = NetworkView.Find(id);
			if (view == null) { Debug.LogError("Could not find the view " + id + " for RPC " + name); return; }
			foreach (MonoBehaviour b in view.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo m = Engine.Find(b.GetType(), name, args);
				if (m != null && m.IsDefined(typeof(RPC), false)) { Engine.Invoke(b, name, args); return; }
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
		}

		/// <summary>
		/// This stub ignores group; Unity puts the instantiation in that network group, whose
		/// sending and receiving can be switched off.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			var s = new MemoryStream();
			var w = new BinaryWriter(s);
			w.Write((byte)'I');
			w.Write(player.id);
			w.Write(prefab.name);
			WriteArgs(w, new object[] { position, rotation });
			int views = ((prefab is Component ? ((Component)prefab).gameObject : (GameObject)prefab)).GetComponentsInChildren<NetworkView>().Length;
			w.Write(views);
			for (int i = 0; i < views; i++) w.Write(player.id * 100000 + 1000 + ++nextView);
			byte[] m = s.ToArray();
			if (isServer) instantiated.Add(m);
			foreach (Peer p in peers.Values) Write(p, m);
			var r = new BinaryReader(new MemoryStream(m, 5, m.Length - 5));
			return Spawn(r);
		}

		static GameObject Spawn(BinaryReader r)
		{
			string prefab = r.ReadString();
			object[] pose = ReadArgs(r);
			var g = (GameObject)Object.Instantiate(Engine.FindAsset(prefab), (Vector3)pose[0], (Quaternion)pose[1]);
			NetworkView[] views = g.GetComponentsInChildren<NetworkView>();
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++) views[i].viewID = new NetworkViewID(r.ReadInt32());
			return g;
		}

		static void WriteArgs(BinaryWriter w, object[] args)
		{
			w.Write(args.Length);
			foreach (object a in args) {
				if (a is int) { w.Write('i'); w.Write((int)a); }
				else if (a is float) { w.Write('f'); w.Write((float)a); }
				else if (a is bool) { w.Write('b'); w.Write((bool)a); }
				else if (a is string) { w.Write('s'); w.Write((string)a); }
				else if (a is NetworkViewID) { w.Write('v'); w.Write(((NetworkViewID)a).id); }
				else if (a is NetworkPlayer) { w.Write('p'); w.Write(((NetworkPlayer)a).id); }
				else if (a is Vector3) { var v = (Vector3)a; w.Write('3'); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
				else if (a is Quaternion) { var q = (Quaternion)a; w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
				else throw new ArgumentException("An RPC cannot send " + (a == null ? "null" : a.GetType().Name));
			}
		}

		static object[] ReadArgs(BinaryReader r)
		{
			var args = new object[r.ReadInt32()];
			for (int i = 0; i < args.Length; i++) {
				char t = r.ReadChar();
				args[i] = t == 'i' ? r.ReadInt32() : t == 'f' ? r.ReadSingle() : t == 'b' ? r.ReadBoolean() : t == 's' ? (object)r.ReadString()
					: t == 'v' ? new NetworkViewID(r.ReadInt32()) : t == 'p' ? new NetworkPlayer(r.ReadInt32())
					: t == '3' ? new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()) : (object)new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			}
			return args;
		}

		// Scene views get ids by their place in the scene, so that every copy gives them the same ones.
		internal static int sceneViews;
		internal static NetworkViewID SceneViewID() { return new NetworkViewID(Application.loadedLevel * 1000 + ++sceneViews); }
	}
}
