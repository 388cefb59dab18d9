/*
 * Models a stationary ElevatorBase surface whose Movement each frame is a horizontal step of Speed
 * pixels per second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Protein;
using Protein.ComponentModel;


namespace Game
{
  [CreatorBrowsable]
  public class Conveyer : ElevatorBase
  {
    [ContentSerializer(Optional = true)]
    [Description("Speed in Pixels per Second")]
    public float Speed { get; set; }

    public Conveyer()
    {
      this.Speed = 100f;
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

      // For example, Speed 100 with a 0.016 s frame gives Movement (1.6, 0). A negative Speed
      // gives a negative X. Position itself is not changed here.
      this.Movement = new Vector2(this.Speed * gameTime.ElapsedGameSeconds(), 0f);
      this.UpdateRectangles();
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime);
      this.UpdateRectangles();
    }

    private void UpdateRectangles()
    {
      this.Interaction.Bounds = Sprite.GetBounds(this.Animator.InteractionRectangle, this.Rotation, this.Flipping);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);

      Conveyer conveyer = dest as Conveyer;
      if (!(conveyer is null))
      {
        conveyer.Speed = this.Speed;
      }
    }
  }
}
