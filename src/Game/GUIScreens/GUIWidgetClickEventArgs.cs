using Protein;

namespace Game
{
	/// <summary>
	/// Arguments of a widget push. A handler may change the group the push leads to.
	/// </summary>
	public struct GUIWidgetClickEventArgs
	{
		/// <summary>
		/// Group to show after the push ("$(back)" returns to the previous group); empty for none.
		/// </summary>
		public HashString TargetGroup { get; set; }
	}
}
