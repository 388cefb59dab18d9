namespace Game
{
    /// <summary>
    /// What the player is doing, as seen by the objects it meets.
    /// </summary>
    public class PlayerInteractionResult
    {
        /// <summary>
        /// Ability ids of the player's own moves.
        /// </summary>
        public enum InteractionFlagsEnum : ulong
        {
            /// <summary>The player brakes.</summary>
            Brake = 1ul << 47,
        }
    }
}
