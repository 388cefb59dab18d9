using System;
using System.IO;


namespace DalriNo
{
    /// <summary>
    /// A player's gamertag as stored in a leaderboard entry. The default value is an empty, invalid tag.
    /// Gamertags compare without regard to case.
    /// </summary>
    public struct Gamertag
    {
        private string _name;

        public Gamertag(string name)
        {
            _name = name;
        }

        public bool Valid
        {
            get { return !string.IsNullOrEmpty(_name); }
        }

        public bool Equals(ref Gamertag other)
        {
            return CompareTo(ref other) == 0;
        }

        public int CompareTo(ref Gamertag other)
        {
            // Compares the ToString forms, so a default tag and an empty one are equal. Case is
            // ignored ordinally, so "Abc" equals "aBC".
            return string.Compare(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public void Read(BinaryReader reader)
        {
            _name = reader.ReadString();
        }

        public void Write(BinaryWriter writer)
        {
            // Writes ToString, which is never null, because BinaryWriter.Write(string) throws on
            // null. A default tag is written as an empty string.
            writer.Write(ToString());
        }

        public override string ToString()
        {
            return _name ?? string.Empty;
        }
    }
}
