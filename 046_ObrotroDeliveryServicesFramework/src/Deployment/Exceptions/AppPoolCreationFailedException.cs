using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Exceptions
{
	/// <summary>
	/// Exception thrown in the case when an error occurs creating a new app pool
	/// </summary>
	[Serializable]
    public class AppPoolCreationFailedException : Exception
    {
		/// <summary>
		/// Constant for capturing the name of the app pool that could not be created
		/// </summary>
		private const string APP_POOL_KEY = "AppPoolName";

		/// <summary>
		/// Gets/Sets the name of the app pool that could not be created
		/// </summary>
		public string AppPoolName
		{
			// Reading through Data with as yields null when no name was set, as with the other
			// constructors, or when the entry holds a non-string.
			get { return Data[APP_POOL_KEY] as string; }
			// Keeping the name in Data lets base Exception serialization carry it, so the
			// serialization constructor restores it unaided. Writing Data["AppPoolName"] elsewhere
			// changes this property.
			set { Data[APP_POOL_KEY] = value; }
		}

		/// <summary>
		/// Overload Constructor so that the caller can specify the app pool that could not be created when throwing this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="appPool">Name of the app pool that could not be created</param>
		public AppPoolCreationFailedException(String message, string appPool)
			: base(message)
		{
			// Only this constructor records the pool name.
			AppPoolName = appPool;
		}

		/// <summary>
		/// Serialization Constructor
		/// </summary>
		/// <param name="info">Serialization information</param>
		/// <param name="context">Streaming context</param>
		protected AppPoolCreationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Default Constructor
		/// </summary>
		public AppPoolCreationFailedException() {}

		/// <summary>
		/// Overload Constructor to specify the message of this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		public AppPoolCreationFailedException(String message) : base(message) {}

		/// <summary>
		/// InnerException Contructor so that the caller can wrap another exception with this exception
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception to wrap</param>
		public AppPoolCreationFailedException(String message, Exception innerException) : base(message, innerException) {}
    }
}
