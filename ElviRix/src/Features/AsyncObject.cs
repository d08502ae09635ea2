using System;

namespace ElviRix.Features
{
	/// <summary>
	/// Base class for all functions that support a Begin-End model design .
	/// </summary>
	public abstract class AsyncObject
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the AsyncObject class.
		/// </summary>
		protected AsyncObject()
		{
			// Every async object starts in Start; Achievement.Award depends on this state to allow
			// the first submission.
			this.ProcessStates = AsyncProcessStates.Start;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets ProcessStates.
		/// </summary>
		public AsyncProcessStates ProcessStates { get; set; }
        #endregion

        #region Internal member functions
        /// <summary>
        /// Default operation when completed.
        /// </summary>
        /// <param name="EventArgs"></param>
        internal virtual void OnProcessCompleted(AsyncEventArgs EventArgs)
		{
			// Success depends only on ReturnValue, which compares ErrorCode with SUCCESS; every
			// other code maps to Failed.
			if (EventArgs.Result.ReturnValue)
			{
				ProcessStates = AsyncProcessStates.Success;
			}
			else
			{
				ProcessStates = AsyncProcessStates.Failed;
			}
            return;
        }
		#endregion
	}
}
