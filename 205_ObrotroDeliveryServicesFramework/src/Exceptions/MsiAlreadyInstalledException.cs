/*
 * Exception raised when an MSI is already present. It carries the file name in Exception.Data and
 * builds its text on demand. The parameterless constructor, with an object initializer that sets
 * MsiFile, gives a message formatted from a resource string. Constructors that take a message
 * report that text unchanged.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class MsiAlreadyInstalledException : Exception
    {
        /// <summary>
        /// True only when a caller-supplied message exists; Message then returns that text and
        /// ignores MsiFile.
        /// </summary>
        private readonly bool useBaseMessage;        

        private const string FileKey = "MsiFile";
 
        public string MsiFile
        {
            get { return Data[FileKey] as string; }
            set { Data[FileKey] = value; }
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected MsiAlreadyInstalledException(SerializationInfo info, StreamingContext context) : base(info, context)
            // ReSharper restore UnusedMember.Local
        {
        }

        public MsiAlreadyInstalledException()
        { }

        public MsiAlreadyInstalledException(string message) : base(message)
        {
            useBaseMessage = true;
        }

        public MsiAlreadyInstalledException(string message, Exception innerException)
            : base(message, innerException)
        {
            useBaseMessage = true;
        }
        public override string Message
        {
            get
            {
                if (useBaseMessage)
                {
                    return base.Message;
                }
               
                // MsiFile is read when Message is called, so setting it after construction still
                // changes the text; a null file name formats as empty.
                return string.Format(FrameworkStepsResources.MsiAlreadyInstalledExceptionFormat, MsiFile);
            }
        }
    }
}
