/*
 * Content reader that adds an elevator's trail, trail mode and two waiting flags after the shared
 * elevator data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	public class ElevatorReader : ContentTypeReader<Elevator>
	{
		protected override Elevator Read(ContentReader input, Elevator existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new Elevator();
			}
			input.ReadRawObject<ElevatorBase>(existingInstance);

			// Unlike the in-place reads, this reads a fresh Trail object with its own type header
			// and replaces the field.
			existingInstance.Trail = input.ReadObject<Trail>();
			existingInstance.TrailMode = (TrailMode)input.ReadInt32();
			// The two flags follow the trail mode in a fixed order: first waiting for the player,
			// then waiting for a trigger.
			existingInstance.WaitForPlayer = input.ReadBoolean();
			existingInstance.WaitForTrigger = input.ReadBoolean();
			
			return existingInstance;
		}
	}
}
