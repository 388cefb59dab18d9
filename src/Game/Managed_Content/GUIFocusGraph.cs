using Microsoft.Xna.Framework.Content;

using Protein;

namespace Game
{
	/// <summary>
	/// Navigation links of a widget: the widgets the focus moves to with the pad and the group a push opens.
	/// </summary>
	public struct GUIFocusGraph
	{
		/// <summary>Widget focused when moving up.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Up { get; set; }

		/// <summary>Widget focused when moving down.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Down { get; set; }

		/// <summary>Widget focused when moving left.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Left { get; set; }

		/// <summary>Widget focused when moving right.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Right { get; set; }

		/// <summary>Group shown when the widget is pushed.</summary>
		[ContentSerializer(Optional = true)]
		public HashString TargetGroup { get; set; }

		/// <summary>
		/// True if the widget is linked to a neighbour, i.e. it is reached by moving the focus.
		/// </summary>
		[ContentSerializerIgnore]
		public bool HasLink
		{
			get
			{
				return !HashString.IsNullOrEmpty(Up) || !HashString.IsNullOrEmpty(Down) ||
					!HashString.IsNullOrEmpty(Left) || !HashString.IsNullOrEmpty(Right);
			}
		}

		/// <summary>
		/// Removes all links.
		/// </summary>
		public void Clear()
		{
			Up = HashString.Empty;
			Down = HashString.Empty;
			Left = HashString.Empty;
			Right = HashString.Empty;
			TargetGroup = HashString.Empty;
		}
	}
}
