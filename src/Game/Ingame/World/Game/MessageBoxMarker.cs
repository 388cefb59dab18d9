#region Using Directives

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Diagnostics;
using Protein.Graphics;
using Protein.Graphics.EditorSymbols;
using Protein.InteractionListener;
using Protein.InteractionProperties;
using Protein.TweenFunctions;

#endregion

namespace Game
{
    /// <summary>
    /// A triggerable marker that hands all trigger handling to TriggerableGameObjectAdapter. In
    /// game it only exists in story mode.
    /// </summary>
    [CreatorBrowsable]
    public class MessageBoxMarker : DrawableGameObject, ITriggerableObject
    {
        /// <summary>
        /// Checks if the test mode is in a state that allows showing this type of messages
        /// </summary>
        private IGameStatisticService _statisticService;

        /// <summary>
        /// Trigger actions supported by the triggerable adapter.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable( false )]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                // A fresh adapter is built for each query. The marker keeps no adapter state
                // between calls.
                var adapter = new TriggerableGameObjectAdapter( this );
                return adapter.SupportedTriggerActions;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Get the reference to the statistics service
            _statisticService = (IGameStatisticService)Game.Services.GetService( typeof( IGameStatisticService ) );
        }

        /// <summary>
        /// Resets the state of the marker to its default values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Remove this instance if it isn't in the right game mode
            if ( !World.Edit && _statisticService != null && !_statisticService.GameStatistic.Contains( GameModeFlags.Story ) )
            {
                Terminated = true;
            }
        } 

        /// <summary>
        /// Called when the object is triggered.
        /// </summary>
        /// <param name="sender">The object that triggered this object's state listeners.</param>
        /// <param name="args">The trigger object's state.</param>
        /// <returns>Trigger success</returns>
        public virtual bool OnTrigger( GameObject sender, TriggerEventArgs args )
        {
            // A new adapter is created for each trigger, so any state the adapter holds lasts only
            // for this call.
            TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter( this );
            return adapter.OnTrigger( sender, args );
        }

    }
}
