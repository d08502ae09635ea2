using System;

namespace ElviRix.Features
{
	/// <summary>
	/// GameCategory.
	/// </summary>
	public class GameCategory
	{
		#region Properties
		/// <summary>
		/// Gets or sets ID.
		/// </summary>
		public long ID { get; set; }

		/// <summary>
		/// Gets or sets game category name.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets category's description.
		/// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Gets or sets category type.
        /// </summary>
        public GameCategoryType Type { get; set; }
        #endregion
    }
}
