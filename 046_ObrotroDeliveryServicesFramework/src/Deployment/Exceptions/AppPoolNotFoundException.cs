using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Exceptions
{
	/// <summary>
	/// Exception thrown in the case when an app pool cannot be found
	/// </summary>
	[Serializable]
    public class AppPoolNotFoundException : Exception
    {
		/// <summary>
		/// Constant for capturing the name of the app pool that does not exist
		/// </summary>
		private const string APP_POOL_KEY = "AppPoolName";

		/// <summary>
		/// Gets/Sets the name of the app pool that does not exist
		/// </summary>
		public string AppPoolName
		{
			// Returns null if the name was never set, as the other constructors leave it, or if
			// the entry is not a string.
			get { return Data[APP_POOL_KEY] as string; }
			// Stored in Data so base Exception serialization carries it and the serialization
			// constructor needs no extra state. Writing Data["AppPoolName"] elsewhere changes this
			// property.
			set { Data[APP_POOL_KEY] = value; }
		}

		/// <summary>
		/// Overload Constructor so that the caller can specify the app pool that was not found when throwing this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="appPool">Name of the app pool that was not found</param>
		public AppPoolNotFoundException(String message, string appPool) : base(message)
		{
			// Only this constructor records the pool name.
			AppPoolName = appPool;
		}

		/// <summary>
		/// Serialization Constructor
		/// </summary>
		/// <param name="info">Serialization information</param>
		/// <param name="context">Streaming context</param>
		protected AppPoolNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Default Constructor
		/// </summary>
		public AppPoolNotFoundException() {}

		/// <summary>
		/// Overload Constructor to specify the message of this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		public AppPoolNotFoundException(String message) : base(message) {}

		/// <summary>
		/// InnerException Contructor so that the caller can wrap another exception with this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception to wrap</param>
		public AppPoolNotFoundException(String message, Exception innerException) : base(message, innerException) {}
    }
}
