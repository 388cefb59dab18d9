/*
 * Holds a file name, defaulting to "n/a", and the game part it belongs to.
 */
using Protein;


namespace Game
{
  public class LoaderData
  {
    public enum GamePart
    {
      Unknown,
      Boot,
      Menu,
      Ingame,
      /// <summary>
      /// These aliases share the numeric values of Menu and Ingame.
      /// </summary>
      SuccessMenu = Menu,
      IngameLevel = Ingame,
    }

    public HashString FileName = "n/a";
    public GamePart Part;
  }
}
