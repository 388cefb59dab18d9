/*
 * Content reader that adds a conveyer's speed, stored as a single float after the shared elevator
 * data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	public class ConveyerReader : ContentTypeReader<Conveyer>
	{
		protected override Conveyer Read(ContentReader input, Conveyer existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new Conveyer();
			}
			// Base elevator data comes first, so the Speed float is the final value of the asset.
			input.ReadRawObject<ElevatorBase>(existingInstance);

			existingInstance.Speed = input.ReadSingle();
			
			return existingInstance;
		}
	}
}
