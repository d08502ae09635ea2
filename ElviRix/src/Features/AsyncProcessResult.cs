using System;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// Describes the return status of a method or parameter call.
	/// </summary>
	public class AsyncProcessResult
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether the operation success.
		/// </summary>
		public virtual bool ReturnValue
		{
			get
			{
				// Success is decided solely by ErrorCode; ErrorMessage and InnerException do not
				// affect it.
				return this.ErrorCode == (int)ElviRix.Service.ErrorCode.SUCCESS;
			}
		}

		/// <summary>
		/// Gets or sets operation error code.
		/// </summary>
		public virtual int ErrorCode { get; set; }

		/// <summary>
		/// Gets or sets error message.
		/// </summary>
		public virtual string ErrorMessage { get; set; }

		/// <summary>
		/// Gets or sets inner exception when method failure.
		/// </summary>
		public virtual Exception InnerException { get; set; }

		/// <summary>
		/// Gets or sets the operation result log level.
		/// </summary>
		public virtual string Level { get; set; }

		/// <summary>
		/// Gets or sets Result.Tag.
		/// </summary>
		public virtual object Tag { get; set; }
		#endregion

		/// <summary>
		/// Lazily created shared instance; its setters are public, so a change made through
		/// SuccessResult affects every later caller.
		/// </summary>
		private static AsyncProcessResult m_SuccessResult;

		/// <summary>
		/// Gets Success object.
		/// </summary>
		public static AsyncProcessResult SuccessResult
		{
			get
			{
				// The null check is not synchronized, so concurrent first reads may each build an
				// instance; the last one written is kept.
				if (m_SuccessResult == null)
				{
					m_SuccessResult = new AsyncProcessResult();
					m_SuccessResult.ErrorMessage = "";
					m_SuccessResult.ErrorCode = (int)ElviRix.Service.ErrorCode.SUCCESS;
					m_SuccessResult.InnerException = null;
				}
				return m_SuccessResult;
			}
		}
	}
}
