/*
 * Exception for a directory that already exists; it keeps the directory name in the Data
 * dictionary and builds its message from that name when one is present.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents a problem where the directory already exists
    /// </summary>
	[Serializable]
	public class DirectoryAlreadyExistsException : System.Exception
	{
	    private const string FOLDER_NAME_KEY = "ExistingFolder";

        public string DirectoryName
        {
            get { return Data[FOLDER_NAME_KEY] as string; }
            set { Data[FOLDER_NAME_KEY] = value; }
        }

        #region Serialization Constructors
        protected DirectoryAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
		public DirectoryAlreadyExistsException() { }
		public DirectoryAlreadyExistsException(string message) : base(message) { }
		public DirectoryAlreadyExistsException(string message, System.Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Whenever DirectoryName is non-empty, the message is formatted from the resource string
        /// and replaces any message passed to a constructor; with a null or empty name, or a
        /// non-string value under the key, the constructor's message is returned.
        /// </summary>
        public override string Message
        {
            get
            {
                string folderName = DirectoryName;
                if (!string.IsNullOrEmpty(folderName))
                {
                    return string.Format(Resources.DirectoryAlreadyExistsErrorFormat, DirectoryName);
                }

                return base.Message;
            }
        }
        #endregion
    }
}
