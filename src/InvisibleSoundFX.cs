/*
 * Plays a sound cue positioned in 3D at an invisible level object. PlayImpl obtains a cue and an
 * audio emitter together. Both are released on Deactivate, or on a reset while the object is
 * inactive or in edit mode. While an emitter is held, Update moves it with the object and
 * reapplies the 3D settings. With WaitForTrigger the cue is prepared but plays only when a trigger
 * sends Execute, and other trigger actions go to the standard adapter.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;

namespace Game
{
    [CreatorBrowsable]
    public class InvisibleSoundFX : InvisibleGameObject, ITriggerableObject
    {
        /// <summary>
        /// Adds Execute to the actions the standard adapter supports, because OnTrigger handles
        /// Execute itself.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public TriggerAction SupportedTriggerActions { get { return (new TriggerableGameObjectAdapter(this)).SupportedTriggerActions | TriggerAction.Execute; } }

        [Description("Assetname of SoundEffect to play.")]
        [ContentSerializer(Optional = true)]
        public HashString Sound { get; set; }

        [Description("Play the sound only, when it gets triggered by a Trigger object.")]
        [ContentSerializer(Optional = true)]
        public bool WaitForTrigger { get; set; }

        private Cue _cue;
        private AudioEmitter _audioEmitter;

        public InvisibleSoundFX()
        {
            this.EditorCaption = "SoundFX";
        }

        public override void Reset()
        {
            // stop an existing instance, if we are inactive or in edit mode (no restart initiated by a state transition)
            if (this.Active != true || this.World.Edit == true)
            {
                if (_cue != null)
                {
                    _cue.Stop(AudioStopOptions.AsAuthored);
                    _cue = null;
                }

                if (_audioEmitter != null)
                {
                    this.World.Sounds.RecycleEmitter(_audioEmitter);
                    _audioEmitter = null;
                }
            }

            // create the instance, if we are active
            if (this.Active == true && _cue == null)
            {
                this.PlayImpl(this.WaitForTrigger == false);
            }

            base.Reset();
        }

        private void PlayImpl(bool playNow)
        {
            // In edit mode no cue is created, so the object stays silent while editing.
            if (this.World.Edit == true)
            {
                return;
            }

            // a cue made before (at a reset, or by an earlier trigger) is stopped and its emitter recycled
            if (_audioEmitter != null)
            {
                // An emitter is only obtained together with a non-null cue, so _cue is not null
                // here.
                _cue.Stop(AudioStopOptions.AsAuthored);
                this.World.Sounds.RecycleEmitter(_audioEmitter);
                _audioEmitter = null;
            }

            _cue = this.World.Sounds.CreateInstance(this.Sound);

            // When no cue is returned, no emitter is taken and the object stays silent until the
            // next PlayImpl.
            if (_cue != null)
            {
                _audioEmitter = this.World.Sounds.ObtainEmitter();
                _cue.Apply3D(this.World.Sounds.Listener, _audioEmitter);
                if (playNow == true)
                {
                    _cue.Play();
                }
            }
        }

        public override void Activate()
        {
            base.Activate();

            // Every activation prepares a fresh cue and stops any previous one.
            this.PlayImpl(this.WaitForTrigger == false);
        }

        public override void Deactivate()
        {
            if (_cue != null && _cue.IsPlaying == true)
            {
                _cue.Stop(AudioStopOptions.AsAuthored);
            }

			// Both references are cleared even when the cue had already stopped, so the next
			// PlayImpl starts from nothing.
			if (_audioEmitter != null)
			{
				this.World.Sounds.RecycleEmitter(_audioEmitter);
			}
			
            _cue = null;
            _audioEmitter = null;

            base.Deactivate();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_audioEmitter != null)
            {
                AudioEmitterHelper.Update(_audioEmitter, this);
                _cue.Apply3D(this.World.Sounds.Listener, _audioEmitter);
            }
        }

        /// <summary>
        /// Only the authored settings are copied; each instance keeps its own cue and emitter.
        /// </summary>
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            InvisibleSoundFX invisibleSoundFX = dest as InvisibleSoundFX;

            if (invisibleSoundFX != null)
            {
                invisibleSoundFX.Sound = this.Sound;
                invisibleSoundFX.WaitForTrigger = this.WaitForTrigger;
            }
        }

        public bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // Execute always plays at once, whatever WaitForTrigger says, and restarts a cue that
            // is already playing; it reports the trigger as handled.
            if (args.Action == TriggerAction.Execute)
            {
                this.PlayImpl(true);
                return true;
            }
            else
            {
                var util = new TriggerableGameObjectAdapter(this);
                return util.OnTrigger(sender, args);
            }
        }
    }
}
