using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;


namespace DalriNo
{
    /// <summary>
    /// The leaderboards: one list per level, best entry first, one entry per gamertag, at most a fixed number of
    /// entries each. Entries are exchanged with other players through the OnlineDataSyncManager.
    /// </summary>
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        /// <summary>
        /// Entries per leaderboard page: GetList answers the page that holds the gamer's own entry.
        /// </summary>
        public const int PageSize = 10;

        private const int FileVersion = 1;

        private readonly object _lock = new object();
        private List<List<TopScoreEntry>> _lists = new List<List<TopScoreEntry>>();
        private int _maxEntries;

        private List<KeyValuePair<int, TopScoreEntry>> _sendQueue = new List<KeyValuePair<int, TopScoreEntry>>();
        private int _sendIndex;

        public TopScoreListContainer(int listCount, int maxEntries)
        {
            _maxEntries = maxEntries;
            // Creates lists 0 to listCount - 1. A listCount of 0 or less creates none.
            GetOrCreateList(listCount - 1);
        }

        /// <summary>
        /// Reads a container written by save; leaves the stream open.
        /// </summary>
        public TopScoreListContainer(Stream stream)
        {
            // leaveOpen is true, so disposing the reader does not close the caller's stream.
            using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                int version = reader.ReadInt32();
                if (version != FileVersion)
                {
                    // Only FileVersion is read. A changed layout needs a new FileVersion, or older
                    // files would be misread.
                    throw new InvalidDataException("Unknown leaderboard version " + version);
                }

                _maxEntries = reader.ReadInt32();
                int listCount = reader.ReadInt32();

                for (int i = 0; i < listCount; i++)
                {
                    List<TopScoreEntry> list = new List<TopScoreEntry>();
                    int count = reader.ReadInt32();

                    for (int j = 0; j < count; j++)
                    {
                        // The local flag precedes each entry here but is not part of the transfer
                        // record. readTransferRecord always passes false.
                        bool isLocalEntry = reader.ReadBoolean();
                        list.Add(new TopScoreEntry(reader, isLocalEntry));
                    }

                    _lists.Add(list);
                }
            }
        }

        /// <summary>
        /// Writes all lists; leaves the stream open.
        /// </summary>
        public void save(Stream stream)
        {
            lock (_lock)
            {
                using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
                {
                    writer.Write(FileVersion);
                    writer.Write(_maxEntries);
                    writer.Write(_lists.Count);

                    for (int i = 0; i < _lists.Count; i++)
                    {
                        List<TopScoreEntry> list = _lists[i];
                        writer.Write(list.Count);

                        for (int j = 0; j < list.Count; j++)
                        {
                            // Written before the entry, matching the read order in the stream
                            // constructor.
                            writer.Write(list[j].IsLocalEntry);
                            list[j].write(writer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the list with the level's entries that pass the filter (only the gamer's and his friends' when
        /// friendsOnly), best first, each with its rank in RankAtLastPageFill.
        /// </summary>
        /// <returns>The page (of PageSize entries) holding the gamer's own entry, or -1.</returns>
        public int GetList(int levelNr, SignedInGamer gamer, bool friendsOnly, TopScoreFilter filter, List<TopScoreEntry> list)
        {
            // With a null gamer the own tag is invalid, so no entry counts as own and ownPage
            // stays -1.
            Gamertag own = new Gamertag(gamer == null ? null : gamer.Gamertag);
            List<Gamertag> friends = new List<Gamertag>();

            if (friendsOnly && gamer != null)
            {
                // Friends are gathered before the lock is taken.
                foreach (FriendGamer friend in gamer.GetFriends())
                {
                    friends.Add(new Gamertag(friend.Gamertag));
                }
            }

            int ownPage = -1;

            lock (_lock)
            {
                if (levelNr < 0 || levelNr >= _lists.Count)
                {
                    return -1;
                }

                List<TopScoreEntry> source = _lists[levelNr];

                for (int i = 0; i < source.Count; i++)
                {
                    TopScoreEntry entry = source[i];

                    if (!PassesFilter(ref entry, filter))
                    {
                        continue;
                    }

                    // An invalid own tag never matches, not even an entry with an empty tag.
                    bool isOwn = own.Valid && own.Equals(ref entry.Gamertag);

                    if (friendsOnly && !isOwn && !friends.Exists(f => f.Equals(ref entry.Gamertag)))
                    {
                        continue;
                    }

                    // Ranks and pages count from the list's current length, so the caller passes
                    // an empty list. The rank counts only entries that passed the filters: with
                    // friendsOnly, rank 3 is third among friends.
                    entry.RankAtLastPageFill = list.Count + 1;

                    if (isOwn)
                    {
                        // Pages are zero-based: list indices 0 to 9 are page 0, and index 12 is
                        // page 1.
                        ownPage = list.Count / PageSize;
                    }

                    list.Add(entry);
                }
            }

            return ownPage;
        }

        /// <summary>
        /// Records a completed run; a better run than the gamer's entry replaces its time.
        /// A running sync manager hands the new entry to the other players.
        /// </summary>
        public void addEntry(int levelNr, TopScoreEntry entry, OnlineDataSyncManager manager)
        {
            Merge(levelNr, entry);

            if (manager != null)
            {
                // A sync is asked for even when the entry did not make the list.
                manager.RequestSync();
            }
        }

        /// <summary>
        /// Records what the gamer played (the entry's flags) without a time of its own (CompletionTime uint.MaxValue
        /// ranks last). The flags are merged into the gamer's entry, which is added when missing.
        /// </summary>
        public void UpdateStatistic(int levelNr, TopScoreEntry entry)
        {
            Merge(levelNr, entry);
        }

        private static bool PassesFilter(ref TopScoreEntry entry, TopScoreFilter filter)
        {
            switch (filter)
            {
                case TopScoreFilter.DifficultyEasy:
                    return entry.Difficulty == (byte)GameDifficulty.Easy;
                case TopScoreFilter.DifficultyNormal:
                    return entry.Difficulty == (byte)GameDifficulty.Normal;
                case TopScoreFilter.DifficultyHard:
                    return entry.Difficulty == (byte)GameDifficulty.Hard;
                default:
                    return true;
            }
        }

        private List<TopScoreEntry> GetOrCreateList(int levelNr)
        {
            while (_lists.Count <= levelNr)
            {
                _lists.Add(new List<TopScoreEntry>());
            }

            // A negative level creates nothing and returns null.
            return levelNr < 0 ? null : _lists[levelNr];
        }

        private void Merge(int levelNr, TopScoreEntry entry)
        {
            // Invalid entries and negative levels are dropped. Other levels create every missing
            // list up to levelNr.
            if (!entry.Valid || levelNr < 0)
            {
                return;
            }

            lock (_lock)
            {
                List<TopScoreEntry> list = GetOrCreateList(levelNr);

                int index = list.FindIndex(e => e.Gamertag.Equals(ref entry.Gamertag));
                if (index >= 0)
                {
                    TopScoreEntry existing = list[index];
                    // The entry is taken out and inserted again below, since the merged entry may
                    // move.
                    list.RemoveAt(index);

                    existing.MergeStatistic(ref entry);
                    // Once local, an entry stays local when a peer's copy of it merges in.
                    existing.IsLocalEntry |= entry.IsLocalEntry;

                    // CompareTo > 0 means entry ranks before existing, as in the insertion loop.
                    // Only a better run replaces time and difficulty.
                    if (entry.CompareTo(ref existing) > 0)
                    {
                        existing.CompletionTime = entry.CompletionTime;
                        existing.Difficulty = entry.Difficulty;
                    }

                    entry = existing;
                }

                int position = 0;
                while (position < list.Count)
                {
                    TopScoreEntry other = list[position];
                    // Stops at the first entry this one ranks before. An entry ranking equal with
                    // others goes after them.
                    if (entry.CompareTo(ref other) > 0)
                    {
                        break;
                    }
                    position++;
                }

                // A position at or past the cap means the entry does not rank, and it is not
                // inserted.
                if (position < _maxEntries)
                {
                    list.Insert(position, entry);

                    if (list.Count > _maxEntries)
                    {
                        // Keeps at most _maxEntries by dropping the last entry.
                        list.RemoveAt(list.Count - 1);
                    }
                }
            }
        }

        #region IOnlineSyncTarget

        public void startSynchronization()
        {
        }

        public void endSynchronization()
        {
            lock (_lock)
            {
                // Drops the round's snapshot, including a partly sent one.
                _sendQueue.Clear();
                _sendIndex = 0;
            }
        }

        /// <summary>
        /// Takes a snapshot of every entry to send in this round.
        /// </summary>
        public void prepareForSending()
        {
            lock (_lock)
            {
                _sendQueue.Clear();
                _sendIndex = 0;

                for (int levelNr = 0; levelNr < _lists.Count; levelNr++)
                {
                    List<TopScoreEntry> list = _lists[levelNr];

                    for (int i = 0; i < list.Count; i++)
                    {
                        // The queue is its own list, so merges during the round do not shift what
                        // _sendIndex points at.
                        _sendQueue.Add(new KeyValuePair<int, TopScoreEntry>(levelNr, list[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the next entry of the snapshot: its level number and the entry.
        /// </summary>
        /// <returns>False when all entries were written.</returns>
        public bool writeTransferRecord(PacketWriter writer)
        {
            lock (_lock)
            {
                if (_sendIndex >= _sendQueue.Count)
                {
                    return false;
                }

                KeyValuePair<int, TopScoreEntry> item = _sendQueue[_sendIndex++];
                writer.Write(item.Key);
                item.Value.write(writer);

                return true;
            }
        }

        /// <summary>
        /// Reads an entry written by writeTransferRecord and merges it as another player's entry.
        /// </summary>
        public bool readTransferRecord(PacketReader reader)
        {
            int levelNr = reader.ReadInt32();
            // false: an entry received from a peer is never local.
            TopScoreEntry entry = new TopScoreEntry(reader, false);

            // The level is checked after the whole record is read, so the reader still moves past
            // a rejected record. The bound caps how many lists Merge would create.
            if (levelNr < 0 || levelNr > 1000)
            {
                return false;
            }

            Merge(levelNr, entry);
            return true;
        }

        #endregion
    }
}
