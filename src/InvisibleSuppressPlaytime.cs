/*
 * An invisible level area that asks the game statistics service to suppress the playtime counter
 * on each player contact. Initialize creates the interaction object and registers the contact
 * handler. Reset looks up the statistics service and fits the interaction bounds to the hit box.
 * Activate and Deactivate switch the interaction on and off, and the editor update keeps the
 * bounds in step while the object is edited.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;

namespace Game
{
    [CreatorBrowsable]
    public class InvisibleSuppressPlaytime : InvisibleGameObject, IInteractableObject
    {
        private IGameStatisticService _statsService;

        [Browsable(false)]
        [ContentSerializerIgnore]
        public InteractionObject Interaction { get; set; }

        public InvisibleSuppressPlaytime()
        {
            this.EditorCaption = "SuppressPlaytime";
        }

        public override void Initialize()
        {
            base.Initialize();

            this.Interaction = new InteractionObject(this, this.World.Map.Interaction);
            new PlayerContactInteractionProperty(this.Interaction, this.DispatchPlayerContactInteraction);
        }

        public override void Reset()
        {
            base.Reset();

            // The service is looked up again on every reset; if it is absent, contacts do nothing.
            _statsService = Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;

            this.UpdateRectangles();
            this.Interaction.Enabled = true;
        }

        public override void Activate()
        {
            base.Activate();

            this.Interaction.Enabled = true;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            this.Interaction.Enabled = false;
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            this.UpdateRectangles();
        }

        public void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            if (_statsService != null)
            {
                _statsService.GameStatistic.SupressPlaytimeCounter();
            }
        }

        private void UpdateRectangles()
        {
            RectangleF pos = this.HitBox;
            // The hit box is relative to the object, so shifting it by Position gives world
            // bounds.
            pos.Offset(this.Position);
            this.Interaction.Bounds = pos;
        }
    }
}
