/*
 * Player state entered on death. It counts the death, strips every ability and property, and
 * suspends gravity and collision. After 1.5 seconds it switches back to the "game" state,
 * restoring the world from its last checkpoint behind a slow fade. Activate and Deactivate are a
 * matched pair: the masks and pushed flags saved on entry are given back on exit.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
  public class PlayerStateDie : PlayerBaseState
  {
    /// <summary>
    /// Masks returned when everything is turned off in Activate; Deactivate hands them back
    /// unchanged.
    /// </summary>
    private ulong AbilityBackup;
    private ulong PropertyBackup;

    public PlayerStateDie(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
      : base(owner, name, def1, def2)
    {
    }

    public override void Activate(object data)
    {
      base.Activate(data);
      Statistic.Player.DeathCount += 1;

      // disable player stomping
      Interaction.DeactivateAbility(PlayerAbility.Punk);

      // disable every ability/property
      AbilityBackup = Interaction.DeactivateAbility(ulong.MaxValue);
      PropertyBackup = Interaction.DeactivateProperty(ulong.MaxValue);

      // don't use save in OnPlayerReady
      CollisionResult.Clear();
      InteractionResult.Clear();

      // Each push here is undone by the matching pop in Deactivate, and adding or removing one on
      // only one side leaves the stacks unbalanced.
      PushUseGravity(false);
      PushUseCollision(false);

      Acceleration = Vector2.Zero;
    }

    public override void Deactivate()
    {
      base.Deactivate();

      // restore abilities
      Interaction.ActivateAbility(AbilityBackup);

      // restore properties
      Interaction.ActivateProperty(PropertyBackup);

      // stop acceleration and movement
      this.Acceleration = Vector2.Zero;
      this.Movement = Vector2.Zero;

      PopUseGravity();
      PopUseCollision();

      // disallow OnPlayerReady
      CollisionResult.Clear();
      InteractionResult.Clear();
    }

    public override void Reset()
    {
      base.Reset();

      World.Particles.Terminate("player_die");
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

      if (StateHandler.ElapsedMilliseconds > 1500.0f)
      {
        var gameState = (IIngameStateService)Owner.Game.Services.GetService(typeof(IIngameStateService));
        gameState.Switch("game", null, activateData =>
        {
          Owner.World.CheckpointedHandler.Restore(Owner.World);
        }, GameStateTransitionPreset.CreateSlowFadeIn(Owner.Game.GraphicsDevice), GameStateTransitionPreset.CreateSlowFadeOut(Owner.Game.GraphicsDevice));
      }
    }
  }
}
