#region Using Directives

using System;
using System.Linq;
using Microsoft.Win32.SafeHandles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Diagnostics;
using Protein.Graphics;
using Protein.Graphics.EditorSymbols;
using Protein.InteractionListener;
using Protein.InteractionProperties;
using Protein.TweenFunctions;

#endregion

namespace Game
{
    /// <summary>
    /// A triggerable box that draws its sprite with localized text on top. _alpha runs from 0 to
    /// MAX_ALPHA. The first half grows and tints the sprite, and the second half fades in the text.
    /// </summary>
    [CreatorBrowsable]
    public class MessageBox : DrawableGameObject, ITriggerableObject
    {
        #region Constants

        /// <summary>
        /// Maximum alpha value
        /// </summary>
        private const float MAX_ALPHA = 2.0f;
        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Is switch on, off.
        /// </summary>
        bool _show;
        
        /// <summary>
        /// The current alpha value of the image. Used to make the image fade in and out smoothly.
        /// Must be between 0 and 2.
        /// </summary>
        float _alpha;

        /// <summary>
        /// Private tint
        /// </summary>
        private Vector4 _tint;
            
        /// <summary>
        /// Checks if there's a pause in effect
        /// </summary>
        private IIngameStateService _ingameStateService;

        /// <summary>
        /// Checks if the test mode is in a state that allows showing this type of messages
        /// </summary>
        private IGameStatisticService _statisticService;
        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Used when switching to target state
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable( false )]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                // These are the only two actions OnTrigger acts on. Any other action returns
                // false.
                return TriggerAction.Activate | TriggerAction.Decativate;
            }
        }

        [ContentSerializer( Optional = true )]
        [Editor( typeof( Protein.CustomUITypeEditors.Vector4ColorUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
        [Category( "Appearance:" )]
        [Description( "Color: X=Red, Y=Green, Z=Blue, W=Alpha set by occlusion test. Range must be between 0..1." )]
        public Vector4 Tint
        {
            get
            {
                return _tint;
            }
            set
            {
                // Each component is rounded to 3 decimals, then clamped to 0..1. For example,
                // (1.2, 0.12345, -0.5, 1) becomes (1, 0.123, 0, 1).
                _tint = Vector4.Clamp( value.Round( 3 ), Vector4.Zero, Vector4.One );
            }
        }

       /// <summary>
        /// Gets/sets the name of the sound effect to play when this object is triggered.
        /// </summary>
        [Description( "Name of sound effect to replay when the object is active." )]
        [ContentSerializer( Optional = true )]
        public HashString ActivateSound
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the name of the sound effect to play when this object is deactivated.
        /// </summary>
        [Description( "Name of sound effect to replay when the object is active." )]
        [ContentSerializer( Optional = true )]
        public HashString DeactivateSound
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the text id that is used to retrive the text from localization container
        /// </summary>
        [Category( "Text" )]
        [ContentSerializer( Optional = true )]
        [Description( "LOC identifier in lower-case" )]
        [Editor( typeof( Protein.CustomUITypeEditors.LocIdUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
        public HashString TextId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the text margins
        /// </summary>
        [Category( "Text" )]
        [ContentSerializer( Optional = true )]
        public Vector2 TextMargin
        {
            get;
            set;
        }

        [Description( "Color: X=Red, Y=Green, Z=Blue. Range must be between 0..1." )]
        [Editor( typeof( Protein.CustomUITypeEditors.Vector3ColorUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
        [Category( "Text" )]
        [ContentSerializer( Optional = true )]
        public Vector3 TextColor
        {
            get;
            set;
        }

        [Category( "Text" )]
        [ContentSerializer( Optional = true )]
        public HorizontalAlignment TextHAlign
        {
            get;
            set;
        }

        [ContentSerializer( Optional = true )]
        [Category( "Text" )]
        public VerticalAlignment TextVAlign
        {
            get;
            set;
        }

        [Category( "Text" )]
        [ContentSerializer( Optional = true )]
        public Vector2 TextScale
        {
            get;
            set;
        }

        /// <summary>
        /// True: show immediately after triggered
        /// False: fade in smoothly
        /// </summary>
        [ContentSerializer( Optional = true )]
        [Description( "True = Show immediately\nFalse = Fade in smoothly" )]
        public bool ShowImmediately
        {
            get;
            set;
        }

        /// <summary>
        /// True: hide immediately after triggered
        /// False: fade out smoothly
        /// </summary>
        [ContentSerializer( Optional = true )]
        [Description( "True = Hide immediately\nFalse = Fade out smoothly" )]
        public bool HideImmediately
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets in which game modes this object is available.
        /// </summary>
        [ContentSerializer( Optional = true )]
        [Description( "Gets/sets in which game modes this object is available." )]
        [Editor( typeof( Protein.CustomUITypeEditors.FlagEnumUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
        public GameModeFlags GameModeAvailability
        {
            get;
            set;
        }
        #endregion Public Properties

        #region Public Methods

        public MessageBox()
        {
            // This goes through the property setter, so the default passes through the same
            // rounding and clamping as editor values.
            Tint = Vector4.One;
            
            TextId = HashString.Empty;
            TextMargin = new Vector2( 8, 8 );
            TextHAlign = HorizontalAlignment.Left;
            TextVAlign = VerticalAlignment.Top;
            TextScale = Vector2.One;

            // By default the box is kept in every game mode. Reset terminates it only when the
            // current statistic lacks these flags.
            GameModeAvailability = GameModeFlags.All;
        }

        public override void Initialize()
        {
            base.Initialize();
            
            // Either service may be missing. Both are null-checked before use in Reset and Draw.
            _ingameStateService = (IIngameStateService)Game.Services.GetService( typeof( IIngameStateService ) );
            _statisticService = (IGameStatisticService)Game.Services.GetService( typeof( IGameStatisticService ) );
        }

        /// <summary>
        /// Resets the state of the image to its default values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Runtime state is only reset outside the editor, so an edited box keeps drawing at
            // full alpha.
            if ( !World.Edit )
            {
                _show = false;
                _alpha = 0;

                // Remove this instance if it isn't in the right game mode
                if ( _statisticService != null && !_statisticService.GameStatistic.Contains( GameModeAvailability ) )
                {
                    // A box whose GameModeAvailability is not in the current game statistic is
                    // removed for this run. When the statistic service is absent, the box stays.
                    Terminated = true;
                }
            }

            if ( World.Edit )
            {
                // In the editor, the base tint gets the configured Tint unfaded.
                base.Tint = new Vector4( _tint.X, _tint.Y, _tint.Z, _tint.W );
            }
        }

        /// <summary>
        /// Called when the image's state needs to be updated.
        /// </summary>
        /// <param name="gameTime">The elapsed time since the last tick.</param>
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            // Fade speed is 5 alpha units per second. A full fade from 0 to MAX_ALPHA (2) takes
            // 0.4 s, e.g. 0.08 per 16 ms frame.
            var delta_alpha = 5 * gameTime.ElapsedGameSeconds();

            if ( _show )
            {
                // With ShowImmediately set, the box jumps straight to MAX_ALPHA. Otherwise it
                // ramps up a little each frame while _show stays true.
                _alpha = ( ShowImmediately == true ) ? MAX_ALPHA : _alpha + delta_alpha;
            }
            else
            {
                // With HideImmediately set, alpha drops to 0. Otherwise it ramps down each frame.
                _alpha = ( HideImmediately == true ) ? 0.0f : _alpha -= delta_alpha;
            }

            // The clamp keeps _alpha within 0..2 so a long frame cannot overshoot. Draw depends on
            // this range.
            _alpha = MathHelper.Clamp( _alpha, 0.0f, MAX_ALPHA );
        }

        public override void Editor_Update( GameTime gameTime )
        {
            // The camera-zoom multiplier differs by mode: Zoom in the editor, 1/Zoom in game.
            float zoomScale = World.Edit ? World.Camera.Zoom : 1.0f / World.Camera.Zoom;
            // Scale is changed only for the duration of the base call, then restored, so the
            // stored Scale never accumulates zoom.
            Vector2 old_scale = base.Scale;
            base.Scale *= zoomScale;

            base.Editor_Update( gameTime );

            base.Scale = old_scale;
        }

        /// <summary>
        /// Draws the image.
        /// </summary>
        public override void Draw()
        {
            // While paused in game nothing is drawn, text included.
            if ( !World.Edit && ( _ingameStateService != null ) && _ingameStateService.IsPaused == true )
            {
                return;
            }

            // In the editor the box is always drawn fully shown, whatever the fade state.
            float alpha = World.Edit ? MAX_ALPHA : _alpha;
            // Sprite opacity is alpha squared, capped at 1. Alpha 0.5 gives 0.25, and the sprite
            // is fully opaque from alpha 1 upward.
            base.Tint = new Vector4( _tint.X, _tint.Y, _tint.Z, ( _tint.W * MathHelper.Clamp( alpha * alpha, 0.0f, 1.0f ) ) );
            float zoomScale = World.Edit ? World.Camera.Zoom : 1.0f / World.Camera.Zoom;
            Vector2 old_scale = base.Scale;
            // Apply the new scale
            base.Scale = old_scale * MathHelper.Clamp( alpha, 0.0f, 1.0f ) * zoomScale;

            // Draw the image
            base.Draw();

            // Restore the scale
            base.Scale = old_scale;

            if ( alpha > 0.0f )
            {
                // This uses base.Scale after the restore, so the text rectangle is unaffected by
                // the fade scaling. Zoom is applied separately below.
                var worldRectangle = Sprite.GetBounds( Animator.Frame, new RectangleF( 0f, 0f, Animator.Frame.TexFrame.Width, Animator.Frame.TexFrame.Height ), Sprite.Position, base.Scale, base.Rotation, base.Flipping );
                // The margin is taken off the sprite bounds so the text sits inside the box. The
                // default is 8 by 8.
                worldRectangle.Inflate( -TextMargin );
                worldRectangle.Scale( zoomScale );

                SpriteFont2.Context fcontext = new SpriteFont2.Context();
                fcontext.Blending = PaintBlendMode.Additive;
                // Text alpha is alpha minus 1, clamped to 0..1. The text is invisible until the
                // sprite is full size. For example, alpha 1.5 gives 0.5.
                fcontext.Color = new Vector4( TextColor, MathHelper.Clamp( alpha - 1, 0.0f, 1.0f ) ).ToColor();
                // The text depth is offset slightly from the box's layer depth, so text and box do
                // not share one depth.
                fcontext.Depth = GameObject.GetDepth( LayerId, this.LayerDepth - 0.01f );
                fcontext.DepthStencilMode = DepthStencilMode;
                fcontext.HAlign = TextHAlign;
                fcontext.Pass = Passes.Foreground0;
                fcontext.SamplerMode = PaintSamplerStateMode.LinearClamp;
                fcontext.Scale = TextScale * zoomScale;
                fcontext.Squeezing = Squeezing.Down;
                fcontext.TargetRectangle = worldRectangle;
                // The displayed text is looked up by TextId in the LOC singleton on every draw.
                fcontext.Text = Singleton<LOC>.Instance[TextId];
                fcontext.TransformMode = PaintJobTransformMode.World;
                fcontext.VAlign = TextVAlign;
                fcontext.WordWrap = true;
                fcontext.DropShadowEnable = true;
                ( Game as Game1 ).Ingame.Font.DrawString( ref fcontext );
            }
        }

        /// <summary>
        /// Copies this game-object to the specified destination.
        /// </summary>
        /// <param name="dest">The object to copy the game-object to.</param>
        public override void Copy( GameObject dest )
        {
            base.Copy( dest );

            // Only the configuration is copied when dest is a MessageBox. The fade state (_show,
            // _alpha) is not copied.
            MessageBox dest_image = dest as MessageBox;
            if ( dest_image != null )
            {
                dest_image.ActivateSound = ActivateSound;
                dest_image.DeactivateSound = DeactivateSound;
                dest_image.TextId = TextId;
                dest_image.TextMargin = TextMargin;
                dest_image.TextHAlign = TextHAlign;
                dest_image.TextVAlign = TextVAlign;
                dest_image.TextColor = TextColor;
                dest_image.TextScale = TextScale;
                dest_image.Tint = Tint;
                dest_image.ShowImmediately = ShowImmediately;
                dest_image.HideImmediately = HideImmediately;
                dest_image.GameModeAvailability = GameModeAvailability;
            }
        }

        /// <summary>
        /// Triggers are ignored while the object is not Active. The matching sound plays on every
        /// accepted trigger, even if the box is already in that state.
        /// </summary>
        public bool OnTrigger( GameObject sender, TriggerEventArgs args )
        {
            if ( ( args.Action == TriggerAction.Activate ) && Active == true )
            {
                _show = true;
                World.Sounds.Play( ActivateSound );
                return true;
            }
            else if ( ( args.Action == TriggerAction.Decativate ) && ( Active == true ) )
            {
                _show = false;
                World.Sounds.Play( DeactivateSound );
                return true;
            }

            return false;
        }
        #endregion Public Methods
    }
}
