/*
 * Serializable API error payload with a readable ToString; ErrorResponse is valid only when an
 * error object was deserialized into it.
 */
using System;

namespace Rapi
{
	[Serializable]
	public class Error
	{
		public const string TYPE_UNAUTHORIZED = "UNAUTHORIZED";

		public string type;
		public string message;
		public string status;

		public override string ToString()
		{
			return string.Format("[Error type={0} message={1} status={2}]", type, message, status);
		}
	}

	[Serializable]
	public class ErrorResponse
	{
		public Error error;

		public bool valid {
			get { return error != null; }
		}
	}
}
