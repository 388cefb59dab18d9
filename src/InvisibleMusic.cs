/*
 * Places an invisible trigger in the level that changes or stops the background music when the
 * player enters its area. The music asset is loaded through the shared MusicPlayer whenever
 * MusicName is set while Content exists, so Initialize reassigns the name once content is
 * available. An interaction object, built in Initialize and kept in step with the hit box and
 * activation state, delivers player contact events to the handler. In the editor the caption shows
 * which track plays or that music stops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;

namespace Game
{
    [CreatorBrowsable]
    public partial class InvisibleMusic : InvisibleGameObject, IInteractableObject
    {
        private string _musicName;

        /// <summary>
        /// Created in Initialize, so Reset, Activate and Deactivate assume Initialize has already
        /// run.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore()]
        public InteractionObject Interaction { get; private set; }

        [Description("AssetName of music or leave empty to stop.")]
        [ContentSerializer(Optional = true)]
        public string MusicName
        {
            get { return _musicName; }
            set
            {
                _musicName = value;
                // Assignments made while Content is null, or with an empty name, store the name
                // without loading anything.
                if (Content != null && !String.IsNullOrEmpty(_musicName) && !String.IsNullOrEmpty(_musicName))
                    Singleton<MusicPlayer>.Instance.Load(_musicName, Content);
            }
        }

        [ContentSerializer(Optional = true)]
        [Description("Sets whether music should loop.")]
        public bool Loop { get; set; }

        [Description("Minimum volume in range 0..1.")]
        [ContentSerializer(Optional = true)]
        public float MinVolume { get; set; }

        [ContentSerializer(Optional = true)]
        [Description("Maximum volume in range 0..1.")]
        public float MaxVolume { get; set; }

        public InvisibleMusic()
            : base()
        {
            EditorCaption = "Music";
            Loop = false;
            MinVolume = 0.0f;
            MaxVolume = 1.0f;
            // Content is not yet set here, so this assignment only stores the empty name.
            MusicName = string.Empty;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The interaction joins the map's interaction system, and the contact property routes
            // player contact to the handler below.
            Interaction = new InteractionObject(this, World.Map.Interaction);
            new PlayerContactInteractionProperty(Interaction, DispatchPlayerContectInteraction);
            // Re-runs the setter so a name assigned before Content existed gets loaded now.
            MusicName = MusicName;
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
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        private void DispatchPlayerContectInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            // Only the moment the player enters reacts; other contact actions are ignored.
            if (context.Action != PlayerContactInteractionProperty.Action.Enter)
                return;
            
            // A non-empty name switches the music player to that track, and an empty name stops
            // the music.
            if (!String.IsNullOrEmpty(MusicName))
                Singleton<MusicPlayer>.Instance.Change(MusicName, true);
            else
                Singleton<MusicPlayer>.Instance.Stop();
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            EditorCaption = string.IsNullOrEmpty(MusicName) ? "Music stop" : "Music play\n" + MusicName;
            UpdateRectangles();
        }

        public override void Copy(GameObject dest)
        {
            // Assigning MusicName on the destination goes through its setter, so the track is also
            // loaded there if it has content.
            base.Copy(dest);

            InvisibleMusic other = dest as InvisibleMusic;
            if (other != null)
            {
                other.MusicName = MusicName;
                other.Loop = Loop;
                other.MinVolume = MinVolume;
                other.MaxVolume = MaxVolume;
            }
        }

        /// <summary>
        /// Moves the local hit box by Position to get world-space bounds, e.g. a hit box at (0,0)
        /// sized 32x32 with Position (100,50) gives bounds at (100,50) sized 32x32.
        /// </summary>
        private void UpdateRectangles()
        {
            RectangleF rect = HitBox;
            rect.Offset(Position);
            Interaction.Bounds = rect;
        }
    }
}
