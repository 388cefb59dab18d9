namespace Game
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Input;
  using Protein;
  using System;

  /// <summary>
  /// class Player state walk.
  /// </summary>
  public class PlayerStateWalk : PlayerBaseState
  {
#region Construction (1) 

    /// <summary>
    /// Initializes a new instance based on the specified owner and name.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="name">The name.</param>
    /// <param name="def1">The def1.</param>
    /// <param name="def2">The def2.</param>
    public PlayerStateWalk(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
      : base(owner, name, def1, def2)
    {
    }

#endregion Construction 

#region Methods (5) 

// Public Methods (3) 

    /// <summary>
    /// Activates the specified data.
    /// </summary>
    /// <param name="data">The data.</param>
    public override void Activate(object data)
    {
      base.Activate(data);

      // Allow interaction in walk pose.
      Interaction.ActivateAbility(Interactions.Transport);
   }

    /// <summary>
    /// Deactivates this instance.
    /// </summary>
    public override void Deactivate()
    {
      base.Deactivate();

      Interaction.DeactivateAbility(Interactions.Transport);
      // The time spent walking is recorded on leaving this state, whatever the next state is.
      Statistic.Player.WalkPeriod.Submit(StateHandler.ElapsedMilliseconds);
   }

    /// <summary>
    /// Updates the specified game time.
    /// </summary>
    /// <param name="gameTime">Time of the game.</param>
    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

     // Check to jump.
      if (CheckToJump(gameTime))
        return;

      // Check if we're falling.
      if (CheckToFall(gameTime))
        return;

      // Did we start braking to the opposite direction we're walking in?
      if (Acceleration.X <= -Balancing.BrakeMinAcceleration && Input.GetPressed("right"))
      {
        // Reversing counts as braking only at a speed of at least BrakeMinAcceleration. Slower
        // reversals fall through to the walk input below.
        StateHandler.Switch("brake", null);
        return;
      }
      else if (Acceleration.X >= Balancing.BrakeMinAcceleration && Input.GetPressed("left"))
      {
        StateHandler.Switch("brake", null);
        return;
      }

      // Are we releasing when walking, then we start braking?
      if (Input.GetReleased("right") && Input.GetReleased("left") && !Acceleration.X.IsZero())
      {
        // With both directions released, a speed of at least BrakeMinAcceleration brakes. Anything
        // slower stops at once: with a minimum of 50, a speed of 30 goes straight to idle.
        if (Math.Abs(Acceleration.X) >= Balancing.BrakeMinAcceleration)
        {
          StateHandler.Switch("brake", null);
        }
        else
        {
          Acceleration = Vector2.Zero;
          StateHandler.Switch("idle", null);
        }
        return;
      }

      // Idle if no direction.
      if (Input.GetReleased("right") && Input.GetReleased("left"))
      {
        // Reached only when X is already zero.
        StateHandler.Switch("idle", null);
        return;
      }

      // Are we pressing?
      if (Input.GetPressed("right"))
      {
        // Holding both directions cancels out within the same tick.
        Acceleration += new Vector2(Balancing.WalkAcceleration * gameTime.ElapsedGameSeconds(), 0);
      }

      if (Input.GetPressed("left"))
      {
        Acceleration -= new Vector2(Balancing.WalkAcceleration * gameTime.ElapsedGameSeconds(), 0);
      }

      // Update position and limit walk speed on simulation tick.
      SimulateBrake(gameTime, false, Balancing.WalkDeceleration, Balancing.WalkMaxAcceleration);
    }
  }
#endregion 
}
