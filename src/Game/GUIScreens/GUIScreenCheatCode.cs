/*
 * Lets player one type a cheat code through the on-screen keyboard and switches on a hidden
 * feature when the text matches. OnActivate starts the asynchronous keyboard prompt. The callback
 * compares the hash of the typed text with fixed values and then sets a command-line flag or makes
 * the leaderboard statistics screen available.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    public class GUIScreenCheatCode
    {
        public GUIScreenCheatCode(GUIManager manager)
        {
        }

        public void OnActivate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            PlayerIndex controller1 = LogicalPlayerHandler.Instance[LogicalPlayerIndex.One];
            GuideProxy.Instance.BeginShowKeyboardInput(controller1, LOC.Instance["loc_enter_cheatcode"], LOC.Instance["loc_enter_cheatcode"], new System.AsyncCallback(OnEndKeyboardInput), null);
        }

        private void OnEndKeyboardInput(System.IAsyncResult result)
        {
            string text = GuideProxy.Instance.EndShowKeyboardInput(result);
            // Cancelled or empty input does nothing.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Matching uses the hash only; any text whose hash matches no case is ignored.
            switch (new HashString(text).GetHashCode())
            {
                case 484780502:
                case 1956797891:
                    Protein.Commandline.SetParam("-UnlockLevel", true);
                    break;

                case 281528200:
                    GUIScreenLeaderboardStatistic.Available = true;
                    break;
            }
        }
    }
}
