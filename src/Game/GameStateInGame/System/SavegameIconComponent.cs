/*
 * Draws a spinning icon with a "loading" or "saving" caption whenever the Savegame singleton
 * reports it is busy, using its State to pick the localized text. The caption gains dots as the
 * icon turns, and both are drawn in the GUI3 pass at fixed screen positions. Initialize must run
 * before Draw, because it loads the texture and font that Draw uses.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Protein;
using System.Text;
using Protein.Graphics;

namespace Game
{
  public class SavegameIconComponent : IGameComponent, IDrawable
  {
    private int _drawOrder;
    private bool _visible;
    private Texture2D _texture;
    private SpriteFont2 _font;
    private float _angle;
    /// <summary>
    /// One shared args instance is passed to both change events, so raising them allocates nothing.
    /// </summary>
    private EventArgs _eventArgsCache = new EventArgs();
    /// <summary>
    /// Reused for the caption each frame; resetting Length instead of creating a new builder avoids
    /// per-frame allocations.
    /// </summary>
    private StringBuilder _stringBuilder = new StringBuilder(128);

    public int DrawOrder
    {
      get { return _drawOrder; }
      set
      {
        if (_drawOrder != value)
        {
          _drawOrder = value;
          if (DrawOrderChanged != null)
          {
            DrawOrderChanged(this, _eventArgsCache);
          }
        }
      }
    }

    public bool Visible
    {
      get { return _visible; }
      set
      {
        if (_visible != value)
        {
          _visible = value;
          if (VisibleChanged != null)
          {
            VisibleChanged(this, _eventArgsCache);
          }
        }
      }
    }

    public event EventHandler<EventArgs> DrawOrderChanged;
    public event EventHandler<EventArgs> VisibleChanged;

    public void Draw(GameTime gameTime)
    {
      if (Singleton<Savegame>.Instance.IsBusy)
      {
        switch (Singleton<Savegame>.Instance.State)
        {
          case Savegame.SavegameState.Loading:
            _stringBuilder.Length = 0;
            _stringBuilder.Append(Singleton<LOC>.Instance["loc_loading"]);
            break;

          case Savegame.SavegameState.Saving:
            _stringBuilder.Length = 0;
            _stringBuilder.Append(Singleton<LOC>.Instance["loc_saving"]);
            break;

          // Any other state clears the caption, so only the icon is drawn.
          default:
            _stringBuilder.Length = 0;
            break;
        }

        if (_stringBuilder.Length > 0)
        {
          // up to 3 more dots at the end
          var rotationDegree = MathHelper.ToDegrees(_angle) % 360.0f;
          if (rotationDegree > 90.0f)
          {
            _stringBuilder.Append('.');
          }
          if (rotationDegree > 180.0f)
          {
            _stringBuilder.Append('.');
          }
          if (rotationDegree > 270.0f)
          {
            _stringBuilder.Append('.');
          }

          var args = new SpriteFont2.Context();
          args.Blending = PaintBlendMode.Transparent;
          args.Color = Microsoft.Xna.Framework.Color.White;
          args.Depth = 0.1f;
          args.DepthStencilMode = PaintDepthStencilMode.Off;
          args.HAlign = HorizontalAlignment.Left;
          args.Pass = PaintPass.GUI3;
          args.SamplerMode = PaintSamplerStateMode.LinearClamp;
          args.Scale = Vector2.One;
          args.Squeezing = Squeezing.None;
          args.StringBuilder = _stringBuilder;
          args.TransformMode = PaintJobTransformMode.None;
          args.VAlign = VerticalAlignment.Center;
          // The caption box starts 50 pixels right of the icon center at x 120 and is left-aligned
          // and vertically centered.
          args.TargetRectangle = new RectangleF(170, 75, 300, 100);
          args.DropShadowEnable = true;
          _font.DrawString(ref args);
        }
        // Rotates about the texture center, which is placed at (120, 120), so the icon spins in
        // place.
        Painter.DrawSprite(PaintJobTransformMode.None, _texture,
            new Rectangle(0, 0, _texture.Width, _texture.Height),
            new Vector2(120, 120), 0.1f, Color.White,  // dest
            _angle, new Vector2(_texture.Width, _texture.Height) * 0.5f,  // orig
            Vector2.One,  // scale
            SpriteEffects.None,  // flip
            PaintBlendMode.Transparent, PaintDepthStencilMode.Off, PaintSamplerStateMode.LinearClamp, PaintPass.GUI3);

        // The angle advances only while the savegame is busy, so the spin and the dot phase resume
        // where they stopped.
        _angle += MathHelper.ToRadians(120) * gameTime.ElapsedGameSeconds();
      }
    }

    public Microsoft.Xna.Framework.Game Game { get; set; }

    public SavegameIconComponent(Microsoft.Xna.Framework.Game game)
    {
      this.Game = game;
    }

    public void Initialize()
    {
      // Setting Visible raises VisibleChanged only if it was false before, which holds on the
      // first call.
      Visible = true;
      _texture = Game.Content.Load<Texture2D>(GameContentManager.CombineTexturePath("savegame"));
      _font = Game.Content.Load<SpriteFont2>(GameContentManager.CombineFontPath("font"));
    }
  }
}
