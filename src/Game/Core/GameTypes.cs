/*
 * Shared game enums: play modes and their flag form, collectable categories, slowdown-simulation
 * modes and player facing direction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using Protein;
using Protein.ComponentModel;








using IO = System.IO;








namespace Game
{
    public enum GameMode
    {
        Story,
        Freeplay,
        Max,
    }

    [Flags]
    public enum GameModeFlags
    {
		[Browsable(false)]
        None = 0,
        /// <summary>
        /// Each flag is 1 shifted by the mode's value: Story is 1 &lt;&lt; 0 = 1, Freeplay is 1
        /// &lt;&lt; 1 = 2 and All is 3. A new GameMode before Max needs its own matching flag.
        /// </summary>
        Story = 1 << (int)GameMode.Story,
        Freeplay = 1 << (int)GameMode.Freeplay,
		[Browsable(false)]
        All = Story | Freeplay,
    }

    public enum CollectableCategory
    {
        None,
        Rare,
        Time,
    }

    internal enum GameSlowdownSimulation
    {
        None,
        FixedUpdate,
        FixedDraw,
        FixedUpdateDraw,
        RandomUpdate,
        RandomDraw,
        RandomUpdateDraw,
    }

    public enum PlayerLookDirection
    {
        None,
        Left,
        Right,
    }
}
