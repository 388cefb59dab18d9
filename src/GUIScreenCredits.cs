/*
 * Scrolls a credits widget upward at 50 units per second, starting half a screen height plus 80
 * below the origin, and restarts it below the screen once its bottom edge passes half a screen
 * height above the origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Protein;

namespace Game
{
    public class GUIScreenCredits
    {
        private float _y;
        private GUIWidget _widget;
        
        public GUIScreenCredits(GUIWidget widget)
        {
            _widget = widget;
        }

        public void Activate()
        {
            if (_widget == null) return;

            _y = Painter.ScreenSizeF.Y*0.5f + 80.0f;
            _widget.Position = new Vector2(_widget.Position.X, _y);
        }

        public void Update(GameTime gameTime)
        {
            if (_widget == null) return;

            var p = _widget.Position;

            _widget.Position = new Vector2(p.X, _y);
            // The position is written before the step, so the widget shows last frame's _y. A
            // wrapped restart uses plus 100 rather than Activate's plus 80.
            _y -= 50.0f * gameTime.ElapsedGameSeconds();

            // Reset Position, when bottom is out of screen
            var b = _widget.HitBox + _widget.Position;

            if (b.Bottom < -Painter.ScreenSizeF.Y*0.5f)
            {
                _y = Painter.ScreenSizeF.Y * 0.5f + 100.0f;
            }
        }

    }
}
