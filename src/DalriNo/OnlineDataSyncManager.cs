using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace DalriNo
{
    /// <summary>
    /// Exchanges the records of an IOnlineSyncTarget (the leaderboards) with the other players of a system link
    /// session. It joins a session or opens one, then runs sync rounds: each side sends all its records and an end
    /// mark and reads the others' records until every peer's end mark came. A round starts when a peer joins,
    /// when a new record asks for it, when a peer starts one, or every few minutes.
    /// </summary>
    public class OnlineDataSyncManager : GameComponent
    {
        public enum State
        {
            NONE,
            CONNECT,
            IDLE,
            SEND,
            RECEIVE,
        }

        private const byte PacketRecord = 1;
        private const byte PacketEnd = 2;
        private const int MaxGamers = 8;
        private const int RecordsPerUpdate = 50;

        private static readonly TimeSpan RoundInterval = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan ConnectRetry = TimeSpan.FromSeconds(30);

        private readonly int _maxLocalGamers;
        private readonly PacketReader _reader = new PacketReader();

        private NetworkSession _session;
        private IOnlineSyncTarget _target;
        private AfterStopDelegate _afterStop;
        private bool _stopping;
        private bool _syncRequested;
        private TimeSpan _timer;
        private int _remoteCount;
        private int _endsExpected;
        private int _endsReceived;

        /// <param name="maxLocalGamers">Local gamers taking part in a session.</param>
        public OnlineDataSyncManager(int maxLocalGamers, Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            _maxLocalGamers = maxLocalGamers;
            // Stays disabled until start, so Update does not run before there is a target.
            Enabled = false;
            MyState = State.NONE;
        }

        /// <summary>What the manager does now; SEND and RECEIVE while a round runs.</summary>
        public State MyState { get; private set; }

        /// <summary>True between a stop that waits for the running round and the end of that round.</summary>
        public bool isStopping()
        {
            return _stopping;
        }

        /// <summary>
        /// Starts syncing the target's records for the signed-in gamer; Enabled from now on.
        /// </summary>
        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            if (gamer == null || target == null)
            {
                return;
            }

            // A different target drops the session first. Disconnect still sees the old _target,
            // so a round in progress ends on the target that began it.
            if (_target != null && _target != target)
            {
                Disconnect();
            }

            _target = target;
            _stopping = false;
            _syncRequested = true;
            // A zero timer makes the next Update connect at once.
            _timer = TimeSpan.Zero;
            // An existing session is kept along with its state, which may be IDLE or mid-round.
            if (_session == null)
            {
                MyState = State.CONNECT;
            }
            Enabled = true;
        }

        /// <summary>
        /// Stops syncing: at once, or after the running round. afterStop is called when stopped.
        /// </summary>
        public void stop(AfterStopDelegate afterStop, bool immediately)
        {
            // Nothing is running, so afterStop is called at once and never stored.
            if (!Enabled)
            {
                if (afterStop != null)
                {
                    afterStop();
                }
                return;
            }

            _afterStop = afterStop;
            _stopping = true;

            // A stop that need not be immediate, made during SEND or RECEIVE, only sets _stopping.
            // EndRound, or a session end or error, then calls Shutdown.
            if (immediately || MyState != State.SEND && MyState != State.RECEIVE)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// Asks for a round as soon as a peer is there (a new record to hand over).
        /// </summary>
        internal void RequestSync()
        {
            _syncRequested = true;
        }

        public override void Update(GameTime gameTime)
        {
            try
            {
                if (_session == null)
                {
                    // The delay before connecting is zero after start or a session end, and
                    // ConnectRetry after an error.
                    _timer -= gameTime.ElapsedGameTime;
                    if (_timer > TimeSpan.Zero)
                    {
                        return;
                    }

                    // Connect throws when the network fails. The catch below then sets
                    // ConnectRetry.
                    Connect();
                }

                _session.Update();
                if (_session.SessionState == NetworkSessionState.Ended)
                {
                    // the host left: find or open another session, or end a stop that waited for the round
                    if (_stopping)
                    {
                        Shutdown();
                        return;
                    }

                    Disconnect();
                    // The session ended without an error, so the next Update looks for a session
                    // again right away.
                    _timer = TimeSpan.Zero;
                    return;
                }

                // Receive runs before the switch. A packet that starts a round in IDLE lets Send
                // run in this same Update.
                Receive();

                switch (MyState)
                {
                    case State.IDLE:
                        _timer -= gameTime.ElapsedGameTime;
                        int remoteCount = _session.RemoteGamers.Count;
                        // A round needs at least one peer. It starts on request, when the peer
                        // count rose since the last Update (someone joined), or when RoundInterval
                        // has run out.
                        if (remoteCount > 0 && (_syncRequested || remoteCount > _remoteCount || _timer <= TimeSpan.Zero))
                        {
                            BeginRound();
                        }
                        // Keeps this Update's count so a join is seen as a rise next time.
                        _remoteCount = remoteCount;
                        break;

                    case State.SEND:
                        Send();
                        break;

                    case State.RECEIVE:
                        // Peers that left send no end mark, so the awaited count drops to the
                        // peers still there. If none are left, it drops to 0 and the round ends.
                        _endsExpected = Math.Min(_endsExpected, _session.RemoteGamers.Count);
                        if (_endsReceived >= _endsExpected)
                        {
                            EndRound();
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // network gone or a broken packet: start over later, or end a stop that waited for the round
                if (_stopping)
                {
                    Shutdown();
                    return;
                }

                Disconnect();
                // After an error, reconnecting waits ConnectRetry (30 s).
                _timer = ConnectRetry;
            }
        }

        /// <summary>
        /// Joins the first system link session found, or hosts one for up to MaxGamers gamers.
        /// </summary>
        private void Connect()
        {
            MyState = State.CONNECT;

            AvailableNetworkSessionCollection sessions = NetworkSession.Find(NetworkSessionType.SystemLink, _maxLocalGamers, null);
            if (sessions.Count > 0)
            {
                _session = NetworkSession.Join(sessions[0]);
            }
            else
            {
                _session = NetworkSession.Create(NetworkSessionType.SystemLink, _maxLocalGamers, MaxGamers);
            }

            _remoteCount = 0;
            _timer = RoundInterval;
            MyState = State.IDLE;
        }

        private void Receive()
        {
            // Only the first local gamer sends and receives.
            LocalNetworkGamer local = _session.LocalGamers[0];

            while (local.IsDataAvailable)
            {
                NetworkGamer sender;
                local.ReceiveData(_reader, out sender);

                // Any packet received while idle starts our own round. BeginRound resets
                // _endsReceived before this packet is counted, so an end mark in it still counts.
                if (MyState == State.IDLE)
                {
                    // a peer started a round: answer with ours
                    BeginRound();
                }

                byte kind = _reader.ReadByte();
                if (kind == PacketRecord)
                {
                    // Records are merged as they arrive, in whatever state the manager is in.
                    _target.readTransferRecord(_reader);
                }
                else if (kind == PacketEnd)
                {
                    _endsReceived++;
                }
            }
        }

        private void BeginRound()
        {
            _target.startSynchronization();
            _target.prepareForSending();
            _syncRequested = false;
            _endsReceived = 0;
            // At least one end mark is awaited. The RECEIVE step lowers this when peers leave.
            _endsExpected = Math.Max(1, _session.RemoteGamers.Count);
            MyState = State.SEND;
        }

        private void Send()
        {
            LocalNetworkGamer local = _session.LocalGamers[0];

            // At most RecordsPerUpdate packets go out per Update, so a long list is spread over
            // frames.
            for (int i = 0; i < RecordsPerUpdate; i++)
            {
                // Each packet holds one kind byte and one record.
                PacketWriter writer = new PacketWriter();
                writer.Write(PacketRecord);

                if (!_target.writeTransferRecord(writer))
                {
                    // There are no records left, so the writer holding only the record kind is
                    // dropped and an end-mark packet goes instead.
                    writer = new PacketWriter();
                    writer.Write(PacketEnd);
                    // ReliableInOrder makes our end mark arrive after all our records.
                    local.SendData(writer, SendDataOptions.ReliableInOrder);
                    MyState = State.RECEIVE;
                    return;
                }

                local.SendData(writer, SendDataOptions.ReliableInOrder);
            }
        }

        private void EndRound()
        {
            _target.endSynchronization();
            // The next timed round comes RoundInterval after this one ends.
            _timer = RoundInterval;
            MyState = State.IDLE;

            if (_stopping)
            {
                Shutdown();
            }
        }

        private void Disconnect()
        {
            // A round cut short still gets endSynchronization, which clears the target's send
            // snapshot.
            if (MyState == State.SEND || MyState == State.RECEIVE)
            {
                _target.endSynchronization();
            }

            if (_session != null)
            {
                _session.Dispose();
                _session = null;
            }

            // CONNECT rather than NONE: the component stays enabled, and Update reconnects once
            // the timer runs out.
            MyState = State.CONNECT;
        }

        private void Shutdown()
        {
            Disconnect();

            // State and _afterStop are cleared before the callback runs, so afterStop may call
            // start or stop again.
            _stopping = false;
            MyState = State.NONE;
            Enabled = false;

            AfterStopDelegate afterStop = _afterStop;
            _afterStop = null;
            if (afterStop != null)
            {
                afterStop();
            }
        }
    }
}
