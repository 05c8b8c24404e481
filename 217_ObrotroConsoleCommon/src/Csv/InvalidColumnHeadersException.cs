using System;
using System.Runtime.Serialization;

namespace Obrotro.Console.Common.Csv
{
	/// <summary>
	/// An exception that indicates the column headers do not match those of the <see cref="CsvTable"/>
	/// </summary>
    [Serializable]
	public class InvalidColumnHeadersException : Exception
	{
		/// <summary>
		/// Constructs a class for serilaization
		/// </summary>
		public InvalidColumnHeadersException()
		{
		}

		/// <summary>
		/// Creates an instance of this object with the provided <paramref name="message"/>
		/// </summary>
		/// <param name="message">The message to set the error to</param>
		public InvalidColumnHeadersException(string message) : base(message)
		{
		}

		/// <summary>
		/// Creates an instance of this object with the provided <paramref name="message"/> to report the error as,
		/// and the inner exception as the <paramref name="inner"/> parameter
		/// </summary>
		/// <param name="message">The message to set the error to</param>
		/// <param name="inner">The <see cref="Exception"/> that is the cause of this one</param>
		public InvalidColumnHeadersException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Constructs a class with the required serialization parameters
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/></param>
		/// <param name="context">The <see cref="StreamingContext"/></param>
		protected InvalidColumnHeadersException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

	}
}
