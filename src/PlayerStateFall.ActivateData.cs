/*
 * Carries the settings that control how the fall state treats a jump press: a time window after
 * entering the fall, and whether that press becomes a wall jump and in which direction. Reset
 * restores the normal window from the player balancing, while WallslideBalancing sets a fixed
 * window for jumping away from a wall.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    partial class PlayerStateFall
    {
        public class ActivateData
        {
            private PlayerBalancing _balancing;

            public float PostJumpDuration;
            public bool PerformWalljump;
            public int WalljumpDirection;

            public ActivateData(PlayerBalancing balancing)
            {
                _balancing = balancing;
                Reset();
            }

            public void Reset()
            {
                // Restores the default window and clears the wall-jump flag; WalljumpDirection
                // keeps its last value.
                PostJumpDuration = _balancing.PostJumpDuration;
                PerformWalljump = false;
            }

            public void WallslideBalancing(int direction)
            {
                Reset();
                WalljumpDirection = direction;
                // A 140 ms window, compared by the fall state against the milliseconds spent in
                // that state.
                PostJumpDuration = 140.0f;
                PerformWalljump = true;
            }
        }
    }
}
