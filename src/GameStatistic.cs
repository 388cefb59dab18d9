/*
 * Tracks and persists player progress: per-world records, player movement counters, settings,
 * story position, awards and leaderboard entries. A run starts with Begin, which snapshots the
 * current world and player state. Update then accumulates elapsed time while the run is active.
 * The run ends with either Complete, which records times, medals, story progress and awards, or
 * Cancel, which restores the snapshots but still adds the elapsed play time. Each nested class
 * saves and loads itself inside versioned blocks, and the outer Save and Load chain them in one
 * fixed order that both sides must keep in step.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using Microsoft.Xna.Framework.Audio;
using Protein;
using Protein.Menu;
using DalriNo;
using EasyStorage;

namespace Game
{
    /// <summary>
    /// Holds the nested statistic types plus the state of the current run. World and Player are the
    /// live objects that gameplay mutates between Begin and Complete or Cancel.
    /// </summary>
    public class GameStatistic
    {
        /// <summary>
        /// An ordered set of rare collectables keyed by UID. Each entry carries a collected flag,
        /// and lookups are linear scans over a small list.
        /// </summary>
        public class RareCollectableCollection
        {
            /// <summary>
            /// Item is a value type, so changing an element means copying it out of the list,
            /// editing the copy and writing it back.
            /// </summary>
            private struct Item
            {
                public HashString UID;
                public bool Collected;
            }

            private List<Item> _items = new List<Item>(8);

            /// <summary>
            /// Counted on every call rather than cached, so it always matches the list. It is 0 for
            /// an empty collection.
            /// </summary>
            public int CollectedCount
            {
                get
                {
                    int result = 0;

                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (_items[i].Collected)
                        {
                            result++;
                        }
                    }

                    return result;
                }
            }

            public void Clear()
            {
                _items.Clear();
            }

            /// <summary>
            /// Idempotent: if the UID is already present, its existing index is returned and its
            /// collected flag is left untouched. A new UID is appended as not collected, and the
            /// returned index is its last-position index.
            /// </summary>
            public int Add(HashString uid)
            {
                int index = Find(uid);

                if (index != -1)
                {
                    return index;
                }

                _items.Add(new Item
                {
                    UID = uid,
                    Collected = false
                });

                return _items.Count - 1;
            }

            /// <summary>
            /// Returns the first matching index or -1. Add keeps UIDs unique, so the first match is
            /// the only one, except after Load, which appends whatever the stream holds.
            /// </summary>
            private int Find(HashString uid)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].UID == uid)
                    {
                        return i;
                    }
                }

                return -1;
            }

            /// <summary>
            /// Collecting an unknown UID registers it first, so callers do not need a prior Add.
            /// </summary>
            public void Collect(HashString uid)
            {
                int index = Find(uid);

                if (index == -1)
                {
                    index = Add(uid);
                }
                
                // Copy, modify, store back. Assigning through _items[index].Collected directly is
                // not allowed for a struct element of a List, and changing only the local copy
                // would be lost.
                Item item = _items[index];
                item.Collected = true;
                _items[index] = item;
            }

            /// <summary>
            /// Unknown UIDs count as not collected; the -1 check short-circuits before indexing.
            /// </summary>
            public bool IsCollected(HashString uid)
            {
                int index = Find(uid);
                return index != -1 && _items[index].Collected;
            }

            /// <summary>
            /// Replaces the destination's contents entirely. Because Item is a struct, the
            /// destination list receives its own element values, and later Collect calls on either
            /// side do not affect the other.
            /// </summary>
            public void CopyTo(RareCollectableCollection dest)
            {
                dest._items.Clear();
                dest._items.AddRange(_items);
            }

            /// <summary>
            /// Merges another collection into this one as a union. UIDs missing here are added, and
            /// a collected flag in the source sets it here too. The merge never clears a flag, so
            /// merging a collection where an item is uncollected leaves an already collected item
            /// collected.
            /// </summary>
            public void Add(RareCollectableCollection value)
            {
                for (int i = 0; i < value._items.Count; i++)
                {
                    Item item = value._items[i];

                    Add(item.UID);

                    if (item.Collected)
                    {
                        Collect(item.UID);
                    }
                }
            }

            /// <summary>
            /// Clears first, so a block the reader does not accept leaves the collection empty
            /// instead of holding stale data. Version 1 stores a count followed by UID and flag
            /// pairs, in the same order Save writes them.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                Clear();

                int version = -1;

                // When BeginBlock rejects the block, SkipBlock moves the reader past it so the
                // enclosing WorldStatistic can keep reading.
                if (!reader.BeginBlock("RareCollectableCollection", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    int count = reader.ReadInt32();

                    for (int i = 0; i < count; i++)
                    {
                        Item item = new Item();
                        item.UID = reader.ReadHashString();
                        item.Collected = reader.ReadBool();
                        _items.Add(item);
                    }
                }

                reader.EndBlock();
            }

            /// <summary>
            /// Always writes version 1: a count and then, for each item, its UID and collected
            /// flag. Load reads exactly that sequence.
            /// </summary>
            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("RareCollectableCollection", 1);

                writer.Write(_items.Count);

                for (int i = 0; i < _items.Count; i++)
                {
                    Item item = _items[i];

                    writer.Write(item.UID);
                    writer.Write(item.Collected);
                }

                writer.EndBlock();
            }
        }

        /// <summary>
        /// Running aggregate of a series of float samples. It keeps the total, minimum, maximum and
        /// latest value, plus a flag telling whether any sample has been submitted.
        /// </summary>
        public class PeriodStatistic
        {
            public float Total
            {
                get;
                private set;
            }

            public float Min
            {
                get;
                private set;
            }

            public float Max
            {
                get;
                private set;
            }

            public float RecentValue
            {
                get;
                private set;
            }

            public bool Valid
            {
                get; 
                private set;
            }

            /// <summary>
            /// Min starts at float.MaxValue and Max at float.MinValue, so the first Submit replaces
            /// both. Until then Valid is false, and Min and Max should not be read as real values.
            /// </summary>
            public PeriodStatistic()
            {
                Min = float.MaxValue;
                Max = float.MinValue;
                Total = 0;
                Valid = false;
                RecentValue = 0;
            }

            /// <summary>
            /// Example: after submitting 5 and then 3, Min is 3, Max is 5, Total is 8 and
            /// RecentValue is 3.
            /// </summary>
            public void Submit(float period)
            {
                RecentValue = period;
                Min = Math.Min(Min, period);
                Max = Math.Max(Max, period);
                Total += period;

                Valid = true;
            }

            public void CopyTo(PeriodStatistic dest)
            {
                dest.RecentValue = RecentValue;
                dest.Min = Min;
                dest.Max = Max;
                dest.Total = Total;
                dest.Valid = Valid;
            }

            /// <summary>
            /// Merges by submitting the other statistic's Total as one new sample, not by combining
            /// its Min and Max. Merging a statistic with Total 8 therefore adds 8 to Total and may
            /// make 8 the new Max.
            /// </summary>
            public void Add(PeriodStatistic value)
            {
                Submit(value.Total);
            }

            /// <summary>
            /// Reads four raw values with no block header, so it relies on the caller to be
            /// positioned at the data written by Save. RecentValue is not part of the stream, so it
            /// keeps its current value here.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                Min = reader.ReadSingle();
                Max = reader.ReadSingle();
                Total = reader.ReadSingle();
                Valid = reader.ReadBool();
            }

            /// <summary>
            /// Writes Min, Max, Total and Valid in the order Load reads them. Any change must be
            /// made on both sides together.
            /// </summary>
            public void Save(BinaryWriterAdapter writer)
            {
                writer.Write(Min);
                writer.Write(Max);
                writer.Write(Total);
                writer.Write(Valid);
            }
        }

        /// <summary>
        /// Per-world record: lock state, rare collectables, total play time overall and by
        /// difficulty, completion times overall and by difficulty, medals, completed difficulties
        /// and a recorded ghost tape.
        /// </summary>
        public class WorldStatistic
        {

            public HashString UID
            {
                get;
                set;
            }

            public bool Locked
            {
                get;
                set;
            }

            public RareCollectableCollection RareCollectables
            {
                get;
                private set;
            }

            /// <summary>
            /// Reset to 0 by Begin before the snapshot is taken. It is not saved or loaded by this
            /// class.
            /// </summary>
            public int TimeCollectablesFound
            {
                get;
                set;
            }

            public float TotalPlayTime
            {
                get;
                set;
            }

            public float TotalPlayTimeEasy
            {
                get;
                set;
            }

            public float TotalPlayTimeNormal
            {
                get;
                set;
            }

            public float TotalPlayTimeHard
            {
                get;
                set;
            }

            public PeriodStatistic CompletionTime
            {
                get;
                set;
            }

            public PeriodStatistic CompletionTimeEasy
            {
                get;
                set;
            }

            public PeriodStatistic CompletionTimeNormal
            {
                get;
                set;
            }

            public PeriodStatistic CompletionTimeHard
            {
                get;
                set;
            }

            public PlayerGhostTape GhostTape
            {
                get;
                private set;
            }

            public bool BronzeMedal
            {
                get;
                internal set;
            }

            public bool SilverMedal
            {
                get;
                internal set;
            }

            public bool GoldMedal
            {
                get;
                internal set;
            }

            public bool PlatinMedal
            {
                get;
                internal set;
            }

            public bool CompletedEasy
            {
                get;
                internal set;
            }

            public bool CompletedNormal
            {
                get;
                internal set;
            }

            public bool CompletedHard
            {
                get;
                internal set;
            }

            /// <summary>
            /// True if at least one of the four medal flags is set. CheckAwards uses it for the
            /// medal award.
            /// </summary>
            public bool HasAnyMedal
            {
                get
                {
                    return BronzeMedal || SilverMedal || GoldMedal || PlatinMedal;
                }
            }

            /// <summary>
            /// A new world starts locked with an empty UID and fresh aggregates. The ghost tape is
            /// created at its default capacity so that CopyTo and Load always have a target.
            /// </summary>
            public WorldStatistic()
            {
                UID = HashString.Empty;
                Locked = true;
                RareCollectables = new RareCollectableCollection();
                CompletionTime = new PeriodStatistic();
                CompletionTimeEasy = new PeriodStatistic();
                CompletionTimeNormal = new PeriodStatistic();
                CompletionTimeHard = new PeriodStatistic();
                GhostTape = new PlayerGhostTape(PlayerGhostTape.DefaultCapacity);
            }

            /// <summary>
            /// Builds a completion score out of fixed weights. Each of the four medals gives 10,
            /// easy completion gives 15, normal and hard give 10 each, and the rare collectables
            /// give up to 25 in proportion to how many were found. With everything done, the total
            /// is 40 + 35 + 25 = 100, which is the threshold CheckAwards tests.
            /// </summary>
            public int GetCompletion(GameWorldInfo info)
            {
                int result = 0;

                if (BronzeMedal)
                {
                    result += 10;
                }

                if (SilverMedal)
                {
                    result += 10;
                }

                if (GoldMedal)
                {
                    result += 10;
                }

                if (PlatinMedal)
                {
                    result += 10;
                }

                if (CompletedEasy)
                {
                    result += 15;
                }

                if (CompletedNormal)
                {
                    result += 10;
                }

                if (CompletedHard)
                {
                    result += 10;
                }

                // Both counts must be positive. This avoids a division by zero when the world has
                // no rare collectables, and it skips the calculation when none were found.
                if (RareCollectables.CollectedCount > 0 && info.RareCollectableCount > 0)
                {
                    // Example: with 3 of 4 collectables found, this gives 0.25 * 3 = 0.75, and
                    // 0.75 * 25 = 18.75 before Truncate converts it to the int score added to the
                    // result.
                    float rareCollectablePercentage = (1.0f / info.RareCollectableCount) * RareCollectables.CollectedCount;
                    int score = (rareCollectablePercentage * 25.0f).Truncate();
                    result += score;
                }

                return result;
            }

            /// <summary>
            /// Deep-copies into dest, using each sub-object's own CopyTo so that dest keeps its own
            /// instances. TimeCollectablesFound is not part of the copy.
            /// </summary>
            public void CopyTo(WorldStatistic dest)
            {
                dest.UID = UID;
                dest.Locked = Locked;
                RareCollectables.CopyTo(dest.RareCollectables);
                CompletionTime.CopyTo(dest.CompletionTime);
                CompletionTimeEasy.CopyTo(dest.CompletionTimeEasy);
                CompletionTimeNormal.CopyTo(dest.CompletionTimeNormal);
                CompletionTimeHard.CopyTo(dest.CompletionTimeHard);
                dest.TotalPlayTime = TotalPlayTime;
                dest.TotalPlayTimeEasy = TotalPlayTimeEasy;
                dest.TotalPlayTimeNormal = TotalPlayTimeNormal;
                dest.TotalPlayTimeHard = TotalPlayTimeHard;
                dest.CompletedEasy = CompletedEasy;
                dest.CompletedNormal = CompletedNormal;
                dest.CompletedHard = CompletedHard;
                dest.BronzeMedal = BronzeMedal;
                dest.SilverMedal = SilverMedal;
                dest.GoldMedal = GoldMedal;
                dest.PlatinMedal = PlatinMedal;
                GhostTape.CopyTo(dest.GhostTape);
            }

            /// <summary>
            /// Merging another world record only folds in its rare collectables; the other fields
            /// of this record are left unchanged.
            /// </summary>
            public void Add(WorldStatistic value)
            {
                RareCollectables.Add(value.RareCollectables);
            }

            /// <summary>
            /// Fields are read in version order, each gated on the version when it was introduced.
            /// An older save therefore fills only its fields, and the rest keep their constructor
            /// defaults.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                int version = -1;

                if (!reader.BeginBlock("WorldStatistic", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    UID = reader.ReadHashString();
                    Locked = reader.ReadBool();
                    RareCollectables.Load(reader);
                }

                if (version >= 2)
                {
                    TotalPlayTime = reader.ReadSingle();
                    CompletionTime.Load(reader);
                }

                // Only version 3 stored this extra int. It is read and discarded so that the
                // following fields line up; versions 4 and later do not contain it.
                if (version == 3)
                {
                    reader.ReadInt32();
                }

                if (version >= 4)
                {
                    BronzeMedal = reader.ReadBool();
                    SilverMedal = reader.ReadBool();
                    GoldMedal = reader.ReadBool();
                    PlatinMedal = reader.ReadBool();
                    CompletedEasy = reader.ReadBool();
                    CompletedNormal = reader.ReadBool();
                    CompletedHard = reader.ReadBool();
                }

                if (version >= 5)
                {
                    GhostTape.Load(reader);
                }

                if (version >= 6)
                {
                    CompletionTimeEasy.Load(reader);
                    CompletionTimeNormal.Load(reader);
                    CompletionTimeHard.Load(reader);
                }

                if (version >= 7)
                {
                    TotalPlayTimeEasy = reader.ReadSingle();
                    TotalPlayTimeNormal = reader.ReadSingle();
                    TotalPlayTimeHard = reader.ReadSingle();
                }

                reader.EndBlock();
            }

            /// <summary>
            /// Always writes version 7 with every field in the exact order Load consumes them. The
            /// nested RareCollectables and GhostTape data are embedded inline.
            /// </summary>
            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("WorldStatistic", 7);

                writer.Write(UID);
                writer.Write(Locked);
                RareCollectables.Save(writer);
                writer.Write(TotalPlayTime);
                CompletionTime.Save(writer);
                writer.Write(BronzeMedal);
                writer.Write(SilverMedal);
                writer.Write(GoldMedal);
                writer.Write(PlatinMedal);
                writer.Write(CompletedEasy);
                writer.Write(CompletedNormal);
                writer.Write(CompletedHard);
                GhostTape.Save(writer);
                CompletionTimeEasy.Save(writer);
                CompletionTimeNormal.Save(writer);
                CompletionTimeHard.Save(writer);
                writer.Write(TotalPlayTimeEasy);
                writer.Write(TotalPlayTimeNormal);
                writer.Write(TotalPlayTimeHard);

                writer.EndBlock();
            }
        }

        /// <summary>
        /// Player-wide counters: walk and glide period aggregates, jump count, death count, total
        /// movement and score.
        /// </summary>
        public class PlayerStatistic
        {

            public PeriodStatistic WalkPeriod
            {
                get;
                set;
            }

            public PeriodStatistic GlidePeriod
            {
                get;
                set;
            }

            public int JumpCount
            {
                get;
                set;
            }

            public int DeathCount
            {
                get;
                set;
            }

            public float MovementTotal
            {
                get;
                set;
            }

            public int Score
            {
                get;
                set;
            }

            public PlayerStatistic()
            {
                WalkPeriod = new PeriodStatistic();
                GlidePeriod = new PeriodStatistic();
            }

            /// <summary>
            /// Copies the fields that Begin snapshots and Cancel restores. PlayerDeathCount relies
            /// on the copied DeathCount to compute deaths during the current run.
            /// </summary>
            public void CopyTo(PlayerStatistic dest)
            {
                WalkPeriod.CopyTo(dest.WalkPeriod);
                GlidePeriod.CopyTo(dest.GlidePeriod);
                dest.MovementTotal = MovementTotal;
                dest.JumpCount = JumpCount;
                dest.DeathCount = DeathCount;
            }

            /// <summary>
            /// Accumulates another statistic into this one. The period aggregates merge through
            /// PeriodStatistic.Add, so each becomes one submitted sample, and the counters and
            /// movement total are summed.
            /// </summary>
            public void Add(PlayerStatistic value)
            {
                WalkPeriod.Add(value.WalkPeriod);
                GlidePeriod.Add(value.GlidePeriod);
                MovementTotal += value.MovementTotal;
                JumpCount += value.JumpCount;
                DeathCount += value.DeathCount;
            }

            /// <summary>
            /// Gated reads follow the version history: the periods and movement come first, then
            /// score, jumps and deaths. Blocks written with a lower version leave the later fields
            /// at their current values.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                int version = -1;

                if (!reader.BeginBlock("PlayerStatistic", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    WalkPeriod.Load(reader);
                    GlidePeriod.Load(reader);
                    MovementTotal = reader.ReadSingle();
                }

                if (version >= 2)
                {
                    Score = reader.ReadInt32();
                }

                if (version >= 3)
                {
                    JumpCount = reader.ReadInt32();
                }

                if (version >= 4)
                {
                    DeathCount = reader.ReadInt32();
                }

                reader.EndBlock();
            }

            /// <summary>
            /// Writes version 4 in the order Load reads it. Any new field must be appended at the
            /// end with a higher version so that older files still load.
            /// </summary>
            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("PlayerStatistic", 4);

                WalkPeriod.Save(writer);
                GlidePeriod.Save(writer);
                writer.Write(MovementTotal);
                writer.Write(Score);
                writer.Write(JumpCount);
                writer.Write(DeathCount);

                writer.EndBlock();
            }
        }

        /// <summary>
        /// User settings stored as integer percentages from 0 to 100 plus a few flags. Apply pushes
        /// them into the audio, music, vibration, localisation and display systems.
        /// </summary>
        public class Configuration : IEquatable<GameStatistic.Configuration>
        {
            public int MusicVolume
            {
                get;
                set;
            }

            public int SoundVolume
            {
                get;
                set;
            }

            public int VibrationIntensity
            {
                get;
                set;
            }

            public LOC.LanguageId Language
            {
                get;
                set;
            }

            public int SafeAreaValue
            {
                get;
                set;
            }

            public int Brightness
            {
                get;
                set;
            }

            public bool FirstBoot
            {
                get;
                set;
            }

            public bool ShowGhost
            {
                get;
                set;
            }

            /// <summary>
            /// Defaults: full volumes, full vibration and brightness, the language the localisation
            /// singleton currently has, the painter's default safe area, and first-boot and ghost
            /// display turned on.
            /// </summary>
            public Configuration()
            {
                MusicVolume = 100;
                SoundVolume = 100;
                VibrationIntensity = 100;
                Language = LOC.Instance.Language;
                SafeAreaValue = Painter.DefaultSafeAreaValue;
                Brightness = 100;
                FirstBoot = true;
                ShowGhost = true;
            }

            /// <summary>
            /// Field-by-field value comparison that returns false on the first mismatch or on a
            /// null argument. Only this typed overload is declared here, so object.Equals and
            /// GetHashCode are not changed by it.
            /// </summary>
            public bool Equals(Configuration other)
            {
                if (other == null)
                {
                    return false;
                }

                if (MusicVolume != other.MusicVolume)
                {
                    return false;
                }

                if (SoundVolume != other.SoundVolume)
                {
                    return false;
                }

                if (VibrationIntensity != other.VibrationIntensity)
                {
                    return false;
                }

                if (Language != other.Language)
                {
                    return false;
                }

                if (SafeAreaValue != other.SafeAreaValue)
                {
                    return false;
                }

                if (Brightness != other.Brightness)
                {
                    return false;
                }

                if (FirstBoot != other.FirstBoot)
                {
                    return false;
                }

                if (ShowGhost != other.ShowGhost)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Converts the percentages to a 0 to 1 scale, so a volume of 80 becomes 0.8. The sound
            /// volume drives both the "Default" and "Menu" audio categories, and the music volume
            /// drives "Music".
            /// </summary>
            public void Apply(Microsoft.Xna.Framework.Game game)
            {
                IAudioEngineService audioEngineService = game.Services.GetService(typeof(IAudioEngineService)) as IAudioEngineService;

                // The audio categories are set only when an audio engine service is registered.
                // The music player, vibration, language and painter settings are applied in every
                // case.
                if (audioEngineService != null)
                {
                    AudioCategory defaultCategory = audioEngineService.AudioEngine.GetCategory("Default");
                    defaultCategory.SetVolume(SoundVolume / 100.0f);

                    AudioCategory menuCategory = audioEngineService.AudioEngine.GetCategory("Menu");
                    menuCategory.SetVolume(SoundVolume / 100.0f);

                    AudioCategory musicCategory = audioEngineService.AudioEngine.GetCategory("Music");
                    musicCategory.SetVolume(MusicVolume / 100.0f);
                }

                MusicPlayer.Instance.MaxMusicVolume = MusicVolume / 100.0f;

                VibrationManager.Instance.Intensity = (VibrationIntensity / 100.0f);

                LOC.Instance.Language = Language;

                Painter.SafeAreaValue = SafeAreaValue;

                Painter.Brightness = (Brightness / 100.0f);
            }

            public void CopyTo(Configuration dest)
            {
                dest.MusicVolume = MusicVolume;
                dest.SoundVolume = SoundVolume;
                dest.VibrationIntensity = VibrationIntensity;
                dest.Language = Language;
                dest.SafeAreaValue = SafeAreaValue;
                dest.Brightness = Brightness;
                dest.FirstBoot = FirstBoot;
                dest.ShowGhost = ShowGhost;
            }

            /// <summary>
            /// Before version 5, vibration was stored as a single bool inside the version 1 fields,
            /// and it is mapped here to 100 or 0. From version 5 on, it is a separate int read
            /// after Brightness, in the same position that Save writes it.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                int version = -1;

                if (!reader.BeginBlock("Configuration", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    MusicVolume = reader.ReadInt32();
                    SoundVolume = reader.ReadInt32();

                    if (version < 5)
                    {
                        VibrationIntensity = reader.ReadBool() ? 100 : 0;
                    }
                }

                if (version >= 2)
                {
                    Language = (LOC.LanguageId) reader.ReadInt32();
                }

                if (version >= 3)
                {
                    SafeAreaValue = reader.ReadInt32();
                }

                if (version >= 4)
                {
                    Brightness = reader.ReadInt32();
                }

                if (version >= 5)
                {
                    VibrationIntensity = reader.ReadInt32();
                }

                if (version >= 6)
                {
                    FirstBoot = reader.ReadBool();
                }

                if (version >= 7)
                {
                    ShowGhost = reader.ReadBool();
                }
                Language = LOC.LanguageId.English;
                reader.EndBlock();
            }

            /// <summary>
            /// Writes version 7. Vibration is written as an int after Brightness, matching the
            /// version 5 and later branch of Load, so the old bool form is never produced again.
            /// </summary>
            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("Configuration", 7);

                writer.Write(MusicVolume);
                writer.Write(SoundVolume);
                writer.Write((int)Language);

                writer.Write(SafeAreaValue);
                writer.Write(Brightness);
                writer.Write(VibrationIntensity);
                writer.Write(FirstBoot);
                writer.Write(ShowGhost);

                writer.EndBlock();
            }
        }

        /// <summary>
        /// Story mode position: the index of the next level to play and whether the story has been
        /// finished.
        /// </summary>
        public class GameStoryProgress
        {
            public int LevelNr
            {
                get;
                set;
            }

            public bool Completed
            {
                get;
                set;
            }

            /// <summary>
            /// A LevelNr of -1 means no story is in progress. The constructor starts with -1, and
            /// NewStory sets it to 0.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    return LevelNr != -1;
                }
            }

            /// <summary>
            /// Returns 100 once the story is completed. Otherwise it scales LevelNr by the number
            /// of levels. For example, with 10 levels and LevelNr 3 it computes 100 / 10 * 3 = 30,
            /// which Round(0) turns into the returned int.
            /// </summary>
            public int PercentageProgress
            {
                get
                {
                    if (Completed)
                    {
                        return 100;
                    }

                    float levelCount = GameWorldInfo.GetInfoCount();

                    // A level number of 0 returns 0 directly, before the division result is used.
                    if (LevelNr == 0)
                    {
                        return 0;
                    }

                    return (int)(100f / levelCount * LevelNr).Round(0);
                }
            }

            public GameStoryProgress()
            {
                LevelNr = -1;
            }

            public void NewStory()
            {
                LevelNr = 0;
                Completed = false;
            }

            public void CopyTo(GameStoryProgress dest)
            {
                dest.LevelNr = LevelNr;
                dest.Completed = Completed;
            }

            /// <summary>
            /// Version 1 stores only LevelNr, and version 2 adds the completion flag. The
            /// "StoryProgress" block name matches Save.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                int version = -1;

                if (!reader.BeginBlock("StoryProgress", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    LevelNr = reader.ReadInt32();
                }

                if (version >= 2)
                {
                    Completed = reader.ReadBool();
                }

                reader.EndBlock();
            }

            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("StoryProgress", 2);

                writer.Write(LevelNr);
                writer.Write(Completed);

                writer.EndBlock();
            }
        }

        /// <summary>
        /// Set of awards keyed by id. An entry is created the first time it is unlocked or when it
        /// is loaded, and each unlock notifies the registered award notification service.
        /// </summary>
        public class AwardStatistic
        {
            private Microsoft.Xna.Framework.Game _game;

            private List<Award> _items = new List<Award>();

            public int Count
            {
                get
                {
                    int result = 0;

                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (_items[i].Unlocked)
                        {
                            result++;
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// Sums the score of every unlocked award whose info can be looked up. Unlocked awards
            /// without info contribute nothing, so with no unlocked awards the result is 0.
            /// </summary>
            public int Score
            {
                get
                {
                    int result = 0;

                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (_items[i].Unlocked)
                        {
                            AwardInfo info = AwardInfo.GetInfo(_items[i].Id);
                            if (info != null)
                            {
                                result += info.Score;
                            }
                        }
                    }

                    return result;
                }
            }

            public AwardStatistic(Microsoft.Xna.Framework.Game game)
            {
                _game = game;
            }

            public bool IsUnlocked(HashString id)
            {
                int index = IndexOf(id);
                bool result = false;

                if (index != -1)
                {
                    result = _items[index].Unlocked;
                }

                return result;
            }

            /// <summary>
            /// The "-NoAward" command-line switch turns every unlock into a no-op. Otherwise an
            /// unknown id is appended first. The notification is raised only when Unlocked goes
            /// from false to true, so repeated unlocks of the same award show nothing more.
            /// </summary>
            public void Unlock(HashString id)
            {
                if (Commandline.GetBool("-NoAward", false))
                {
                    return;
                }

                int index = IndexOf(id);

                if (index == -1)
                {
                    _items.Add(new Award(id));
                    index = _items.Count - 1;
                }

                Award item = _items[index];

                if (!item.Unlocked)
                {
                    item.Unlocked = true;
                    OnUnlockedAward(item);
                }
            }

            private int IndexOf(HashString id)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].Id == id)
                    {
                        return i;
                    }
                }

                return -1;
            }

            /// <summary>
            /// Quietly does nothing when no IAwardNotificatorService is registered, so unlocking
            /// works without any user interface.
            /// </summary>
            private void OnUnlockedAward(Award award)
            {
                IAwardNotificatorService sendAward = _game.Services.GetService( typeof( IAwardNotificatorService ) ) as IAwardNotificatorService;

                if ( sendAward == null )
                {
                    return;
                }

                sendAward.AwardNotification.ShowAward( award );
            }

            /// <summary>
            /// Clears first, so a rejected block leaves no awards. Version 1 stores a count and
            /// then id and unlocked pairs, in the order Save writes them.
            /// </summary>
            public void Load(BinaryReaderAdapter reader)
            {
                _items.Clear();

                int version = -1;

                if (!reader.BeginBlock("Awards", ref version))
                {
                    reader.SkipBlock();
                    return;
                }

                if (version >= 1)
                {
                    int size = reader.ReadInt32();

                    for (int i = 0; i < size; i++)
                    {
                        HashString id = reader.ReadHashString();
                        bool unlocked = reader.ReadBool();

                        _items.Add(new Award(id) { Unlocked = unlocked });
                    }
                }

                reader.EndBlock();
            }

            public void Save(BinaryWriterAdapter writer)
            {
                writer.BeginBlock("Awards", 1);

                writer.Write(_items.Count);

                for (int i = 0; i < _items.Count; i++)
                {
                    Award item = _items[i];

                    writer.Write(item.Id);
                    writer.Write(item.Unlocked);
                }

                writer.EndBlock();
            }
        }

        /// <summary>
        /// Snapshots taken by Begin. Cancel restores them, and PlayerDeathCount compares against
        /// the player snapshot. They stay null until the first Begin.
        /// </summary>
        private PlayerStatistic _playerBefore;

        private WorldStatistic _worldBefore;

        /// <summary>
        /// Backing field for Bonustime, whose setter keeps it no larger than GamePlaytime.
        /// </summary>
        private float _bonustime;

        /// <summary>
        /// Raw milliseconds of the current run, including frames excluded from GamePlaytime. It is
        /// added to the world's play-time totals on Complete or Cancel.
        /// </summary>
        private float _gametime;

        /// <summary>
        /// One-shot flag read and reset by the next active Update, so it excludes only that frame
        /// from GamePlaytime.
        /// </summary>
        private bool _supressPlaytimeCounter;

        public List<WorldStatistic> Worlds
        {
            get;
            private set;
        }

        public PlayerStatistic Player
        {
            get;
            private set;
        }

        public WorldStatistic World
        {
            get;
            private set;
        }

        public GameWorldInfo WorldInfo
        {
            get;
            private set;
        }

        public Configuration Config
        {
            get;
            private set;
        }

        /// <summary>
        /// True between Begin and Complete or Cancel. Update only counts time while it is set.
        /// </summary>
        public bool IsActive
        {
            get;
            private set;
        }

        public GameMode GameMode
        {
            get;
            set;
        }

        /// <summary>
        /// Treats the flags value as a bitmask indexed by the GameMode value. For example, with
        /// GameMode equal to 1 and flags equal to 2 (binary 10), (2 &gt;&gt; 1) &amp; 1 is 1, so
        /// the result is true.
        /// </summary>
        public bool Contains(GameModeFlags gameModeFlags)
        {
            int flags = (int)gameModeFlags;

            if (((flags >> (int)this.GameMode) & 1) == 0)
            {
                return false;
            }

            return true;
        }

        public GameDifficulty GameDifficulty
        {
            get;
            set;
        }

        public GameStoryProgress StoryProgress
        {
            get;
            private set;
        }

        public float GamePlaytime
        {
            get;
            private set;
        }

        /// <summary>
        /// One last-played world UID per game mode, indexed by the GameMode value. Begin writes it,
        /// and the outer Save and Load persist it.
        /// </summary>
        private HashString[] _lastPlayedWorlds = new HashString[(int)GameMode.Max];

        /// <summary>
        /// The bonus is clamped to the current GamePlaytime, so the completion time can never go
        /// below zero. A bonus of 5000 with 3000 ms played is stored as 3000.
        /// </summary>
        public float Bonustime
        {
            get
            {
                return _bonustime;
            }

            set
            {
                _bonustime = value;

                if (_bonustime > GamePlaytime)
                {
                    _bonustime = GamePlaytime;
                }
            }
        }

        /// <summary>
        /// Play time minus bonus, clamped at zero and then floored by FromMilliseconds to the
        /// displayed precision. This is the value Complete records and compares against the medal
        /// times.
        /// </summary>
        public float GameCompletiontime
        {
            get
            {
                float time = Math.Max(0, GamePlaytime - Bonustime);

                return FromMilliseconds(time);
            }
        }

        /// <summary>
        /// Deaths since Begin, calculated as the current count minus the snapshot and clamped at
        /// zero. It needs Begin to have run, because _playerBefore is set there.
        /// </summary>
        public int PlayerDeathCount
        {
            get
            {
                return Math.Max(0, Player.DeathCount - _playerBefore.DeathCount);
            }
        }

        /// <summary>
        /// The cast drops the fraction first. Then, depending on the number of decimals shown, it
        /// floors to 100 ms or 10 ms steps. For example, 12345.6 becomes 12300 with 1 decimal,
        /// 12340 with 2 decimals, and 12345 otherwise.
        /// </summary>
        private float FromMilliseconds(float milliseconds)
        {
            int trunc = (int)milliseconds;

            //floor time to our 10 or 100th ms format
            switch(GameTimeHelper.MillisecondDecimals)
            {
                default:
                    return trunc;
                case 1:
                    return (trunc / 100) * 100;
                case 2:
                    return (trunc / 10) * 10;
            }
        }

        /// <summary>
        /// Sum of every world's total play time, floored the same way as the completion time. It is
        /// 0 when there are no worlds.
        /// </summary>
        public float TotalPlaytime
        {
            get
            {
                float result = 0;

                for (int i = 0; i < Worlds.Count; i++)
                {
                    result += Worlds[i].TotalPlayTime;
                }

                return FromMilliseconds(result);
            }
        }

        public Microsoft.Xna.Framework.Game Game
        {
            get;
            private set;
        }

        public GameWorldInfoCollection WorldInfos
        {
            get;
            private set;
        }

        public AwardStatistic Awards
        {
            get;
            private set;
        }

        public TopScoreListContainer Leaderboards
        {
            get;
            private set;
        }

        /// <summary>
        /// Clear builds every sub-object, so a statistic is usable right after construction.
        /// WorldInfos stays null with this constructor, and that skips the story-progress update in
        /// Complete.
        /// </summary>
        public GameStatistic(Microsoft.Xna.Framework.Game game)
        {
            Game = game;
            Clear();
        }

        /// <summary>
        /// Makes sure that every known world has a record. Missing ones are added locked with their
        /// UID, and existing ones are kept as they are.
        /// </summary>
        public GameStatistic(Microsoft.Xna.Framework.Game game, GameWorldInfoCollection worldInfos) : this(game)
        {
            WorldInfos = worldInfos;

            for (int i = 0; i < worldInfos.Count; i++)
            {
                GameWorldInfo item = worldInfos[i];

                WorldStatistic statistic = FindWorldStatistic(item.UID);

                if (statistic == null)
                {
                    statistic = new WorldStatistic();
                    statistic.UID = item.UID;
                    statistic.Locked = true;
                    Worlds.Add(statistic);
                }
            }
        }

        /// <summary>
        /// Resets everything to a fresh profile. The "-GameMode" command-line switch can select
        /// freeplay, and any other value falls back to story mode. The awards object receives Game,
        /// which must be set before Clear runs.
        /// </summary>
        public void Clear()
        {
            Worlds = new List<WorldStatistic>();
            GameDifficulty = GameDifficulty.Normal;
            Bonustime = 0;
            GamePlaytime = 0;
            GameMode = GameMode.Story;



            if (Commandline.Exists("-GameMode"))
            {
                string mode = Commandline.GetString("-GameMode", "story").ToLower();

                switch (mode)
                {
                    case "story":
                        GameMode = GameMode.Story;
                        break;
                    case "freeplay":
                        GameMode = GameMode.Freeplay;
                        break;
                    default:
                        GameMode = GameMode.Story;
                        break;
                }
            }

            Player = new PlayerStatistic();
            World = new WorldStatistic();
            Config = new Configuration();
            WorldInfo = new GameWorldInfo();
            StoryProgress = new GameStoryProgress();
            Awards = new AwardStatistic(Game);
            Leaderboards = new TopScoreListContainer(GameWorldInfo.GetInfoCount(), 500);
        }

        /// <summary>
        /// Starts a run. It starts the leaderboard sync if allowed, applies an optional
        /// "-Difficulty" override, finds or creates the world record, snapshots world and player
        /// for Cancel, records the world as last played for the current mode, and zeroes the run
        /// timers.
        /// </summary>
        public void Begin(GameWorldInfo worldInfo)
        {
            BeginLeaderboard();

            if (Commandline.Exists("-Difficulty"))
            {
                string mode = Commandline.GetString("-Difficulty", "normal").ToLower();
                switch (mode)
                {
                    case "easy":
                        GameDifficulty = GameDifficulty.Easy;
                        break;
                    case "hard":
                        GameDifficulty = GameDifficulty.Hard;
                        break;
                    case "normal":
                        GameDifficulty = GameDifficulty.Normal;
                        break;
                    default:
                        GameDifficulty = GameDifficulty.Normal;
                        break;
                }
            }

            IsActive = true;

            WorldInfo = worldInfo;

            // A world missing from the list is created locked and appended, so World is never null
            // after Begin.
            World = FindWorldStatistic(worldInfo.UID);

            if (World == null)
            {
                World = new WorldStatistic();
                World.UID = worldInfo.UID;
                World.Locked = true;

                Worlds.Add(World);
            }

            _worldBefore = new WorldStatistic();

            // Reset before the snapshot so that a later Cancel also restores it to 0.
            World.TimeCollectablesFound = 0;
            World.CopyTo(_worldBefore);

            _playerBefore = new PlayerStatistic();
            Player.CopyTo(_playerBefore);

            _lastPlayedWorlds[(int)GameMode] = worldInfo.UID;

            // GamePlaytime is zeroed before Bonustime, so the bonus clamp compares against the new
            // zero play time.
            GamePlaytime = 0;
            Bonustime = 0;
            _gametime = 0;
        }

        /// <summary>
        /// Adds the raw run time to the world's overall total and to the total for the current
        /// difficulty. It is called on both Complete and Cancel, so abandoned runs still count as
        /// played time.
        /// </summary>
        private void UpdateTotalPlayTime()
        {
            World.TotalPlayTime += _gametime;

            switch(GameDifficulty)
            {
                case GameDifficulty.Easy:
                    World.TotalPlayTimeEasy += _gametime;
                    break;
                case GameDifficulty.Normal:
                    World.TotalPlayTimeNormal += _gametime;
                    break;
                case GameDifficulty.Hard:
                    World.TotalPlayTimeHard += _gametime;
                    break;
            }
        }

        /// <summary>
        /// Ends a run successfully. It adds play time, records the completion time with a ghost
        /// tape on a new best, grants medals and completed-difficulty flags, posts a leaderboard
        /// entry, unlocks the world, advances the story and checks awards.
        /// </summary>
        public void Complete()
        {
            UpdateTotalPlayTime();

            if (GameCompletiontime >= 0)
            {
                // The comparison uses the previous minimum, so it must come before Submit below.
                // After Submit, the current time would already be the minimum. A world with no
                // valid time yet always counts as a new record.
                bool newRecord = !World.CompletionTime.Valid ||
                    GameCompletiontime < World.CompletionTime.Min;

                if (newRecord)
                {
                    IGhostService ghostService = Game.Services.GetService(typeof(IGhostService)) as IGhostService;

                    // The ghost is copied only when the service, its tape and the world info
                    // exist, the world allows ghost recording, and the tape is neither full nor
                    // empty.
                    if (ghostService != null &&
                        ghostService.GhostRecorder.Tape != null &&
                        WorldInfo != null &&
                        WorldInfo.RecordGhost &&
                        !ghostService.GhostRecorder.Tape.IsFull &&
                        !ghostService.GhostRecorder.Tape.IsEmpty)
                    {
                        ghostService.GhostRecorder.Tape.CopyTo(World.GhostTape);
                    }
                }

                World.CompletionTime.Submit(GameCompletiontime);
                switch (GameDifficulty)
                {
                    case GameDifficulty.Easy:
                        World.CompletionTimeEasy.Submit(GameCompletiontime);
                        break;
                    case GameDifficulty.Normal:
                        World.CompletionTimeNormal.Submit(GameCompletiontime);
                        break;
                    case GameDifficulty.Hard:
                        World.CompletionTimeHard.Submit(GameCompletiontime);
                        break;
                }


                // Each medal is only ever granted, never taken away. A world can also grant it
                // simply for finishing through its matching JustComplete flag.
                if (!World.BronzeMedal)
                {
                    World.BronzeMedal = GameCompletiontime <= WorldInfo.TimeBronze ||
                        WorldInfo.TimeBronzeJustComplete;
                }

                if (!World.SilverMedal)
                {
                    World.SilverMedal = GameCompletiontime <= WorldInfo.TimeSilver ||
                        WorldInfo.TimeSilverJustComplete;
                }

                if (!World.GoldMedal)
                {
                    World.GoldMedal = GameCompletiontime <= WorldInfo.TimeGold ||
                        WorldInfo.TimeGoldJustComplete;
                }

                if (!World.PlatinMedal)
                {
                    // The platinum medal additionally requires Normal difficulty or higher, based
                    // on the ordering of the enum values.
                    World.PlatinMedal = GameDifficulty >= GameDifficulty.Normal && (GameCompletiontime <= WorldInfo.TimePlatin ||
                        WorldInfo.TimePlatinJustComplete);
                }

                // The checks cascade, so finishing on Hard also marks Normal and Easy as
                // completed.
                if (GameDifficulty >= GameDifficulty.Easy)
                {
                    World.CompletedEasy = true;
                }

                if (GameDifficulty >= GameDifficulty.Normal)
                {
                    World.CompletedNormal = true;
                }

                if (GameDifficulty >= GameDifficulty.Hard)
                {
                    World.CompletedHard = true;
                }

                AddLeaderboardEntry(WorldInfo.LevelNr, (int)GameCompletiontime, GameDifficulty);
            }

            World.Locked = false;


            // Story mode advances to the next level but never beyond the last index. For example,
            // with 5 worlds, finishing level 4 marks the story completed and leaves LevelNr at 4.
            if (GameMode == GameMode.Story && WorldInfo != null && WorldInfos != null)
            {
                if (WorldInfo.LevelNr + 1 >= WorldInfos.Count)
                {
                    StoryProgress.Completed = true;
                }

                StoryProgress.LevelNr = Math.Min(WorldInfo.LevelNr + 1, WorldInfos.Count - 1);
            }

            // Runs after the medals, the unlock and the story update, so the award checks see this
            // run's results.
            CheckAwards();

            IsActive = false;
        }

        /// <summary>
        /// Builds an entry for player one's gamertag, with the current completion time and
        /// difficulty plus flags summarizing the world. Without the online sync service, it returns
        /// an empty entry whose completion time is uint.MaxValue.
        /// </summary>
        private TopScoreEntry ToLeaderboardEntry()
        {
            IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;

            if (syncData != null)
            {
                PlayerIndex player = LogicalPlayerHandler.Instance[LogicalPlayerIndex.One];
                string gamertag = GuideProxy.Instance.GetGamertag(player);
                
                TopScoreEntry entry = new TopScoreEntry(gamertag, (uint)GameCompletiontime, GameDifficulty);

                if (World != null && WorldInfo != null)
                {
                    entry.PlayedEasy = World.TotalPlayTimeEasy > 0;
                    entry.PlayedNormal = World.TotalPlayTimeNormal > 0;
                    entry.PlayedHard = World.TotalPlayTimeHard > 0;
                    entry.CompletedEasy = World.CompletedEasy;
                    entry.CompletedNormal = World.CompletedNormal;
                    entry.CompletedHard = World.CompletedHard;
                    entry.BronzeMedal = World.BronzeMedal;
                    entry.SilverMedal = World.SilverMedal;
                    entry.GoldMedal = World.GoldMedal;
                    entry.PlatinMedal = World.PlatinMedal;
                    // Compares counts only, so this is true when the collected count reaches the
                    // world's total, including worlds with no rare collectables.
                    entry.AllRareCollectibles = World.RareCollectables.CollectedCount >= WorldInfo.RareCollectableCount;
                    entry.AllAwards = Awards.Count >= AwardInfo.GetInfoCount();
                }

                return entry;
            }

            return new TopScoreEntry() { CompletionTime = uint.MaxValue };
        }

        /// <summary>
        /// The completion time and difficulty from the arguments replace those computed by
        /// ToLeaderboardEntry. Any exception is swallowed, so leaderboard trouble never interrupts
        /// Complete.
        /// </summary>
        public void AddLeaderboardEntry(int levelNr, int completionTime, GameDifficulty difficulty)
        {
            try
            {
                IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;
                if (syncData != null)
                {
                    TopScoreEntry entry = ToLeaderboardEntry();
                    entry.CompletionTime = (uint)completionTime;
                    entry.Difficulty = (byte)difficulty;

                    Leaderboards.addEntry(levelNr, entry, syncData.OnlineDataManager);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// False when the "-NoLeaderboard" switch is set, when no sync service is registered, or
        /// when the call throws. Otherwise it reports enabled and not stopping.
        /// </summary>
        public bool IsLeaderboardRunning
        {
            get
            {
                if (Commandline.GetBool("-NoLeaderboard", false))
                {
                    return false;
                }

                bool result = false;

                try
                {
                    IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;
                    if (syncData != null)
                    {
                        result = syncData.OnlineDataManager.Enabled && !syncData.OnlineDataManager.isStopping();
                    }
                }
                catch
                {
                }

                return result;
            }
        }
        
        /// <summary>
        /// Both outputs are false unless the sync manager is in the SEND or RECEIVE state.
        /// Exceptions leave them false.
        /// </summary>
        public void GetLeaderboardStatus(out bool sending, out bool receiving)
        {
            sending = false;
            receiving = false;

            if (Commandline.GetBool("-NoLeaderboard", false))
            {
                return;
            }

            try
            {
                IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;
                if (syncData != null)
                {
                    sending = syncData.OnlineDataManager.MyState == OnlineDataSyncManager.State.SEND;
                    receiving = syncData.OnlineDataManager.MyState == OnlineDataSyncManager.State.RECEIVE;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the sync only for a player allowed to use leaderboards and only if it is not
        /// already enabled, so calling Begin repeatedly does not restart it.
        /// </summary>
        public void BeginLeaderboard()
        {
            if (Commandline.GetBool("-NoLeaderboard", false))
            {
                return;
            }

            try
            {
                IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;

                if (syncData != null)
                {
                    PlayerIndex player = LogicalPlayerHandler.Instance[LogicalPlayerIndex.One];

                    if (GuideProxy.Instance.AllowLeaderboard(player) &&  !syncData.OnlineDataManager.Enabled)
                    {
                        SignedInGamer gamer = GuideProxy.Instance.GetGamer(player);

                        syncData.OnlineDataManager.start(gamer, Leaderboards);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the online sync manager. The same command-line switch and exception handling apply
        /// as in BeginLeaderboard.
        /// </summary>
        private void EndLeaderboard()
        {
            if (Commandline.GetBool("-NoLeaderboard", false))
            {
                return;
            }

            try
            {
                IOnlineDataSyncManagerService syncData = Game.Services.GetService(typeof(IOnlineDataSyncManagerService)) as IOnlineDataSyncManagerService;

                if (syncData != null)
                {
                    syncData.OnlineDataManager.stop(null, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks conditions for the current world and then for the whole collection of worlds.
        /// Unlock ignores awards already unlocked, so running this after every Complete is
        /// harmless.
        /// </summary>
        private void CheckAwards()
        {
            //award_medal
            if (World.HasAnyMedal)
            {
                Awards.Unlock("award_medal");
            }

            //award_bad_weeds_grow_tall
            if (WorldInfo.LevelNr > 0 && PlayerDeathCount == 0)
            {
                Awards.Unlock("award_bad_weeds_grow_tall");
            }

            //award_all_or_nothing
            if (World.GetCompletion(WorldInfo) >= 100)
            {
                Awards.Unlock("award_all_or_nothing");
            }

            //award_my_precious
            if (true)
            {
                bool allRareUnlocked = true;

                for (int i = 0; i < Worlds.Count; i++)
                {
                    WorldStatistic item = Worlds[i];

                    // WorldInfos is indexed by world UID here, so every world record needs a
                    // matching info entry. A single world below its total stops the scan.
                    if (item.RareCollectables.CollectedCount < WorldInfos[item.UID].RareCollectableCount)
                    {
                        allRareUnlocked = false;
                        break;
                    }
                }

                if (allRareUnlocked)
                {
                    Awards.Unlock("award_my_precious");
                }
            }

            //award_adventure_completed
            if (true)
            {
                int complete = 0;

                for (int i = 0; i < Worlds.Count; i++)
                {
                    WorldStatistic item = Worlds[i];

                    if (!item.Locked)
                    {
                        complete++;
                    }
                }

                // Counts worlds whose Locked flag is false. Complete clears that flag, and Load
                // restores it.
                if (complete >= WorldInfos.Count)
                {
                    Awards.Unlock("award_adventure_completed");
                }
            }

            //award_half_way_through
            if (true)
            {
                int unlocked = 0;

                for (int i = 0; i < Worlds.Count; i++)
                {
                    WorldStatistic item = Worlds[i];

                    if (!item.Locked)
                    {
                        unlocked++;
                    }
                }

                // Integer division rounds down, so with 7 worlds, 3 unlocked worlds are enough.
                if (unlocked >= WorldInfos.Count / 2)
                {
                    Awards.Unlock("award_half_way_through");
                }
            }
        }

        /// <summary>
        /// Abandons a run. It restores the world and player from the Begin snapshots, then still
        /// adds the run time to the restored totals, and finally reports an entry with completion
        /// time uint.MaxValue to the leaderboard statistics. Begin must have run first.
        /// </summary>
        public void Cancel()
        {
            _worldBefore.CopyTo(World);
            _playerBefore.CopyTo(Player);

            IsActive = false;

            UpdateTotalPlayTime();

            TopScoreEntry entry = ToLeaderboardEntry();
            entry.CompletionTime = uint.MaxValue;

            Leaderboards.UpdateStatistic(WorldInfo.LevelNr, entry);
        }

        public void SupressPlaytimeCounter()
        {
            _supressPlaytimeCounter = true;
        }

        /// <summary>
        /// _gametime counts every active frame, while GamePlaytime skips a frame right after
        /// SupressPlaytimeCounter. The flag is cleared only on an active frame, so a suppression
        /// requested while inactive carries over to the first active frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (IsActive)
            {
                _gametime += gameTime.ElapsedGameMilliseconds();

                if (!_supressPlaytimeCounter)
                {
                    GamePlaytime += gameTime.ElapsedGameMilliseconds();
                }

                _supressPlaytimeCounter = false;
            }
        }

        /// <summary>
        /// Linear search by UID that returns the first match, or null when the world is unknown.
        /// </summary>
        public WorldStatistic FindWorldStatistic(HashString uid)
        {
            for (int i = 0; i < Worlds.Count; i++)
            {
                WorldStatistic current = Worlds[i];

                if (current.UID == uid)
                {
                    return current;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens an existing file and closes its stream in finally, even if parsing throws.
        /// </summary>
        public void Load(string fileName)
        {
            BinaryReaderAdapter reader = 
                new BinaryReaderAdapter(new BinaryReader(new FileStream(fileName, FileMode.Open)));

            try
            {
                Load(reader);
            }
            finally
            {
                reader.Stream.Close();
            }
        }

        /// <summary>
        /// Worlds, Player, World and Awards are rebuilt. Config and StoryProgress keep their
        /// instances and are overwritten field by field, so values missing from an old save keep
        /// what they held before.
        /// </summary>
        public void Load(BinaryReaderAdapter reader)
        {
            Worlds.Clear();

            Player = new PlayerStatistic();
            World = new WorldStatistic();

            Awards = new AwardStatistic(Game);

            int version = -1;

            if (!reader.BeginBlock("GameStatistic", ref version))
            {
                reader.SkipBlock();
                return;
            }

            if (version >= 1)
            {
                int worldCount = reader.ReadInt32();

                for (int i = 0; i < worldCount; i++)
                {
                    WorldStatistic statistic = new WorldStatistic();
                    statistic.Load(reader);

                    Worlds.Add(statistic);
                }
            }

            if (version >= 2)
            {
                Player.Load(reader);
            }


            if (version >= 3)
            {
                Config.Load(reader);
            }

            if (version >= 4)
            {
                int length = reader.ReadInt32();
                // Reads at most as many UIDs as there are game modes, so entries beyond the array
                // length are not read.
                for (int i = 0; i < Math.Min(length, _lastPlayedWorlds.Length); i++)
                {
                    _lastPlayedWorlds[i] = reader.ReadHashString();
                }
            }

            if (version >= 5)
            {
                StoryProgress.Load(reader);
            }

            // The leaderboard data is read from the raw stream inside its own block. If the block
            // is rejected, has version 1 or lower, or throws, a new empty container is created.
            // EndBlock runs in every case.
            if (version >= 6)
            {
                int leaderboardVersion = -1;
                bool createNew = true;

                try
                {
                    if (reader.BeginBlock("leaderboards", ref leaderboardVersion) && leaderboardVersion > 1)
                    {
                        Leaderboards = new TopScoreListContainer(reader.Stream);
                        createNew = false;
                    }
                }
                catch
                {
                    //creates new
                }
                finally
                {
                    reader.EndBlock();
                }

                if (createNew)
                {
                    Leaderboards = new TopScoreListContainer(10, 500);
                }
            }

            if (version >= 7)
            {
                Awards.Load(reader);
            }


            reader.EndBlock();
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. The stream is closed in finally.
        /// </summary>
        public void Save(string fileName)
        {
            BinaryWriterAdapter writer =
                new BinaryWriterAdapter(new BinaryWriter(new FileStream(fileName, FileMode.Create)));

            try
            {
                Save(writer);
            }
            finally
            {
                writer.Stream.Close();
            }
        }

        /// <summary>
        /// Writes version 7 in the exact order Load reads it: worlds, player, config, last-played
        /// worlds, story progress, the leaderboard block and awards.
        /// </summary>
        public void Save(BinaryWriterAdapter writer)
        {
            writer.BeginBlock("GameStatistic", 7);

            writer.Write(Worlds.Count);

            for (int i = 0; i < Worlds.Count; i++)
            {
                WorldStatistic item = Worlds[i];
                item.Save(writer);
            }

            Player.Save(writer);

            Config.Save(writer);

            writer.Write(_lastPlayedWorlds.Length);
            for (int i = 0; i < _lastPlayedWorlds.Length; i++)
            {
                writer.Write(_lastPlayedWorlds[i]);
            }

            StoryProgress.Save(writer);

            // The leaderboard block is written as version 2, which Load accepts because it
            // requires a version above 1. EndBlock runs even if save throws, so the block stays
            // closed.
            writer.BeginBlock("leaderboards", 2);

            try
            {
                Leaderboards.save(writer.Stream);
            }
            finally
            {
                writer.EndBlock();
            }

            Awards.Save(writer);

            writer.EndBlock();
        }
    }
}
