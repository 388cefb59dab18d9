/*
 * Interaction kinds as single-bit ulong masks, so several can be combined with | and tested with
 * &. Bits 2, 3, 10 and 13 are not assigned in this list.
 */
namespace Game
{
    public static class Interactions
    {
        public const ulong Transport = 1UL << 0;
        public const ulong Collect = 1UL << 1;
        public const ulong EnemyFight = 1UL << 4;
        public const ulong PlayerFight = 1UL << 5;
        public const ulong SpaceWarp = 1UL << 6;
        public const ulong PunkCollect = 1UL << 7;
        public const ulong Teleport = 1UL << 8;
        public const ulong Powerup = 1UL << 9;
        public const ulong Massacre = 1UL << 11;
        public const ulong Burn = 1UL << 12;
        public const ulong PlayerContact = 1UL << 14;
        public const ulong Bounce = 1UL << 15;
        public const ulong Grind = 1UL << 16;
        public const ulong Swing = 1UL << 17;
        public const ulong AISuggestion = 1UL << 18;
        public const ulong Death = 1UL << 19;
        public const ulong ExternalMovement = 1UL << 20;
        public const ulong Water = 1UL << 21;
        public const ulong PlayerGroundPound = 1UL << 22;
    }
}
