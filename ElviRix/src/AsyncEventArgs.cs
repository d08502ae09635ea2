using System;
using ElviRix.Features;

namespace ElviRix
{
	/// <summary>
	/// Event argument class for async method call.
	/// </summary>
	public class AsyncEventArgs : EventArgs
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the AsyncEventArgs class.
		/// </summary>
		/// <param name="result"></param>
		public AsyncEventArgs(AsyncProcessResult result)
		{
			// Result is stored as given; a null result makes later reads of Result.ReturnValue
			// throw.
			this.Result = result;
		}

		#endregion

		/// <summary>
		/// Gets or sets operation result.
		/// </summary>
		public AsyncProcessResult Result { get; set; }
	}
}
