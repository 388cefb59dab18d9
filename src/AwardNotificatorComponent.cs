/*
 * Shows award notifications one at a time as a banner at the bottom centre of the screen. Awards
 * arrive through IAwardNotificator.ShowAward, which skips ids already waiting, and are queued in a
 * list. Each Draw call advances the current award's clock, drops the award after seven seconds and
 * then takes the next one in the queue, building its score text and playing a sound. It then
 * animates the banner sprite with two text lines over it. Initialize must run before the first
 * Draw, because it loads the texture, font and sound used there.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Text;
using Protein;
using Protein.Graphics;

namespace Game
{
    public class AwardNotificatorComponent : IGameComponent, IDrawable, IAwardNotificator
    {
        #region IDrawable

        private int _drawOrder;
        private bool _visible;

        /// <summary>
        /// One EventArgs instance is shared by both change events.
        /// </summary>
        private EventArgs _eventArgsCache = new EventArgs();

        public int DrawOrder
        {
            get
            {
                return _drawOrder;
            }

            set
            {
                // The event fires only on a real change; assigning the current value raises
                // nothing.
                if(_drawOrder != value)
                {
                    _drawOrder = value;

                    if(this.DrawOrderChanged != null)
                    {
                        this.DrawOrderChanged(this, _eventArgsCache);
                    }
                }
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                if(_visible != value)
                {
                    _visible = value;

                    if(this.VisibleChanged != null)
                    {
                        this.VisibleChanged(this, _eventArgsCache);
                    }
                }
            }
        }

        public event EventHandler<EventArgs> DrawOrderChanged;
        public event EventHandler<EventArgs> VisibleChanged;

        /// <summary>
        /// The award clock advances here, once per Draw call, by that frame's elapsed game seconds.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            _activeAwardSeconds += gameTime.ElapsedGameSeconds();

            // The timer keeps growing after the cutoff until the next award is taken, which sets
            // it back to zero.
            if (_activeAwardSeconds > 7.0f)
            {
                _activeAward = null;
                _activeAwardInfo = null;
            }

            // Awards start in the order they were queued, and only when none is current.
            if (_activeAward == null && _pendingAwards.Count > 0)
            {
                _activeAwardSeconds = 0.0f;
                _activeAward = _pendingAwards[0];
                _pendingAwards.RemoveAt(0);

                // For an id that was never registered the info is null; the sound still plays,
                // nothing is drawn, and the award blocks the queue until its seven seconds pass.
                _activeAwardInfo = AwardInfo.GetInfo(_activeAward.Id);

                // The builder is emptied and refilled with the localized unlocked string,
                // formatted with the score as its only argument.
                _stringBuilder.Length = 0;
                if (_activeAwardInfo != null)
                {
                    _stringBuilder.Append(string.Format(LOC.Instance["loc_award_unlocked"], _activeAwardInfo.Score));
                }

                // The sound is skipped when either -NoSound or -NoAudio is set on the command
                // line.
                if(Commandline.GetBool("-NoSound", false) == false && Commandline.GetBool("-NoAudio", false) == false)
                {
                    _soundEffect.Play();
                }
            }

            if (_activeAward != null && _activeAwardInfo != null)
            {
                float textFade = 1.0f;
                float imageFade = 1.0f;
                Vector2 position = new Vector2(Painter.ScreenWidth * 0.5f, Painter.ScreenHeight - 100);
                Vector2 scale = Vector2.One;

                // For the first five seconds the banner grows vertically and the text fades in. At
                // 0.1 s the vertical scale is 0.5 and the text alpha is 0. The banner reaches full
                // height at 0.2 s, and the text starts at 0.1875 s and is opaque at 0.4375 s.
                if (_activeAwardSeconds < 5.0f)
                {
                    imageFade = MathHelper.Clamp(_activeAwardSeconds * 5.0f, 0.0f, 1.0f);
                    textFade = MathHelper.Clamp((_activeAwardSeconds * 4.0f) - 0.75f, 0.0f, 1.0f);
                    scale = new Vector2(1.0f, imageFade);
                }
                else
                {
                    // From five seconds the text fades out first and is gone by 5.25 s. The banner
                    // then shrinks horizontally from 5.15 s and reaches zero width at 5.35 s,
                    // staying hidden until the seven-second cutoff.
                    imageFade = 1.0f - MathHelper.Clamp(((_activeAwardSeconds - 5.0f) * 5.0f) - 0.75f, 0.0f, 1.0f);
                    textFade = 1.0f - MathHelper.Clamp((_activeAwardSeconds - 5.0f) * 4.0f, 0.0f, 1.0f);
                    scale = new Vector2(imageFade, 1.0f);
                }

                // The origin is half the texture size, so the banner is centred on position. Its
                // depth is 0.15, while both text lines use 0.1.
                Painter.DrawSprite(
                    PaintJobTransformMode.Game,
                    _texture,
                    new Rectangle(0, 0, _texture.Width, _texture.Height),
                    position,
                    0.15f,
                    Color.White,
                    0.0f,
                    new Vector2(_texture.Width, _texture.Height) * 0.5f,
                    scale,
                    SpriteEffects.None,
                    PaintBlendMode.Alpha,
                    PaintDepthStencilMode.ZReadWrite,
                    PaintSamplerStateMode.LinearClamp,
                    PaintPass.Decoration0);

                // First line: the score text from the builder, in black, in a 260 by 50 box
                // starting 85 pixels right of the banner's left edge.
                SpriteFont2.Context fontContext;

                fontContext = new SpriteFont2.Context();
                fontContext.Blending = PaintBlendMode.Alpha;
                fontContext.Color = new Color(0f, 0f, 0f, textFade);
                fontContext.Depth = 0.1f;
                fontContext.DepthStencilMode = PaintDepthStencilMode.ZReadWrite;
                fontContext.HAlign = HorizontalAlignment.Left;
                fontContext.Pass = PaintPass.Decoration0;
                fontContext.SamplerMode = PaintSamplerStateMode.LinearClamp;
                fontContext.Scale = Vector2.One * 0.7f;
                fontContext.Squeezing = Squeezing.Both;
                fontContext.StringBuilder = _stringBuilder;
                fontContext.TransformMode = PaintJobTransformMode.Game;
                fontContext.VAlign = VerticalAlignment.Center;
                fontContext.DropShadowEnable = false;
                fontContext.TargetRectangle = new RectangleF(position.X - (_texture.Width * 0.5f) + 85, (4 + position.Y) - (_texture.Height * 0.4f), 260, 50);
                _font.DrawString(ref fontContext);

                // Second line: the localized award title, in white with a drop shadow, in a box 26
                // pixels below the first one.
                fontContext = new SpriteFont2.Context();
                fontContext.Blending = PaintBlendMode.Alpha;
                fontContext.Color = new Color(1f, 1f, 1f, textFade);
                fontContext.Depth = 0.1f;
                fontContext.DepthStencilMode = PaintDepthStencilMode.ZReadWrite;
                fontContext.HAlign = HorizontalAlignment.Left;
                fontContext.Pass = PaintPass.Decoration0;
                fontContext.SamplerMode = PaintSamplerStateMode.LinearClamp;
                fontContext.Scale = Vector2.One * 0.7f;
                fontContext.Squeezing = Squeezing.Both;
                fontContext.Text = LOC.Instance[_activeAwardInfo.Title];
                fontContext.TransformMode = PaintJobTransformMode.Game;
                fontContext.DropShadowEnable = true;
                fontContext.VAlign = VerticalAlignment.Center;
                fontContext.TargetRectangle = new RectangleF(position.X - (_texture.Width * 0.5f) + 85, 30 + (position.Y - (_texture.Height * 0.4f)), 260, 50);
                _font.DrawString(ref fontContext);
            }
        }
        #endregion

        #region IGameComponent

        Microsoft.Xna.Framework.Game _game;

        public AwardNotificatorComponent(Microsoft.Xna.Framework.Game game)
        {
            _game = game;
        }

        public void Initialize()
        {
            // The field starts false, so this raises VisibleChanged if handlers are attached.
            this.Visible = true;

            _texture = _game.Content.Load<Texture2D>(GameContentManager.CombineTexturePath("award_notify"));
            _font = _game.Content.Load<SpriteFont2>(GameContentManager.CombineFontPath("font"));
            _soundEffect = _game.Content.Load<SoundEffect>(GameContentManager.CombineSoundPath("award_notify"));
        }
        #endregion

        Texture2D _texture;
        SpriteFont2 _font;
        Award _activeAward;
        AwardInfo _activeAwardInfo;
        float _activeAwardSeconds;
        SoundEffect _soundEffect;
        StringBuilder _stringBuilder = new StringBuilder(128);

        List<Award> _pendingAwards = new List<Award>();

        /// <summary>
        /// Clears the current award and the queue; drawing stops because it needs a current award.
        /// </summary>
        public void Reset()
        {
            _activeAward = null;

            _pendingAwards.Clear();
        }

        #region IAwardNotificator Members
        void IAwardNotificator.ShowAward(Award award)
        {
            // Only waiting awards are checked, so an award that is currently showing can be queued
            // again.
            if(this.IsEnqueued(award.Id))
            {
                return;
            }
            _pendingAwards.Add(award);
        }

        private bool IsEnqueued(HashString id)
        {
            for(int i = 0; i < _pendingAwards.Count; i++)
            {
                if(_pendingAwards[i].Id == id)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
