/*
 * Draws an animated sprite frame as a GUI widget that can spin, with the style for the current
 * state adding color, scale and an offset. Setting FrameName, ComposedFrameName or Looptype
 * restarts the animation controller on the named sprite from World.SpriteSheet, and a non-empty
 * ComposedFrameName takes priority over FrameName. Each Update advances the controller, sets the
 * sprite's angle, frame and position, and recomputes the hit box from the frame size. Draw then
 * paints the controller's current frame, while Editor_Update sizes by the first frame and also
 * sets EditorBounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;
using Game.CustomUITypeEditors;

namespace Game
{
    [CreatorBrowsable]
    public class GUIImageWidget : GUIWidget
    {
        /// <summary>
        /// Static, so one setting applies to every image widget; when false the editor shows the
        /// fixed AngleInDegree.
        /// </summary>
        [ContentSerializerIgnore]
        [Category("Editor")]
        [Description("Sets whether to animate in edit mode.")]
        static public bool AnimateInEditor
        {
            get;
            set;
        }

        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString EnableStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString DisableStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString PushStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString FocusStyle
        {
            get;
            set;
        }

        [Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString FrameName
        {
            get
            {
                return _frameName;
            }
            set
            {
                _frameName = value;
                PlayAnimation();
            }
        }

        [Browsable(false)]
        [ContentSerializerIgnore]
        public Protein.HashString ComposedFrameName
        {
            get
            {
                return _composedFrameName;
            }
            set
            {
                _composedFrameName = value;
                PlayAnimation();
            }
        }

        [ContentSerializer(Optional = true)]
        public Protein.Graphics.SpriteAnimationLoop Looptype
        {
            get
            {
                return _loopType;
            }
            set
            {
                _loopType = value;
                PlayAnimation();
            }
        }

        [Category("Material")]
        [ContentSerializer(Optional = true)]
        [Description("Gets/sets how to sample texture data")]
        public PaintSamplerStateMode SamplerMode
        {
            get;
            set;
        }

        [Description("Rotation of the Image in degree.")]
        [ContentSerializer(Optional = true)]
        public float AngleInDegree
        {
            get;
            set;
        }
        /// <summary>
        /// Zero turns rotation off; a negative value turns the other way.
        /// </summary>
        [Description("How long a full rotation lasts in milliseconds")]
        [ContentSerializer(Optional = true)]
        public float AngleMilliseconds { get; set; }

        /// <summary>
        /// _sprite carries the angle, frame and position that Update computes for Draw and the hit
        /// box; _currentDegree is the running rotation in degrees.
        /// </summary>
        Protein.Graphics.Sprite _sprite = new Protein.Graphics.Sprite();
        Protein.HashString _frameName;
        Protein.HashString _composedFrameName;
        Protein.Graphics.SpriteAnimationLoop _loopType;

        Protein.Graphics.SpriteAnimatationController _animController = new Protein.Graphics.SpriteAnimatationController();
        float _currentDegree;

        /// <summary>
        /// Looptype's setter calls PlayAnimation, which does nothing while World is null.
        /// </summary>
        public GUIImageWidget()
        {
            Looptype = SpriteAnimationLoop.Repeat;
        }
        public override void Initialize()
        {
            base.Initialize();
            // Assigning the property to itself runs its setter so the animation starts now;
            // earlier assignments made while World was null did not start it.
            FrameName = FrameName;
        }
        public override void Reset()
        {
            base.Reset();
            // Clearing the composed name makes FrameName the animation source again, and the
            // running angle goes back to AngleInDegree.
            ComposedFrameName = Protein.HashString.Empty;
            _currentDegree = AngleInDegree;
            PlayAnimation();
        }

        /// <summary>
        /// Plays the composed frame name if set, otherwise the base frame name, with the current
        /// loop type; it is skipped while World is null, so a caller that runs earlier has to
        /// trigger it again later.
        /// </summary>
        void PlayAnimation()
        {
            if (World != null)
            {
                Protein.HashString f = _frameName;
                if (!Protein.HashString.IsNullOrEmpty(_composedFrameName))
                {
                    f = _composedFrameName;
                }
                _animController.Play(World.SpriteSheet[f], _loopType);
            }
        }

        /// <summary>
        /// Unlike the box widget, any state not listed here, Enabled included, uses EnableStyle.
        /// </summary>
        protected override GUIStyleData GetData(WidgetState state)
        {
            switch (state)
            {
                case WidgetState.Push: return Manager.GetStyle(PushStyle);
                case WidgetState.Disabled: return Manager.GetStyle(DisableStyle);
                case WidgetState.Focus: return Manager.GetStyle(FocusStyle);
                default: return Manager.GetStyle(EnableStyle);
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
            _animController.Update(gameTime);
            // The angle applied here is the one reached by the previous Update; the increment at
            // the end shows on the next one.
            _sprite.Angle = MathHelper.ToRadians(_currentDegree);
            _sprite.Frame = _animController.Frame;
            _sprite.Scale = Vector2.One;
            _sprite.Position = TransformedPosition;
            // Bounds of the whole frame rectangle, unflipped, minus the sprite position, so HitBox
            // stays relative to the widget's position.
            HitBox = _sprite.GetBounds(
                new Rectangle(0, 0, _sprite.Frame.TexFrame.Width, _sprite.Frame.TexFrame.Height),
                AxisAlignedRotation.None,
                SpriteFlipping.None) - _sprite.Position;

            // Advances 360 degrees per AngleMilliseconds: with 2000 ms and a 16 ms frame that is
            // 360 / 2000 * 16 = 2.88 degrees, one full turn every two seconds; the check keeps the
            // division out when rotation is off.
            if(AngleMilliseconds != 0)
            _currentDegree += (float)(360 / AngleMilliseconds * gameTime.ElapsedGameTime.TotalMilliseconds);
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            _animController.Update(gameTime);
            _sprite.Angle = AnimateInEditor ? MathHelper.ToRadians(_currentDegree) : MathHelper.ToRadians(AngleInDegree);
            // The editor always sizes by the animation's first frame, not the frame the controller
            // has reached.
            _sprite.Frame = _animController.First;
            _sprite.Scale = Vector2.One;
            _sprite.Position = TransformedPosition;
            HitBox = _sprite.GetBounds(
                new Rectangle(0, 0, _sprite.Frame.TexFrame.Width, _sprite.Frame.TexFrame.Height),
                AxisAlignedRotation.None,
                SpriteFlipping.None) - _sprite.Position;

            // EditorBounds keeps the sprite position, unlike HitBox just above.
            EditorBounds = _sprite.GetBounds(
                new Rectangle(0, 0, _sprite.Frame.TexFrame.Width, _sprite.Frame.TexFrame.Height),
                AxisAlignedRotation.None,
                SpriteFlipping.None);

            if (AngleMilliseconds != 0)
            _currentDegree += (float)(360 / AngleMilliseconds * gameTime.ElapsedGameTime.TotalMilliseconds);
        }

        /// <summary>
        /// Size comes from the sprite frame, so the editor must not resize it.
        /// </summary>
        public override bool Editor_IsResizable()
        {
            return false;
        }

        public override void Draw()
        {
            base.Draw();
            var data = GetData();
            // Texture and source rectangle come straight from the controller, while angle and
            // position come from the sprite set in the last update; the style adds its offset and
            // scale and tints the color.
            Painter.DrawSprite(
                PaintJobTransformMode.Orthogonal,
                _animController.Texture,
                _animController.Frame.TexFrame,
                _sprite.Position + data.Position,
                base.Depth,
                data.Color.ToColor(),
                _sprite.Angle,
                _animController.Frame.Pivot,
                data.Scale,
                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                Blending,
                PaintDepthStencilMode.NoneWrite,
                SamplerMode,
                Pass);
        }

        public override void Copy(Protein.GameObject dest)
        {
            base.Copy(dest);
            var destb = dest as GUIImageWidget;
            if (destb != null)
            {
                destb.EnableStyle = EnableStyle;
                destb.DisableStyle = DisableStyle;
                destb.PushStyle = PushStyle;
                destb.FocusStyle = FocusStyle;
                // Assigning FrameName and Looptype on the destination restarts its animation;
                // ComposedFrameName and the running angle are not copied.
                destb.FrameName = FrameName;
                destb.Looptype = Looptype;
                destb.AngleInDegree = AngleInDegree;
                destb.AngleMilliseconds = AngleMilliseconds;
                destb.SamplerMode = SamplerMode;
            }
        }

    }
}
