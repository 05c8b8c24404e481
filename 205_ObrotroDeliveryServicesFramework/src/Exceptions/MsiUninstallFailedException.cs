/*
 * Exception raised when removing an MSI fails, following the same pattern as the install-failure
 * exception but with uninstall resource formats. The file name and exit code live in
 * Exception.Data. Message chooses between a caller-supplied message, a format with file and code
 * once ErrorCode is set, and a format with the file alone.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class MsiUninstallFailedException : Exception
    {
        private readonly bool useBaseMessage;
        /// <summary>
        /// Raised by the ErrorCode setter; it stays false if ErrorCode is never assigned, which
        /// selects the file-only format.
        /// </summary>
        private bool useErrorCode;

        private const string FileKey = "MsiFile";
        private const string ErrorKey = "ErrorCode";
 
        public string MsiFile
        {
            get { return Data[FileKey] as string; }
            set { Data[FileKey] = value; }
        }

        public string ErrorCode
        {
            get { return Data[ErrorKey] as string; }
            set
            {
                Data[ErrorKey] = value;
                useErrorCode = true;
            }
        }

        // For serialization
// ReSharper disable UnusedMember.Local
        protected MsiUninstallFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
// ReSharper restore UnusedMember.Local
        {
        }

        public MsiUninstallFailedException()
        { }

        public MsiUninstallFailedException(string message) : base(message)
        {
            useBaseMessage = true;
        }

        public MsiUninstallFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
            useBaseMessage = true;
        }
        public override string Message
        {
            get
            {
                // A message given to a constructor takes precedence over the stored file name and
                // code.
                if (useBaseMessage)
                {
                    return base.Message;
                }

                if (useErrorCode)
                {
                    // InstallMsiStep.RollBack sets both MsiFile and ErrorCode, the latter to the
                    // msiexec exit code, so its instances take this branch.
                    return string.Format(FrameworkStepsResources.MsiUninstallFailedWithCodeExceptionFormat, MsiFile, ErrorCode);
                }
                return string.Format(FrameworkStepsResources.MsiUninstallFailedExceptionFormat, MsiFile);
            }
        }
    }
}
