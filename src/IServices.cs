/*
 * Delegate and service interfaces shared across the game: window access, life info, object
 * grouping, external forces, statistics and collectables.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Protein;








namespace Game
{
	public delegate void GUIWidgetClickDelegate(GUIWidget sender, ref GUIWidgetClickEventArgs args);

    public interface IGameWindowService
    {
        string Title { get; set; }

        Point Location { get; set; }

        bool Focused { get; set; }

        bool IsActive { get; }

        bool ContainsPt(Vector2 mouseCoord);
    }

    public interface ILifeInfoProvider
    {
        /// <summary>
        /// The struct is passed by ref, so the implementer writes directly into the caller's value.
        /// </summary>
        void GetLifeInfo(ref LifeInfo target);
    }
    
    public struct LifeInfo
    {
        /// <summary>
        /// Don't modify this value ever.
        /// </summary>
        public int TotalLives;
        /// <summary>
        /// Reported through ILifeInfoProvider together with TotalLives.
        /// </summary>
        public int CurrentLives;
    }

	public interface IGameObjectGroup
	{
		int GetEnclosed(List<MapLayerEntry<GameObject>> dest);
	}
	
	public interface IExternalForce
	{
		Vector2 Movement { get; }
	}

    public interface IGameStatisticService
    {
        GameStatistic GameStatistic { get; set; }
    }

    public interface ICollectableObject
    {
        HashString UID { get; set; }

        CollectableCategory Category { get; set; }
    }
}
