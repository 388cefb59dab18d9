/*
 * Watches a game object's Terminated flag and raises VisibilityChanged with the opposite value.
 * Reset sets the target and reports its state at once, while Update reports only changes. With no
 * target, Reset reports invisible and later updates do nothing.
 */
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Graphics;
using Protein.ComponentModel;

namespace Game
{
    /// <summary>
    /// Monitor visibility of a game object.
    /// </summary>
    internal class VisibilityIndicatorHelper
    {
        public delegate void VisibilityChangedDelegate(bool visible);

        /// <summary>
        /// Terminated value last reported, used so Update fires only on change.
        /// </summary>
        private bool _lastTargetObjectTerminatedState;

        public event VisibilityChangedDelegate VisibilityChanged;

        public GameObject TargetObject
        {
            get;
            private set;
        }

        /// <summary>
        /// Use Reset() method to initialize target.
        /// </summary>
        public VisibilityIndicatorHelper()
        {
        }

        public void Reset(GameObject target, HashString targetName)
        {
            TargetObject = target;
            _lastTargetObjectTerminatedState = false;

            if (TargetObject != null)
            {
                // Forces a report so subscribers learn the initial state, even when it matches the
                // stored false.
                CheckTerminatedChange(true);
            }
            else
            {
                // A missing target is reported once as invisible.
                if (VisibilityChanged != null)
                    VisibilityChanged(false);
            }
        }

        public void Update(GameTime gameTime)
        {
            CheckTerminatedChange(false);
        }

        private void CheckTerminatedChange(bool forceUpdate)
        {
            if (TargetObject == null)
                return;

            // Outside a forced report, the event fires only when Terminated differs from the
            // stored value.
            if (forceUpdate || _lastTargetObjectTerminatedState != TargetObject.Terminated)
            {
                if (VisibilityChanged != null)
                    VisibilityChanged(!TargetObject.Terminated);

                _lastTargetObjectTerminatedState = TargetObject.Terminated;
            }
        }
    }
}
