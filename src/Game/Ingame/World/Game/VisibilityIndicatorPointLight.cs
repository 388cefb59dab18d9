#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.TweenFunctions;

#endregion

namespace Game
{
    /// <summary>
    /// A point light that applies Behavior while its Target is visible and InvisibleBehavior while
    /// it is not.
    /// </summary>
    [CreatorBrowsable]
    public class VisibilityIndicatorPointLight : PointLightGameObject
    {
        #region Editor Properties

        /// <summary>
        /// Sets whether to animate lights in edit mode.
        /// </summary>
        [ContentSerializerIgnore]
        [Description( "Sets whether to animate lights in edit mode." )]
        [Browsable( true )]
        [Category( "Editor" )]
        public new static bool AnimateInEditor
        {
            // This forwards to the base static, so the setting is shared by every point light, not
            // just this one.
            get { return PointLightGameObject.AnimateInEditor; }
            set { PointLightGameObject.AnimateInEditor = value; }
        }

        /// <summary>
        /// Sets whether to show additional debug information.
        /// </summary>
        [Category( "Editor" )]
        [ContentSerializerIgnore]
        [Description( "Sets whether to show additional debug information." )]
        public new static bool Debug
        {
            get { return PointLightGameObject.Debug; }
            set { PointLightGameObject.Debug = value; }
        }

        /// <summary>
        /// Gets/sets the target that this light is observing.
        /// </summary>
        [ContentSerializer( Optional = true )]
        [Editor( typeof( Protein.CustomUITypeEditors.TargetUIDUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
        [Description( "UID of GameObject where is visibility is monitored." )]
        public HashString Target
        {
            get;
            set;
        }

        /// <summary>
        /// Behaviour when target is visible.
        /// </summary>
        [Description( "Light behaviour when Target is visble." )]
        [Category( "Light" )]
        [ContentSerializer( Optional = true )]
        public new LightBehavior Behavior
        {
            get;
            set;
        }

        /// <summary>
        /// Behaviour when target is invisible.
        /// </summary>
        [ContentSerializer( Optional = true )]
        [Description( "Light behaviour when Target is invisble." )]
        [Category( "Light" )]
        public LightBehavior InvisibleBehavior
        {
            get;
            set;
        }
        #endregion Editor Properties

        #region Public Members

        /// <summary>
        /// The light source class constructor.
        /// </summary>
        public VisibilityIndicatorPointLight()
        {
            // The priority is one step before Animator.
            Priority = Protein.GameObjectPriority.Animator - 1;
            // The field initializer has already created the helper when this runs, so subscribing
            // in the constructor is valid.
            _indicatorHelper.VisibilityChanged += OnTargetVisibilityChanged;

            Behavior = LightBehavior.PowerOn;
            InvisibleBehavior = LightBehavior.PowerOff;
        }

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Utility object for controlling visibility.
        /// </summary>
        private VisibilityIndicatorHelper _indicatorHelper = new VisibilityIndicatorHelper();

        #endregion Private Members

        #region Methods

        private void OnTargetVisibilityChanged( bool visible )
        {
            if ( visible )
            {
                base.Behavior = Behavior;
            }
            else
            {
                base.Behavior = InvisibleBehavior;
            }
        }

        #endregion Methods

        #region Overrides        

        /// <summary>
        /// Called after the game object's properties has been loaded.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // The light starts in the visible behavior until the helper reports a visibility
            // change.
            base.Behavior = Behavior;
            // The target is resolved by UID at reset. The helper gets both the found object and
            // the UID.
            _indicatorHelper.Reset( World.FindByUID( Target ), Target );
        }

        /// <summary>
        /// Updates the light source.
        /// </summary>
        /// <param name="gameTime">The elapsed ingame time.</param>
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );
            _indicatorHelper.Update( gameTime );
        }

        #region Drawing

        /// <summary>
        /// Draws the light source.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
        }

        #endregion Drawing

        #region Copy and Clone

        /// <summary>
        /// Copies this game-object to the specified destination.
        /// </summary>
        /// <param name="dest">The object to copy the game-object to.</param>
        public override void Copy( GameObject dest )
        {
            base.Copy( dest );

            VisibilityIndicatorPointLight dest_light = dest as VisibilityIndicatorPointLight;
            if ( dest_light != null )
            {
                // The copy deliberately gets no target. It observes nothing until a Target is
                // assigned.
                dest_light.Target = HashString.Empty;
                dest_light.Behavior = Behavior;
                dest_light.InvisibleBehavior = InvisibleBehavior;
            }
        }

        #endregion Copy and Clone

        #endregion Overrides
    }
}
