/*
 * Defines the library's exception type with the three usual constructors, each passing its
 * arguments to Exception.
 */
using System;

namespace Obrotro.SmartChecks.Core
{
	public class GenericSmartChecksException : Exception
	{
		public GenericSmartChecksException()
		{
		}

		public GenericSmartChecksException(string message)
			: base(message)
		{
		}

		public GenericSmartChecksException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
