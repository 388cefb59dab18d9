namespace Game
{
    /// <summary>
    /// Ability ids that tell how others may detect the player.
    /// </summary>
    public enum CollisionDetectionClass : ulong
    {
        /// <summary>The stunned player can be hit by shots.</summary>
        Shotable = 1ul << 46,
    }
}
