using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;












using IO = System.IO;

namespace DalriNo
{
	#pragma warning disable 0649
	
    public delegate void AfterStopDelegate();











    /// <summary>
    /// Values count up from zero, so Max equals the number of entries before it (four, including
    /// None) and can bound loops over filters.
    /// </summary>
    public enum TopScoreFilter
    {
        None,
        DifficultyEasy,
        DifficultyNormal,
        DifficultyHard,
        Max, // not an actual flag
    }

    public interface IOnlineDataSyncManagerService
    {
        OnlineDataSyncManager OnlineDataManager { get; }
    }

    /// <summary>
    /// An interface for all objects that can be saved or downloaded.
    /// </summary>
    public interface IOnlineSyncTarget
    {
        void startSynchronization();

        void endSynchronization();

        void prepareForSending();

        bool writeTransferRecord(PacketWriter writer);

        bool readTransferRecord(PacketReader reader);
    }
}
