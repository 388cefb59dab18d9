using Protein;

namespace Game
{
    /// <summary>
    /// Interaction abilities the player states switch on and off. Abilities shared with level objects carry the id of
    /// the interaction property they meet; the others only mark what the player is doing. Two spellings are in use for
    /// swimming and wall jumping, both name the same ability.
    /// </summary>
    public static class PlayerAbility
    {
        /// <summary>Jumping on an enemy: the enemy's fight property is executed and the player bounces off.</summary>
        public const ulong BounceOnEnemy = InteractionAbility.EnemyFight;
        /// <summary>Entering water: the water object's property.</summary>
        public const ulong Swimming = InteractionAbility.Water;
        /// <summary>Same as <see cref="Swimming"/>.</summary>
        public const ulong Swim = Swimming;
        /// <summary>The batsuit may open (glide state).</summary>
        public const ulong Gliding = 1ul << 48;
        /// <summary>Sliding down a wall.</summary>
        public const ulong Wallslide = 1ul << 40;
        /// <summary>Jumping off a wall.</summary>
        public const ulong CanWallJump = 1ul << 41;
        /// <summary>Same as <see cref="CanWallJump"/>.</summary>
        public const ulong Walljump = CanWallJump;
        /// <summary>The player is airborne and may trigger objects that watch for activity.</summary>
        public const ulong ActivityDetection = 1ul << 42;
        /// <summary>Jumping with extra force.</summary>
        public const ulong PowerJump = 1ul << 43;
        /// <summary>Jumping into a steered direction.</summary>
        public const ulong DirectionalJump = 1ul << 44;
        /// <summary>The punk powerup: the second set of state definitions is used and bricks break on touch.</summary>
        public const ulong Punk = Interactions.PunkCollect;
    }

    /// <summary>
    /// Further player abilities, written in capitals by the states that use them.
    /// </summary>
    public static class PlayerAbilities
    {
        /// <summary>The player tumbles after a deep fall.</summary>
        public const ulong TUMBLE = 1ul << 45;
    }
}
