/*
 * Exception about overwriting a file, carrying the source and target paths as strings in the Data
 * dictionary under two separate keys.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
	[Serializable]
	public class FileOverwriteException : System.Exception
	{
        private const string SOURCE_KEY = "SourceFile";
        private const string TARGET_KEY = "TargetFile";

        public string SourceFile
		{
			// Each getter yields null until its setter has been called, so either path may be
			// absent when the exception is caught.
			get { return Data[SOURCE_KEY] as string; }
			set { Data[SOURCE_KEY] = value; }
        }

        public string TargetFile
		{
            get { return Data[TARGET_KEY] as string; }
            set { Data[TARGET_KEY] = value; }
		}

		#region Serialization Constructors
		protected FileOverwriteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion

		#region Constructors
		public FileOverwriteException() {}
		public FileOverwriteException(string message) : base(message) { }
		public FileOverwriteException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion
    }
}
