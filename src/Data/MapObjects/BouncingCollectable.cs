/*
 * Makes a bouncing map object collectable: it creates an interaction whose collect callback plays
 * a sound, marks the object terminated and reports no category and zero score. Initialize must run
 * before Reset, Activate, Deactivate or Update, since they all use the Interaction it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Components;
using Protein.Types;

namespace Game
{
	[CreatorBrowsable]
	public class BouncingCollectable : BouncingObject, IInteractableObject
	{
		private CollectInteractionProperty _collectProperty;


		[ContentSerializerIgnore]
		[Browsable(false)]
		public InteractionObject Interaction { get; private set; }


		[ContentSerializer(Optional=true)]
		public HashString CollectSound { get; set; }

		
		public BouncingCollectable() : base()
		{
		}



		public override void Initialize()
		{
			base.Initialize();
			
			Interaction = new InteractionObject(this,World.Map.Interaction);

			// Routes collect interactions to DispatchCollectInteraction; the property is activated
			// again in Activate.
			_collectProperty = new CollectInteractionProperty(Interaction, DispatchCollectInteraction);
		}
		
		
		public override void Reset()
		{
			base.Reset();
			
			UpdateRectangles();
			
			Interaction.Enabled = true;
		}


        public override void Activate()
		{
			base.Activate();
			
			Interaction.Enabled = true;
			// Re-arms collection, which DispatchCollectInteraction switches off after a pickup.
			_collectProperty.Activate();
		}
		
		
		public override void Deactivate()
		{
			base.Deactivate();
			
			Interaction.Enabled = false;
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			
			UpdateRectangles();
			
		}



		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			
			UpdateRectangles();
		}



        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            // The as-cast gives null for other types, so then only the base fields are copied.
            BouncingCollectable t = dest as BouncingCollectable;

            if (t != null)
            {
                t.CollectSound = CollectSound;
            }
        }



		public void DispatchCollectInteraction(InteractionObject sender, ref CollectInteractionProperty.Context context)
		{
			World.Sounds.Play(CollectSound);
			
			// Deactivating first and then setting Terminated keeps a second interaction from
			// counting this object again.
			_collectProperty.Deactivate();
			
			Terminated = true;
			
			// The output fields tell the caller that this pickup adds no category and zero score.
			context.Out_Category = CollectableCategory.None;
			context.Out_Score = 0;
		}
		
		
		
		
		private void UpdateRectangles()
		{
			// The bounds follow the animator's interaction rectangle under the current rotation
			// and flipping, so both the game and editor updates refresh them every frame.
			Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation,Flipping);
		}
		
	}
}
