using System;
using System.Runtime.Serialization;

namespace Obrotro.Console.Common.Csv
{
	/// <summary>
	/// An exception indicating that a table already contains the row being added
	/// </summary>
    [Serializable]
	public class DuplicateRowException : Exception
	{
		/// <summary>
		/// Constructs a class for serilaization
		/// </summary>
		public DuplicateRowException()
		{
		}

		/// <summary>
		/// Creates an instance of this object with the provided <paramref name="message"/>
		/// </summary>
		/// <param name="message">The message to set the error to</param>
		public DuplicateRowException(string message) : base(message)
		{
		}

		/// <summary>
		/// Creates an instance of this object with the provided <paramref name="message"/> and
		/// <paramref name="inner"/> exception to set as this exceptions InnerException value
		/// </summary>
		/// <param name="message">The message to set the error to</param>
		/// <param name="inner">The <see cref="Exception"/> that is the cause of this one</param>
		public DuplicateRowException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Constructs a class with the required serialization parameters
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/></param>
		/// <param name="context">The <see cref="StreamingContext"/></param>
		protected DuplicateRowException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
