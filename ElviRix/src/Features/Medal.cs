using System;

namespace ElviRix.Features
{
	/// <summary>
	/// Medal info represent an achievement in a game.
	/// </summary>
	public class Medal
	{
        #region Properties

        /// <summary>
        /// Gets achievement name.
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets member id.
        /// </summary>
        public String MemberId { get; internal set; }

        /// <summary>
        /// Gets Medal point.
        /// </summary>
        public Int32 Points { get; internal set; }

		/// <summary>
		/// Gets image url.
		/// </summary>
		public String ImageUrl { get; internal set; }

		/// <summary>
		/// Gets description.
		/// </summary>
		public String Description { get; internal set; }

		/// <summary>
		/// Gets date and time when obtain Medal.
		/// </summary>
		public DateTime ObtainedTime { get; internal set; }

		/// <summary>
		/// Gets series name.
		/// </summary>
		public String SeriesName { get; internal set; }

		/// <summary>
		/// Gets level.
		/// </summary>
		public int Level { get; internal set; }
		#endregion
	}
}
