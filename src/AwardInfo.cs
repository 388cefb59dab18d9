/*
 * Keeps one static registry of award descriptions, each with id, title and description keys, a
 * score and an optional secret flag. Entries are added with AddInfo and found by id through a
 * linear scan, or directly by index. GetTotalScore sums the scores of every registered entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Protein;

namespace Game
{
    public sealed class AwardInfo
    {
        /// <summary>
        /// Shared by all callers; duplicate ids are not rejected, so the id lookups return the
        /// first entry added with that id.
        /// </summary>
        private static List<AwardInfo> _infos = new List<AwardInfo>();

        public static void AddInfo(AwardInfo item)
        {
            _infos.Add(item);
        }

        public static int GetInfoCount()
        {
            return _infos.Count;
        }
        
        public static int GetInfoIndex(HashString id)
        {
            for (int i = 0; i < _infos.Count; i++)
            {
                if (_infos[i].Id == id)
                {
                    return i;
                }
            }

            // -1 means no entry has this id, which is also the result for an empty registry.
            return -1;
        }

        public static AwardInfo GetInfo(HashString id)
        {
            for (int i = 0; i < _infos.Count; i++)
            {
                if (_infos[i].Id == id)
                {
                    return _infos[i];
                }
            }

            return null;
        }

        public static AwardInfo GetInfo(int index)
        {
            // No bounds check; an index outside 0 to GetInfoCount() - 1 throws from the list.
            return _infos[index];
        }

        public static int GetTotalScore()
        {
            int score = 0;
            for (int i = 0; i < _infos.Count; i++)
            {
                score += _infos[i].Score;
            }

            return score;
        }

        public HashString Id;
        public HashString Title;
        public HashString Description;
        public int Score;

        [ContentSerializer(Optional = true)]
        public bool Secret;
    }
}
