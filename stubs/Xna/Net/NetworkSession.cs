// Stands in for XNA's Net sessions (MonoGame has none). There is no network: a session exists only in this process, so a
// session has no peers unless a second session of the same process joins it (as two sync managers sharing the stand-in
// do). Data sent by a local gamer arrives at once at the gamers of the other sessions; joins, leaves and the end of the
// session are reported by each session's Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net {
public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

/// <summary>How data is sent (every packet arrives, in order, in this stand-in).</summary>
[Flags]
public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

/// <summary>A gamer in a session.</summary>
public class NetworkGamer : Gamer {
	internal NetworkGamer(NetworkSession session, string gamertag, byte id) { Session = session; Gamertag = gamertag; Id = id; }
	public NetworkSession Session { get; private set; }
	public byte Id { get; private set; }
	public bool IsLocal { get { return this is LocalNetworkGamer; } }
	public bool IsHost { get { return Session.IsHost; } }
}

/// <summary>The gamer of this session: sends data to and receives it from the other sessions' gamers.</summary>
public sealed class LocalNetworkGamer : NetworkGamer {
	readonly Queue<Tuple<NetworkGamer, byte[]>> _inbox = new Queue<Tuple<NetworkGamer, byte[]>>();

	internal LocalNetworkGamer(NetworkSession session, SignedInGamer gamer, byte id) : base(session, gamer.Gamertag, id) { SignedInGamer = gamer; }

	public SignedInGamer SignedInGamer { get; private set; }
	public bool IsDataAvailable { get { lock (_inbox) return _inbox.Count > 0; } }

	/// <summary>Sends the writer's packet to every other gamer of the session and empties the writer.</summary>
	public void SendData(PacketWriter data, SendDataOptions options) { Send(data.TakeData(), Session.Hub.Members.Where(s => s != Session).Select(s => s.LocalGamer)); }

	/// <summary>Sends the writer's packet to one gamer and empties the writer.</summary>
	public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient) {
		byte[] packet = data.TakeData();
		var local = Session.Hub.Members.Select(s => s.LocalGamer).FirstOrDefault(g => g.Id == recipient.Id);
		if (local != null) Send(packet, new[] { local });
	}

	/// <summary>Puts the oldest packet into the reader (rewound); returns its size, 0 when none.</summary>
	public int ReceiveData(PacketReader data, out NetworkGamer sender) {
		Tuple<NetworkGamer, byte[]> packet;
		lock (_inbox) {
			if (_inbox.Count == 0) { sender = null; return 0; }
			packet = _inbox.Dequeue();
		}
		sender = packet.Item1;
		data.SetData(packet.Item2);
		return packet.Item2.Length;
	}

	void Send(byte[] packet, IEnumerable<LocalNetworkGamer> recipients) {
		foreach (LocalNetworkGamer g in recipients.ToList()) {
			// the recipient sees the sender as a gamer of its own session
			NetworkGamer from = g.Session.AllGamers.First(x => x.Id == Id);
			lock (g._inbox) g._inbox.Enqueue(Tuple.Create(from, packet));
		}
	}
}

public class GamerJoinedEventArgs : EventArgs {
	public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
	public NetworkGamer Gamer { get; private set; }
}

public class GamerLeftEventArgs : EventArgs {
	public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
	public NetworkGamer Gamer { get; private set; }
}

public class NetworkSessionEndedEventArgs : EventArgs { }

/// <summary>A session hosted in this process that another session may join.</summary>
public sealed class AvailableNetworkSession {
	internal AvailableNetworkSession(NetworkSession.SessionHub hub) { Hub = hub; }
	internal NetworkSession.SessionHub Hub { get; private set; }
	public string HostGamertag { get { return Hub.Members[0].LocalGamer.Gamertag; } }
	public int CurrentGamerCount { get { return Hub.Members.Count; } }
	public int OpenPublicGamerSlots { get { return Hub.MaxGamers - Hub.Members.Count; } }
}

/// <summary>The sessions found.</summary>
public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable {
	internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
	public void Dispose() { }
}

/// <summary>One process's view of a session: its local gamer and the gamers of the sessions that joined the same one.</summary>
public sealed class NetworkSession : IDisposable {
	internal sealed class SessionHub {
		public NetworkSessionType Type;
		public int MaxGamers;
		public byte NextId;
		public readonly List<NetworkSession> Members = new List<NetworkSession>();
	}

