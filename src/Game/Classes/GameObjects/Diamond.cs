/*
 * Diamond is a collectable that the player picks up once through a collect interaction. On pickup
 * it plays ActivatedSound, triggers ActivatedParticle at its position and depth, and tells the
 * checkpointed handler to ignore it. It then terminates and reports its Category with a score of
 * zero. Each frame, the drawn tint comes either from the game statistic's time colour (for the
 * Time category) or from the object's own Tint. On Reset, outside edit mode, a Rare diamond that
 * the statistic already records as collected terminates immediately. Trigger handling is delegated
 * to a TriggerableGameObjectAdapter built around this object.
 */
using System;
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
	
    [CreatorBrowsable]
    public class Diamond : DrawableGameObject, IInteractableObject, ITriggerableObject, ICollectableObject
    {
        private CollectInteractionProperty          _diamondProperty;
        private GameStatistic                       _statistic;
        /// <summary>
        /// The setter loads this particle into the world's particle system whenever a world exists
        /// and the name is not empty.
        /// </summary>
        private HashString                          _activatedParticle;
        /// <summary>
        /// Holds the editor-facing colour after clamping. The base class's Tint is what Update,
        /// Reset and Editor_Update actually write to.
        /// </summary>
        private Vector4                             _tint;

        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject                    Interaction { get; private set; }

        [Browsable(false)]
        [ContentSerializerIgnore]
        public TriggerAction                        SupportedTriggerActions
        {
            get
            {
                // A new adapter is built on every read. This property and OnTrigger both just
                // forward to it.
                var triggerable = new TriggerableGameObjectAdapter(this);
                return triggerable.SupportedTriggerActions;
            }
        }

        [ContentSerializer(Optional = true)]
        [Description("Name of sound effect to trigger when the object has been activated.")]
        public HashString                           ActivatedSound { get; set; }

        [Description("Name of particle effect to trigger when the object has been activated.")]
        [ContentSerializer(Optional = true)]
        public HashString                           ActivatedParticle
        {
            get { return _activatedParticle; }
            set
            {
                _activatedParticle = value;
                if (World != null && !HashString.IsNullOrEmpty(_activatedParticle))
                    World.Particles.Load(_activatedParticle);
            }
        }

        [ContentSerializer(Optional = true)]
        [Description("Gets/sets whether the collectable is a rare one and tracked in statistics.")]
        public CollectableCategory                  Category { get; set; }

        [ContentSerializer(Optional = true)]
        [Category("Appearance:")]
        [Description("Color: X=Red, Y=Green, Z=Blue, W=Alpha. Range must be between 0..1.")]
        [Editor(typeof(Vector4ColorUITypeEditor), typeof(UITypeEditor))]
        public Vector4                              Tint
        {
            get { return _tint; }
            // Each component is clamped to 0..1 after Round(3). For example, (1.5, -0.2, 0.5, 1)
            // is stored as (1, 0, 0.5, 1).
            set { _tint = Vector4.Clamp(value.Round(3), Vector4.Zero, Vector4.One); }
        }


        public Diamond()
        {
            // New diamonds default to the Time category, so their colour is driven by completion
            // time until this is changed.
            Category = CollectableCategory.Time;
            Tint = Vector4.One;
        }

        public override void Initialize()
        {
            base.Initialize();

            Interaction = new InteractionObject(this, World.Map.Interaction);

            _diamondProperty = new CollectInteractionProperty(Interaction, DispatchCollectInteraction);
            _statistic = ((IGameStatisticService)Game.Services.GetService(typeof(IGameStatisticService))).GameStatistic;

            // This self-assignment reruns the setter now that World is available. A particle name
            // deserialized while World was still null gets loaded here.
            ActivatedParticle = ActivatedParticle;
        }

        public override void Activate()
        {
            base.Activate();

            Interaction.Enabled = true;
            PlayAnimation(FrameName, Looptype);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Time diamonds recolour every frame from the current completion time (cast to int)
            // and the game difficulty. Other categories keep their fixed Tint.
            if (Category == CollectableCategory.Time)
            {
                var col = _statistic.WorldInfo.GetTimeColor((
                    int)_statistic.GameCompletiontime, _statistic.GameDifficulty);
                base.Tint = col;
            }
            else
                base.Tint = Tint;
        }

        public override void Draw()
        {
            base.Draw();
        }

        public void DispatchCollectInteraction(
			InteractionObject sender, 
			ref CollectInteractionProperty.Context context)
        {
            // Disabling the collect property first prevents a second pickup before termination
            // takes effect.
            _diamondProperty.Deactivate();

            World.Sounds.Play(ActivatedSound);
            World.Particles.Trigger(ActivatedParticle, 
				new Vector3(TransformedPosition, Depth));

            // Ignoring the diamond in the checkpointed handler, rather than adding it as Brick
            // does, means it is not tracked for checkpoint restore.
            World.CheckpointedHandler.Ignore(this);
            Terminated = true;

            context.Out_Category = Category;
            context.Out_Score = 0;
        }

        public override void Reset()
        {
            base.Reset();

            base.Tint = Tint;
            _diamondProperty.Activate();
            UpdateRectangles();

            // The interaction is only enabled if the object is currently active. Activate and
            // Deactivate keep it in sync afterwards.
            Interaction.Enabled = Active;
            // Rare collectables are looked up by UID so that one already collected does not
            // reappear in play. The editor still shows it.
            if ((!World.Edit) && (Category == CollectableCategory.Rare) && 
				_statistic.World.RareCollectables.IsCollected(UID))
            {
                Terminated = true;
            }
        }

        private void UpdateRectangles()
        {
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle,
                Rotation, Flipping);
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            base.Tint = Tint;
            UpdateRectangles();
        }

        /// <summary>
        /// Copies the appearance, effects and category onto another Diamond. If dest is not a
        /// Diamond, only the base fields are copied.
        /// </summary>
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            var diamond = dest as Diamond;
            if (diamond == null) return;

            diamond.Tint = Tint;
            diamond.ActivatedSound = ActivatedSound;
            diamond.ActivatedParticle = ActivatedParticle;
            diamond.Category = Category;
        }


        public bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            var triggerable = new TriggerableGameObjectAdapter(this);
            return triggerable.OnTrigger(sender, args);
        }


        /// <summary>
        /// Explicit implementation for ICollectableObject. It reads and writes the object's own
        /// UID.
        /// </summary>
        HashString ICollectableObject.UID
        {
            get { return UID; }
            set { UID = value; }
        }
    }

}
