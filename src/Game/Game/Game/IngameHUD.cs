/*
 * Draws the in-game HUD as a child of the camera. It shows a clock icon and elapsed-time text,
 * both tinted by the world's time rating for the current difficulty. Once a ShowHUD trigger
 * arrives, it also shows a boss life panel that slides in from the right. Initialize looks up the
 * statistic and ingame-state services. Reset rearms the boss panel and binds to the object with
 * UID "endboss". Update moves the panel and caches the time as an integer, and Draw renders from
 * those cached values. OnTrigger is the only place that turns the boss panel on.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;

namespace Game
{
    /// <summary>
    /// Implements ITriggerableObject by wrapping a TriggerableGameObjectAdapter and adding ShowHUD
    /// on top of the actions it already handles.
    /// </summary>
    public class IngameHUD : GameObject, ITriggerableObject
    {
        /// <summary>
        /// Stays null when no IGameStatisticService is registered; Draw then returns before drawing
        /// anything.
        /// </summary>
        private GameStatistic _stats = null;
        private Vector2 _transformedPosition;
        private int _time;
        private IIngameStateService _ingameStateService;
        private ILifeInfoProvider _bossLifeProvider;
        /// <summary>
        /// Reused every frame: Draw clears it and GameTimeHelper writes the current time into it.
        /// </summary>
        private StringBuilder _stringBuilder = new StringBuilder(64);
        private bool _showBossHud = false;
        /// <summary>
        /// Screen-space shift of the boss panel. Reset starts it 300 px to the right, and Update
        /// moves it left at 200 px per second until it reaches zero, so the slide-in lasts 1.5
        /// seconds.
        /// </summary>
        private Vector2 _bossHudOffset;

        public IngameHUD()
        {
            LayerDepth = 0.0f;
            Priority = GameObjectPriority.PostPainter;
            ActivationBounds = new RectangleF(0.0f, 0.0f, 1.0f, 1.0f);
            UID = "ingamehud";
        }

        public override void Initialize()
        {
            base.Initialize();

            IGameStatisticService service = (IGameStatisticService)Game.Services.GetService(typeof(IGameStatisticService));
            if(service != null)
            {
                _stats = service.GameStatistic;
            }

            _ingameStateService = (IIngameStateService)Game.Services.GetService(typeof(IIngameStateService));

            // Registered as a camera child only after base.Initialize has run.
            World.Camera.Childs.Add(this);
        }

        public override void Reset()
        {
            base.Reset();
            _bossHudOffset = new Vector2(300.0f, 0.0f);
            _showBossHud = false;
            // Looked up again on every Reset, so the HUD binds to the end boss of the current
            // world. If no object with that UID implements ILifeInfoProvider, this stays null and
            // the boss panel is never drawn.
            _bossLifeProvider = World.FindByUID("endboss") as ILifeInfoProvider;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if(_showBossHud)
            {
                // The step is frame-rate independent: at 60 fps it is 200 / 60 ≈ 3.33 px. The Max
                // below stops the panel at zero instead of letting it overshoot to the left.
                _bossHudOffset -= new Vector2(200.0f, 0.0f) * gameTime.ElapsedGameSeconds();
                _bossHudOffset = Vector2.Max(_bossHudOffset, Vector2.Zero);
            }

            _transformedPosition = TransformedPosition;
            // Truncated once per update; the same integer drives both the tint lookup and the
            // printed digits in Draw.
            _time = (int)_stats.GameCompletiontime;
        }

        public override void Draw()
        {
            base.Draw();

            if (_stats == null)
                return;

            // The -NoHUD command-line switch hides the whole HUD. It is checked on every draw.
            if (Commandline.GetBool("-NoHUD", false))
                return;

            if (_ingameStateService != null && _ingameStateService.IsPaused)
                return;

            SpriteAnimation sa = null;

            if(_bossLifeProvider != null && _showBossHud)
            {
                LifeInfo lifeInfo = new LifeInfo();
                _bossLifeProvider.GetLifeInfo(ref lifeInfo);

                // The panel vanishes once the boss has no lives left, even though the trigger
                // already fired.
                if(lifeInfo.CurrentLives > 0)
                {
                    sa = World.SpriteSheet["lasche"];
                    Painter.DrawSprite(PaintJobTransformMode.Orthogonal, sa.Tex2D, sa.Frames[0].TexFrame, _bossHudOffset + new Vector2(1024.0f, 85.0f), Depth, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, PaintBlendMode.NonPremultiplied, PaintDepthStencilMode.ZRead, PaintSamplerStateMode.PointClamp, PaintPass.None);

                    sa = World.SpriteSheet["boss_idle_right"];

                    // Draws one half-scale icon per total life, 40 px apart, starting 21 px right
                    // of the tab. Lives already lost (index >= CurrentLives) are drawn at 30%
                    // alpha. Example: TotalLives 3 and CurrentLives 1 give icons at x 1045, 1085
                    // and 1125 plus the offset, with the last two faded.
                    for (int i = 0; i < lifeInfo.TotalLives; i++)
                    {
                        Painter.DrawSprite(PaintJobTransformMode.Orthogonal, sa.Tex2D, sa.Frames[0].TexFrame, _bossHudOffset + new Vector2(1024.0f + 21.0f + (i * 40.0f), 89.0f), Depth, i >= lifeInfo.CurrentLives ? new Color(1, 1, 1, 0.3f) : Color.White, 0.0f, Vector2.Zero, Vector2.One * 0.5f, SpriteEffects.None, PaintBlendMode.NonPremultiplied, PaintDepthStencilMode.ZRead, PaintSamplerStateMode.PointClamp, PaintPass.None);
                    }
                }
            }

            // One colour tints both the clock icon and the digits, so they always match.
            Vector4 fc = _stats.WorldInfo.GetTimeColor(_time, _stats.GameDifficulty);

            sa = World.SpriteSheet["time"];
            Painter.DrawSprite(PaintJobTransformMode.Orthogonal, sa.Tex2D, sa.Frames[0].TexFrame, new Vector2(1024, 40), Depth, fc.ToColor(), 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, PaintBlendMode.NonPremultiplied, PaintDepthStencilMode.ZRead, PaintSamplerStateMode.PointClamp, PaintPass.None);

            _stringBuilder.Clear();
            GameTimeHelper.ToString(_stringBuilder, _time);

            Game1 game = (Game1)Game;

            SpriteFont2.Context font = new SpriteFont2.Context();
            font.Blending = PaintBlendMode.NonPremultiplied;
            font.Color = fc.ToColor();
            font.Depth = Depth;
            font.DepthStencilMode = PaintDepthStencilMode.ZRead;
            font.HAlign = HorizontalAlignment.Left;
            font.Pass = PaintPass.None;
            font.SamplerMode = PaintSamplerStateMode.PointWrap;
            font.Scale = Vector2.One;
            font.LineColorEnable = false;
            font.DropShadowEnable = true;
            font.Squeezing = Squeezing.Vertical;
            // The text box starts at x 1100, right of the clock icon drawn at 1024. It is as tall
            // as the icon's frame, so with bottom alignment the digits sit on the icon's bottom
            // edge.
            font.TargetRectangle = new RectangleF(1100, 40, 180, sa.Frames[0].TexFrame.Height);
            font.TargetRectangle.Scale(font.Scale);
            font.Text = null;
            font.StringBuilder = _stringBuilder;
            font.TransformMode = PaintJobTransformMode.Orthogonal;
            font.VAlign = VerticalAlignment.Bottom;
            font.WordWrap = false;

            game.Ingame.Font.DrawString(ref font);
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            // In the editor the HUD follows the camera and has empty bounds.
            Position = World.Camera.Position;
            EditorBounds = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
        }

        [ContentSerializerIgnore]
        [Browsable(false)]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                // A new adapter is built on each read; the result is the adapter's actions with
                // ShowHUD added.
                TriggerableGameObjectAdapter inner = new TriggerableGameObjectAdapter(this);
                return inner.SupportedTriggerActions | TriggerAction.ShowHUD;
            }
        }

        /// <summary>
        /// Only ShowHUD changes this object's state, and the change is one-way until the next
        /// Reset. Every action, ShowHUD included, is still forwarded to the default adapter, and
        /// its result is returned.
        /// </summary>
        public virtual bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            if (args.Action == TriggerAction.ShowHUD)
            {
                _showBossHud = true;
            }

            TriggerableGameObjectAdapter inner = new TriggerableGameObjectAdapter(this);
            return inner.OnTrigger(sender, args);
        }
    }
}
