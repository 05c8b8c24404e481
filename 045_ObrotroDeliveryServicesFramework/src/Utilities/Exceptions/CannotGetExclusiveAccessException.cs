/*
 * Exception raised when exclusive access cannot be obtained. It carries an optional file name and
 * folder name, kept in the base Exception's Data dictionary under "FileName" and "FolderName"
 * instead of in fields.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Utilities.Exceptions
{
    [Serializable]
    public class CannotGetExclusiveAccessException : Exception
    {
        const string FileNameKey = "FileName";
        const string FolderNameKey = "FolderName";

        public string FileName
        {
            // Returns null when no name was set or the stored entry is not a string.
            get { return Data[FileNameKey] as string; }
            set { Data[FileNameKey] = value; }
        }

        public string FolderName
        {
            get { return Data[FolderNameKey] as string; }
            set { Data[FolderNameKey] = value; }
        }

        /// <summary>
        /// Serialization constructor; the names need no extra handling because they live in Data,
        /// which the base Exception serializes.
        /// </summary>
        protected CannotGetExclusiveAccessException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }

        public CannotGetExclusiveAccessException() 
        {
        }

        public CannotGetExclusiveAccessException(string message)
            : base(message)
        {
        }

        public CannotGetExclusiveAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
