/*
 * Narrows the inherited UID match to GUIGroup owners; other owners fail before the base check
 * runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Design;
using Protein;

namespace Game
{
  internal class GUIGroupUIDMatchValidator : GameObjectUIDMatchValidator
  {
    public override bool IsMatch(MapLayerEntry<GameObject> item)
    {
      var gameObject = item.Owner as GUIGroup;
      return gameObject != null && base.IsMatch(item);
    }
  }
}