	static readonly List<SessionHub> Hosted = new List<SessionHub>();
	readonly Queue<Action> _events = new Queue<Action>();
	readonly Dictionary<byte, NetworkGamer> _gamers = new Dictionary<byte, NetworkGamer>();

	internal SessionHub Hub { get; private set; }
	internal LocalNetworkGamer LocalGamer { get; private set; }

	public NetworkSessionType SessionType { get { return Hub.Type; } }
	public NetworkSessionState SessionState { get; private set; }
	public int MaxGamers { get { return Hub.MaxGamers; } }
	public bool IsHost { get { return Hub.Members.Count > 0 && Hub.Members[0] == this; } }
	public bool IsDisposed { get; private set; }
	public ReadOnlyCollection<NetworkGamer> AllGamers { get { lock (Hosted) return _gamers.Values.OrderBy(g => g.Id).ToList().AsReadOnly(); } }
	public ReadOnlyCollection<NetworkGamer> RemoteGamers { get { return AllGamers.Where(g => !g.IsLocal).ToList().AsReadOnly(); } }
	public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get { return new List<LocalNetworkGamer> { LocalGamer }.AsReadOnly(); } }

	public event EventHandler<GamerJoinedEventArgs> GamerJoined;
	public event EventHandler<GamerLeftEventArgs> GamerLeft;
	public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

	NetworkSession(SessionHub hub) { Hub = hub; SessionState = NetworkSessionState.Lobby; }

	/// <summary>Hosts a session with the profile signed in first as its local gamer.</summary>
	public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers) {
		var hub = new SessionHub { Type = sessionType, MaxGamers = maxGamers };
		lock (Hosted) Hosted.Add(hub);
		return Enter(hub);
	}

	/// <summary>The open sessions of that type hosted in this process.</summary>
	public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, object searchProperties) {
		lock (Hosted)
			return new AvailableNetworkSessionCollection(Hosted.Where(h => h.Type == sessionType && h.Members.Count < h.MaxGamers)
				.Select(h => new AvailableNetworkSession(h)).ToList());
	}

	/// <summary>Joins a found session with the profile signed in first.</summary>
	public static NetworkSession Join(AvailableNetworkSession availableSession) {
		lock (Hosted) {
			if (!Hosted.Contains(availableSession.Hub) || availableSession.OpenPublicGamerSlots <= 0) throw new InvalidOperationException("The session is no longer available.");
		}
		return Enter(availableSession.Hub);
	}

	static NetworkSession Enter(SessionHub hub) {
		SignedInGamer gamer = Gamer.SignedInGamers.FirstOrDefault();
		if (gamer == null) throw new InvalidOperationException("No profile is signed in.");
		var session = new NetworkSession(hub);
		lock (Hosted) {
			session.LocalGamer = new LocalNetworkGamer(session, gamer, hub.NextId++);
			foreach (NetworkSession other in hub.Members) {
				session.Add(new NetworkGamer(session, other.LocalGamer.Gamertag, other.LocalGamer.Id));
				other.Add(new NetworkGamer(other, gamer.Gamertag, session.LocalGamer.Id));
			}
			session.Add(session.LocalGamer);
			hub.Members.Add(session);
		}
		return session;
	}

	void Add(NetworkGamer g) {
		_gamers[g.Id] = g;
		_events.Enqueue(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(g)); });
	}

	/// <summary>Raises the joins, leaves and end that happened since the last update.</summary>
	public void Update() {
		while (true) {
			Action e;
			lock (Hosted) { if (_events.Count == 0) return; e = _events.Dequeue(); }
			e();
		}
	}

	/// <summary>Leaves the session; when the host leaves, the session ends for everyone.</summary>
	public void Dispose() {
		if (IsDisposed) return;
		IsDisposed = true;
		lock (Hosted) {
			bool host = IsHost;
			Hub.Members.Remove(this);
			foreach (NetworkSession other in Hub.Members) {
				NetworkGamer left;
				if (other._gamers.TryGetValue(LocalGamer.Id, out left)) {
					other._gamers.Remove(LocalGamer.Id);
					other._events.Enqueue(() => { if (other.GamerLeft != null) other.GamerLeft(other, new GamerLeftEventArgs(left)); });
				}
				if (host) {
					other.SessionState = NetworkSessionState.Ended;
					other._events.Enqueue(() => { if (other.SessionEnded != null) other.SessionEnded(other, new NetworkSessionEndedEventArgs()); });
				}
			}
			if (host || Hub.Members.Count == 0) Hosted.Remove(Hub);
			SessionState = NetworkSessionState.Ended;
		}
	}
}
}
