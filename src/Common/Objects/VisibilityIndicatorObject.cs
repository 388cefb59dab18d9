/*
 * Sprite object that mirrors whether a linked target object still exists. After each Reset it
 * looks up the target by UID through a VisibilityIndicatorHelper, which Update polls. While the
 * target is not terminated, the normal frame plays; once it is terminated or missing, the
 * invisible frame plays and the collision bounds follow that animation.
 */
using System.Collections.Generic;
using System.Diagnostics;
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
    [CreatorBrowsable]
    public class VisibilityIndicatorObject : GenericObject, ILinkProviderGameObject
    {
        /// <summary>
        /// Static, so the setting applies to every instance at once.
        /// </summary>
        [Description("Set to true to display the connection to Target.")]
        [Category("Editor")]
        [ContentSerializerIgnore]
        public static bool Debug
        {
            get;
            set;
        }

        [Description("UID of GameObject where is visibility is monitored.")]
        [ContentSerializer(Optional = true)]
        [Editor(typeof(Protein.CustomUITypeEditors.TargetUIDUITypeEditor), typeof(UITypeEditor))]
        public HashString Target
        {
            get;
            set;
        }

        [Description("FrameName to play, when Target is invisible.")]
        [ContentSerializer(Optional = true)]
        public HashString InvisibleFrameName
        {
            get;
            set;
        }

        [Description("Controls the animation playback.")]
        [ContentSerializer(Optional = true)]
        public SpriteAnimationLoop InvisibleLooptype
        {
            get;
            set;
        }

        /// <summary>
        /// Subscribed in the constructor, so the report forced by the first Reset already reaches
        /// this object.
        /// </summary>
        private VisibilityIndicatorHelper _indicatorHelper = new VisibilityIndicatorHelper();

        public VisibilityIndicatorObject()
        {
            Priority = GameObjectPriority.Foreground;
            InvisibleLooptype = SpriteAnimationLoop.Idle;
            _indicatorHelper.VisibilityChanged += OnTargetVisibilityChanged;
        }

        public void GetLinks(ICollection<HashString> dest)
        {
            // Exposes the target UID as a link only when one is set.
            if (!HashString.IsNullOrEmpty(Target))
                dest.Add(Target);
        }

        private void OnTargetVisibilityChanged(bool visible)
        {
            if (visible)
            {
                PlayAnimation(FrameName, Looptype);
            }
            else
            {
                PlayAnimation(InvisibleFrameName, InvisibleLooptype);
                // Collision bounds are recomputed from the invisible animation's collision
                // rectangle. Bounds are not recomputed on the visible branch.
                Collision.Bounds = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // The target is looked up again on every Reset. If no object has the UID, the helper
            // gets null and the invisible frame plays.
            _indicatorHelper.Reset(World.FindByUID(Target), Target);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Polled each frame after the base update, so a termination shows on the next Update.
            _indicatorHelper.Update(gameTime);
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            VisibilityIndicatorObject obj = dest as VisibilityIndicatorObject;
            if (obj != null)
            {
                // The copy starts with no target, so duplicates are not linked to the original's
                // target.
                obj.Target = HashString.Empty;
                obj.InvisibleFrameName = InvisibleFrameName;
                obj.InvisibleLooptype = InvisibleLooptype;
            }
        }
    }
}
