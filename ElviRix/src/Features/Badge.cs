using System;

namespace ElviRix.Features
{
	/// <summary>
	/// Game Badge on one game level.
	/// </summary>
	public class Badge
	{
		#region Properties

		/// <summary>
		/// Gets or sets Badge's name.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets Badge's description.
		/// </summary>
		public String Description { get; set; }

		/// <summary>
		/// Gets or sets image URL of this badge.
		/// </summary>
		public String ImageUrl { get; set; }
		#endregion
	}
}
