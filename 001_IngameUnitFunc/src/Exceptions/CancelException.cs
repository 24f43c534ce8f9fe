/*
 * Signals a cancellation with the Cancele response code, optionally wrapping a cause.
 */
using System;

namespace Exceptions
{
	public class CancelException : AppException
	{
		public CancelException(Exception _innerEx) : base(Types.ResponseCode.Cancele, _innerEx)
		{
		}
		public CancelException() : this(null)
		{
		}
	}
}
