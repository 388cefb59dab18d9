/*
 * Accepts map layer entries owned by a GUIGroup; Begin has nothing to reset.
 */
using Protein;

namespace Game
{
  public class GUIGroupMatchValidator : IMatchValidator<MapLayerEntry<GameObject>>
  {
    public override void Begin() { }

    public override bool IsMatch(MapLayerEntry<GameObject> item) 
    { 
      return item.Owner is GUIGroup; 
    }
  }
}
