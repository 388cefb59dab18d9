/*
 * Collects the game objects of this group's layer that lie fully inside the group's editor bounds.
 * Candidates are fetched by the layer's transformed bounds and then filtered by exact containment.
 */
using System.Collections.Generic;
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
    [CreatorBrowsable]
    public partial class GameObjectGroup : InvisibleGameObject, IGameObjectGroup
    {
        public GameObjectGroup()
        {
            EditorCaption = "Group";
        }

        public int GetEnclosed(List<MapLayerEntry<GameObject>> dest)
        {
            // Entries already in dest are kept. Only the ones appended from here on are filtered
            // and counted.
            int offset = dest.Count;

            MapLayer layer = World.Map[LayerId];
            // A disabled layer adds nothing, so the method returns 0.
            if (layer.Enabled)
            {
                // Get all objects from the layer in this group bounds.
                layer.GetItems(dest, null, layer.GetTransformedBounds(EditorBounds));

                // Remove all objects that is not within bounds of this group.
                for (int i = dest.Count - 1; i >= offset; i--)
                {
                    GameObject gameObject = dest[i].Owner;
                    RectangleF intersection = RectangleF.Empty;
                    bool result = RectangleF.Intersection(ref intersection, EditorBounds, gameObject.EditorBounds);

                    // Keeps an object only if it lies entirely inside the group, meaning the
                    // overlap equals its own bounds. With the group spanning x 0–100 and an object
                    // spanning 90–110, the overlap is 90–100, so the object is removed.
                    if (!result || intersection != gameObject.EditorBounds)
                    {
                        dest.RemoveAt(i);
                    }
                }
            }

            // The number of entries this call added, not the total size of dest.
            return dest.Count - offset;
        }
    }
}
