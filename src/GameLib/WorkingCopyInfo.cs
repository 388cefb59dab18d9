namespace Game {
	/// <summary>
	///  Revision of the working copy the game was built from, read from the "version" asset
	/// </summary>
	public sealed class WorkingCopyInfo {
		/// <summary>
		///  Revision number
		/// </summary>
		public int Revision {
			get;
			set;
		}
	}
}
