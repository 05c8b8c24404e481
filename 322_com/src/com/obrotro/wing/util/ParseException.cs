using System;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// Exception that indicates a problem when parsing something.
	/// </summary>
	public class ParseException : System.Exception
	{
		/// <summary>
		/// ctor
		/// </summary>
		public ParseException()
		{
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="message"></param>
		public ParseException(string message)
			:base(message)
		{
		}
	}
}
