/*
 * Holds the configuration for one player state: the sound cues, animation frame names, loop modes
 * and vibration effects used on activation, while updating and on deactivation, plus the point
 * where bullets come out. Instances are filled in either by the XNA content pipeline or by code.
 * Both constructors go through Construct, so the defaults are the same either way. The Owner link
 * can only be supplied through a constructor and is kept out of serialized content and out of the
 * property grid.
 */
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;
using Protein.CustomUITypeEditors;

namespace Game
{
  [Browsable(true)]
  public class PlayerStateDef
  {
    [DescriptionAttribute(@"Gets/sets a sound effect that gets triggered, when the state is activated. You must specify the XACT Cue name.")]
    [ContentSerializer(Optional = true)]
    public HashString ActivateSound { get; set; }

    [DescriptionAttribute(@"Gets/sets whether to loop ActivateSound. You must set the Cue in XACT to Loop and this property as well.")]
    [ContentSerializer(Optional = true)]
    public bool ActivateSoundLoop { get; set; }

    [DescriptionAttribute(@"Gets/sets a sound effect that gets triggered, when the state is activated. You must specify the XACT Cue name.")]
    [ContentSerializer(Optional = true)]
    public HashString ActivateSound2 { get; set; }

    [DescriptionAttribute(@"Gets/sets whether to loop ActivateSound. You must set the Cue in XACT to Loop and this property as well.")]
    [ContentSerializer(Optional = true)]
    public bool ActivateSound2Loop { get; set; }

    /// <summary>
    /// Unlike the sound and vibration properties, this one and the loop modes have no Optional
    /// flag, so the content pipeline expects them to be present in serialized data.
    /// </summary>
    [DescriptionAttribute(@"Gets/sets a FrameName to play, when the state is activated.")]
    public HashString ActivateGraphic { get; set; }

    [DescriptionAttribute(@"Gets/sets how to loop ActivateGraphic")]
    public SpriteAnimationLoop ActivateLoop { get; set; }

    [DescriptionAttribute(@"Gets/sets a vibration effect that gets triggered, when the state is activated.")]
    [ContentSerializer(Optional = true)]
    public HashString ActivateVibration { get; set; }

    [DescriptionAttribute(@"Gets/sets a sound effect that gets triggered, when the state is deactivated. You must specify the XACT Cue name.")]
    [ContentSerializer(Optional = true)]
    public HashString DeactivateSound { get; set; }

    [DescriptionAttribute(@"Gets/sets a FrameName to play, as long as the state gets updated.")]
    public HashString UpdateGraphic { get; set; }

    [DescriptionAttribute(@"Gets/sets a vibration effect that gets triggered, when the state is deactivated.")]
    [ContentSerializer(Optional = true)]
    public HashString DeactivateVibration { get; set; }

    [DescriptionAttribute(@"Gets/sets how to loop UpdateGraphic")]
    public SpriteAnimationLoop UpdateLoop { get; set; }

    [DescriptionAttribute(@"Gets/sets an offset that specifies where bullets come out.")]
    [ContentSerializer(Optional = true)]
    public Vector2 MuzzleOffset { get; set; }

    [ContentSerializerIgnore]
    [Browsable(false)]
    public Player Owner { get; private set; }

    public PlayerStateDef()
    {
      Construct(null);
    }

    public PlayerStateDef(Player owner)
    {
      Construct(owner);
    }

    /// <summary>
    /// Stores the owner and fills in the defaults, so by default the activation animation plays a
    /// single time and the update animation cycles.
    /// </summary>
    private void Construct(Player owner)
    {
      this.Owner = owner;
      this.ActivateSound = HashString.Empty;
      this.ActivateGraphic = HashString.Empty;
      this.ActivateLoop = SpriteAnimationLoop.Once;
      this.DeactivateSound = HashString.Empty;
      this.UpdateGraphic = HashString.Empty;
      this.UpdateLoop = SpriteAnimationLoop.Repeat;
      // The default spawn point is 48 units along negative Y from the player's origin, with no
      // horizontal shift.
      this.MuzzleOffset = new Vector2(0, -48);
    }

    public override string ToString()
    {
      // Joins eight of the values into one comma-separated line, in the order of the arguments
      // below.
      return string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}", ActivateSound, ActivateGraphic, ActivateLoop, DeactivateSound, UpdateGraphic, UpdateLoop, ActivateVibration, DeactivateVibration);
    }
  }
}
