/*
 * Wraps a caller-supplied callback as an interaction property under the PlayerGroundPound ability
 * id. Its Context holds no data, so the call itself is the only signal. The property registers
 * with its owner on construction.
 */
using System;
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Graphics;
using Protein.ComponentModel;

namespace Game
{
    public class PlayerGroundPoundInteractionProperty : InteractionProperty
    {
        public Delegate Execute;

        public PlayerGroundPoundInteractionProperty(InteractionObject owner, Delegate theDelegate) : base(owner)
        {
            Execute = theDelegate;
            // Registers with the owner immediately, so lookups by this id succeed right after
            // construction.
            owner.AddProperty(this, true);
        }

        public override ulong GetId()
        {
            return InteractionAbility.PlayerGroundPound;
        }

        public struct Context
        {
            /// <summary>
            /// Nothing to clear, since the context has no fields, but callers can still reset it
            /// the same way as other property contexts.
            /// </summary>
            public void Reset()
            {
            }
        }

        public delegate void Delegate(InteractionObject sender, ref Context context);
    }
}
