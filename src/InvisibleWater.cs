using Protein;
using Protein.Attributes;

namespace Game
{
	/// <summary>
	/// An invisible area of water: the Player swims inside its hit box.
	/// InvisibleWaterReplacer turns it into a water interaction when the level loads.
	/// </summary>
	[GameObject("InvisibleWater")]
	public class InvisibleWater : InvisibleGameObject
	{
	}
}
