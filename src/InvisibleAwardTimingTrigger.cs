/*
 * Invisible trigger area that unlocks an award when the player touches it, optionally only if the
 * recorded game completion time is within MaximumTime. Initialize creates an InteractionObject in
 * the map's interaction system and attaches a player-contact property that calls
 * DispatchPlayerContactInteraction. Reset and Editor_Update recompute the trigger bounds from
 * HitBox moved to Position, and Activate and Deactivate switch the interaction on and off. Reset,
 * Activate and Deactivate use Interaction, so Initialize must run before them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Editing;
using Protein.Sound;
using Protein.TilengineAdapter;

namespace Game
{
    [CreatorBrowsable]
    public class InvisibleAwardTimingTrigger : InvisibleGameObject, IInteractableObject
    
    {
        #region Properties

        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject Interaction { get; set; }

        [ContentSerializer]
        [Description("The identifier of the award to unlock")]
        public HashString AwardId { get; set; }

        [ContentSerializer]
        [Description(
            "Unlock the award only, when the current gametime is less than MaximumTime. MaximumTime must be specified in milliseconds. Negative value unlocks the award always.")]
        public int MaximumTime { get; set; }

        public InvisibleAwardTimingTrigger()
        {
            EditorCaption = "AwardTimingTrigger";
            // The default of -1 means the award unlocks on any contact, with no time limit.
            MaximumTime = -1;
        }
        #endregion

        #region GameObject's Methods

        public override void Initialize()
        {
            base.Initialize();

            // Add interaction
            Interaction = new InteractionObject(this, World.Map.Interaction);
            // The property instance is not stored here; it receives the interaction and the
            // dispatch callback.
            new PlayerContactInteractionProperty(Interaction, DispatchPlayerContactInteraction);
        }

        public override void Reset()
        {
            base.Reset();
            UpdateRectangles();
            // A reset re-arms the trigger even if it was deactivated before.
            Interaction.Enabled = true;
        }

        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            var a = dest as InvisibleAwardTimingTrigger;

            if (a != null)
            {
                a.AwardId = AwardId;
                a.MaximumTime = MaximumTime;
            }
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            UpdateRectangles();
        }

        #endregion

        #region IInteractableObject Implementation
        public void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            // Unlock award when player is first contacting
            if (context.Action != PlayerContactInteractionProperty.Action.Contact) return;

            var s = Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            if (s == null) return;

            // A negative limit always unlocks; otherwise the completion time must be at or below
            // the limit. For example, with a limit of 300000 a time of 300000 unlocks and a time
            // of 300001 does not.
            if (MaximumTime < 0 || s.GameStatistic.GameCompletiontime <= MaximumTime)
            {
                s.GameStatistic.Awards.Unlock(AwardId);
                
            }
        }

        #endregion

        private void UpdateRectangles()
        {
            var b = HitBox;
            // HitBox is moved to Position to give the trigger's bounds in map coordinates.
            b.Offset(Position);

            Interaction.Bounds = b;
        }
    }
}
