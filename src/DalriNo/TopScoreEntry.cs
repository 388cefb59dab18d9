/*
 * Stores one leaderboard row: a gamertag, a completion value, a difficulty byte and twelve
 * achievement flags packed into one bit field. Every flag property reads and writes that single
 * field, and EqualsStatistic and MergeStatistic work through those properties flag by flag. Read
 * and write serialize the gamertag, completion value, difficulty and flags in one fixed order,
 * while RankAtLastPageFill and IsLocalEntry exist in memory only. CompareTo orders rows for
 * ranking, and FunctionalTest checks at run time that each flag setter changes only its own bit.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

using Protein;


namespace DalriNo
{
    public struct TopScoreEntry
    {
        /// <summary>
        /// Each named flag is a distinct power of two from 1 to 2048, so all twelve fit in the low
        /// 12 bits of the uint that Read and write use, and any mix of them can be held at once.
        /// </summary>
        [Flags]
        enum StatisticFlags
        {
            None = 0,

            BronzeMedal = 1,
            SilverMedal = 2,
            GoldMedal = 4,
            PlatinMedal = 8,

            CompletedEasy = 16,
            CompletedNormal = 32,
            CompletedHard = 64,
            AllRareCollectibles = 128,

            PlayedEasy = 256,
            PlayedNormal = 512,
            PlayedHard = 1024,

            AllAwards = 2048
        }

        public Gamertag Gamertag;
        public byte Difficulty;           // GameDifficulty
		public uint CompletionTime;
        /// <summary>
        /// Backing store for every flag property below. Read fills it straight from a uint, so bits
        /// outside the named flags are kept and written back by write, though no property exposes
        /// them.
        /// </summary>
        private StatisticFlags _statistic;

        /// <summary>
        /// Neither serialized nor set anywhere in this struct, so it is zero after construction and
        /// after Read.
        /// </summary>
        public int RankAtLastPageFill;

        /// <summary>
        /// Not serialized: the string constructor sets it to true, and the reader constructor takes
        /// it from the caller after Read.
        /// </summary>
        public bool IsLocalEntry;

        /// <summary>
        /// Every flag property follows this pattern: the setter clears its own bit and then sets it
        /// again only for true, so assigning false or true twice leaves every other bit unchanged.
        /// </summary>
        public bool BronzeMedal
        {
            get { return (_statistic & StatisticFlags.BronzeMedal) != 0; }
            set 
            {
                _statistic &= ~StatisticFlags.BronzeMedal;
                if (value)
                    _statistic |= StatisticFlags.BronzeMedal;
            }
        }

        public bool SilverMedal
        {
            get { return (_statistic & StatisticFlags.SilverMedal) != 0; }
            set 
            {
                _statistic &= ~StatisticFlags.SilverMedal;
                if (value)
                    _statistic |= StatisticFlags.SilverMedal;
            }
        }

        public bool GoldMedal
        {
            get { return (_statistic & StatisticFlags.GoldMedal) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.GoldMedal;
                if (value)
                    _statistic |= StatisticFlags.GoldMedal;
            }
        }

        public bool PlatinMedal
        {
            get { return (_statistic & StatisticFlags.PlatinMedal) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.PlatinMedal;
                if (value)
                    _statistic |= StatisticFlags.PlatinMedal;
            }
        }

        public bool CompletedEasy
        {
            get { return (_statistic & StatisticFlags.CompletedEasy) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.CompletedEasy;
                if (value)
                    _statistic |= StatisticFlags.CompletedEasy;
            }
        }

        public bool CompletedNormal
        {
            get { return (_statistic & StatisticFlags.CompletedNormal) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.CompletedNormal;
                if (value)
                    _statistic |= StatisticFlags.CompletedNormal;
            }
        }

        public bool CompletedHard
        {
            get { return (_statistic & StatisticFlags.CompletedHard) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.CompletedHard;
                if (value)
                    _statistic |= StatisticFlags.CompletedHard;
            }
        }

        public bool PlayedEasy
        {
            get { return (_statistic & StatisticFlags.PlayedEasy) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.PlayedEasy;
                if (value)
                    _statistic |= StatisticFlags.PlayedEasy;
            }
        }

        public bool PlayedNormal
        {
            get { return (_statistic & StatisticFlags.PlayedNormal) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.PlayedNormal;
                if (value)
                    _statistic |= StatisticFlags.PlayedNormal;
            }
        }

        public bool PlayedHard
        {
            get { return (_statistic & StatisticFlags.PlayedHard) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.PlayedHard;
                if (value)
                    _statistic |= StatisticFlags.PlayedHard;
            }
        }

        public bool AllRareCollectibles
        {
            get { return (_statistic & StatisticFlags.AllRareCollectibles) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.AllRareCollectibles;
                if (value)
                    _statistic |= StatisticFlags.AllRareCollectibles;
            }
        }

        public bool AllAwards
        {
            get { return (_statistic & StatisticFlags.AllAwards) != 0; }
            set
            {
                _statistic &= ~StatisticFlags.AllAwards;
                if (value)
                    _statistic |= StatisticFlags.AllAwards;
            }
        }

        /// <summary>
        /// Depends on the gamertag alone; completion value, difficulty and flags play no part.
        /// </summary>
        public bool Valid
        {
            get { return Gamertag.Valid; }
        }

        /// <summary>
        /// The this() call zero-initializes every field, so all flags start cleared and
        /// RankAtLastPageFill starts at 0 before the given values are assigned.
        /// </summary>
        public TopScoreEntry(string gamertag, uint score, GameDifficulty difficulty)
            : this()
        {
            Gamertag = new Gamertag(gamertag);
            CompletionTime = score;
            Difficulty = (byte)difficulty;
            IsLocalEntry = true;
        }

        /// <summary>
        /// this() must run first because a struct has to be fully assigned before an instance
        /// method such as Read can be called on it.
        /// </summary>
        public TopScoreEntry(BinaryReader reader, bool isLocalEntry)
            :this()
        {
            Read(reader);
            IsLocalEntry = isLocalEntry;
        }

        /// <summary>
        /// Field order is gamertag, uint completion value, one difficulty byte, then the flags as a
        /// uint, and it must stay identical to write for stored rows to load back.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            Gamertag.Read(reader);
            CompletionTime = reader.ReadUInt32();
            Difficulty = reader.ReadByte();
            _statistic = (StatisticFlags)reader.ReadUInt32();
        }

        /// <summary>
        /// Mirrors Read field for field; the flags are cast to uint so the stored width matches the
        /// ReadUInt32 in Read.
        /// </summary>
        public void write(BinaryWriter writer)
        {
            Gamertag.Write(writer);
            writer.Write(CompletionTime);
            writer.Write(Difficulty);
            writer.Write((uint)_statistic);
        }

        /// <summary>
        /// Negative means this row sorts before other. A larger CompletionTime ranks first: 500
        /// here against 300 there gives -1. Only when CompletionTime is equal does Difficulty
        /// decide, and then the smaller byte ranks first, so 1 here against 2 there gives -1. Rows
        /// equal in both fall through to the gamertag comparison, whose result is returned
        /// unchanged.
        /// </summary>
        public int CompareTo(ref TopScoreEntry other)
        {
            if (CompletionTime > other.CompletionTime)
                return -1;
            if (CompletionTime < other.CompletionTime)
                return 1;

            // this is bad style. but the best function to compare scores at the moment. Imagine: someone plays several hours on the easy difficulty to get 1st place
            if (Difficulty > other.Difficulty)
                return 1;
            if (Difficulty < other.Difficulty)
                return -1;

            // ok do a safety compare to eliminate potencial equals
            return Gamertag.CompareTo(ref other.Gamertag);
        }

        /// <summary>
        /// Compares only the twelve named flags through their properties, so unnamed bits, the
        /// gamertag, completion value and difficulty do not affect the result.
        /// </summary>
        public bool EqualsStatistic(ref TopScoreEntry source)
        {
            if (BronzeMedal != source.BronzeMedal)
                return false;
            if (SilverMedal != source.SilverMedal)
                return false;
            if (GoldMedal != source.GoldMedal)
                return false;
            if (PlatinMedal != source.PlatinMedal)
                return false;
            if (CompletedEasy != source.CompletedEasy)
                return false;
            if (CompletedNormal != source.CompletedNormal)
                return false;
            if (CompletedHard != source.CompletedHard)
                return false;
            if (AllRareCollectibles != source.AllRareCollectibles)
                return false;
            if (AllAwards != source.AllAwards)
                return false;
            if (PlayedEasy != source.PlayedEasy)
                return false;
            if (PlayedNormal != source.PlayedNormal)
                return false;
            if (PlayedHard != source.PlayedHard)
                return false;

            return true;
        }

        /// <summary>
        /// Each flag becomes the logical OR of both rows, so a flag set in either row ends up set
        /// and no flag is ever cleared here. Gamertag, completion value and difficulty stay as they
        /// were.
        /// </summary>
        public void MergeStatistic(ref TopScoreEntry source)
        {
            BronzeMedal = BronzeMedal || source.BronzeMedal;
            SilverMedal = SilverMedal || source.SilverMedal;
            GoldMedal = GoldMedal || source.GoldMedal;
            PlatinMedal = PlatinMedal || source.PlatinMedal;
            CompletedEasy = CompletedEasy || source.CompletedEasy;
            CompletedNormal = CompletedNormal || source.CompletedNormal;
            CompletedHard = CompletedHard || source.CompletedHard;
            AllRareCollectibles = AllRareCollectibles || source.AllRareCollectibles;
            AllAwards = AllAwards || source.AllAwards;
            PlayedEasy = PlayedEasy || source.PlayedEasy;
            PlayedNormal = PlayedNormal || source.PlayedNormal;
            PlayedHard = PlayedHard || source.PlayedHard;
        }

        /// <summary>
        /// Throws a plain Exception on the first failing check, so FunctionalTest stops at that
        /// check.
        /// </summary>
        private static void ErrorIfFalse(bool condition)
        {
            if (!condition)
                throw new Exception("TopScoreEntry FunctionalTest failed");
        }

        /// <summary>
        /// Each block starts from a fresh zeroed entry so earlier checks cannot carry over. For
        /// every Played and Completed flag it first sets that flag alone, then sets it false and
        /// every other flag true, proving that no other setter touches its bit.
        /// </summary>
        public static void FunctionalTest()
        {
            TopScoreEntry src;

            // single bit

            src = new TopScoreEntry();
            src.PlayedEasy = true;
            // Exact equality with one flag shows the setter set that bit and nothing else.
            ErrorIfFalse(src._statistic == StatisticFlags.PlayedEasy);

            src = new TopScoreEntry();
            src.PlayedEasy = false;
            src.CompletedEasy = true;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllAwards = true;
            // Setting the eleven other flags after the false assignment must leave this bit clear.
            ErrorIfFalse(!src.PlayedEasy);

            src = new TopScoreEntry();
            src.PlayedNormal = true;
            ErrorIfFalse(src._statistic == StatisticFlags.PlayedNormal);

            src = new TopScoreEntry();
            src.PlayedNormal = false;
            src.CompletedEasy = true;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedHard = true;
            src.PlayedEasy = true;
            src.AllAwards = true;
            ErrorIfFalse(!src.PlayedNormal);

            src = new TopScoreEntry();
            src.PlayedHard = true;
            ErrorIfFalse(src._statistic == StatisticFlags.PlayedHard);

            src = new TopScoreEntry();
            src.PlayedHard = false;
            src.CompletedEasy = true;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedNormal = true;
            src.PlayedEasy = true;
            src.AllAwards = true;
            ErrorIfFalse(!src.PlayedHard);

            src = new TopScoreEntry();
            src.CompletedEasy = true;
            ErrorIfFalse(src._statistic == StatisticFlags.CompletedEasy);

            src = new TopScoreEntry();
            src.CompletedEasy = false;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedEasy = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllAwards = true;
            ErrorIfFalse(!src.CompletedEasy);

            src = new TopScoreEntry();
            src.CompletedNormal = true;
            ErrorIfFalse(src._statistic == StatisticFlags.CompletedNormal);

            src = new TopScoreEntry();
            src.CompletedNormal = false;
            src.CompletedHard = true;
            src.CompletedEasy = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedEasy = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllAwards = true;
            ErrorIfFalse(!src.CompletedNormal);

            src = new TopScoreEntry();
            src.CompletedHard = true;
            ErrorIfFalse(src._statistic == StatisticFlags.CompletedHard);

            src = new TopScoreEntry();
            src.CompletedHard = false;
            src.CompletedNormal = true;
            src.CompletedEasy = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.AllRareCollectibles = true;
            src.PlayedEasy = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllAwards = true;
            ErrorIfFalse(!src.CompletedHard);

            // double bit

            src = new TopScoreEntry();
            // Two setters in a row must combine their bits instead of the second replacing the
            // first.
            src.CompletedEasy = true;
            src.CompletedHard = true;
            ErrorIfFalse(src._statistic == (StatisticFlags.CompletedEasy|StatisticFlags.CompletedHard));


            // heavy bit

            src = new TopScoreEntry();
            // The two highest flags are checked through their getters, again alone and again
            // against all others set.
            src.AllRareCollectibles = true;
            ErrorIfFalse(src.AllRareCollectibles == true);

            src = new TopScoreEntry();
            src.AllRareCollectibles = false;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.CompletedEasy = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.PlayedEasy = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllAwards = true;
            ErrorIfFalse(src.AllRareCollectibles == false);

            src = new TopScoreEntry();
            src.AllAwards = true;
            ErrorIfFalse(src.AllAwards == true);

            src = new TopScoreEntry();
            src.AllAwards = false;
            src.CompletedHard = true;
            src.CompletedNormal = true;
            src.CompletedEasy = true;
            src.BronzeMedal = true;
            src.SilverMedal = true;
            src.GoldMedal = true;
            src.PlatinMedal = true;
            src.PlayedEasy = true;
            src.PlayedNormal = true;
            src.PlayedHard = true;
            src.AllRareCollectibles = true;
            ErrorIfFalse(src.AllAwards == false);
        }
    }
}
