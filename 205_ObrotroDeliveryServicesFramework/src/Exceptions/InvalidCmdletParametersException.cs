using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Excpetion to indicate that there are invalid parameters due to a conflict in a conlests of a cmdlet
    /// </summary>
    [Serializable]
    public class InvalidCmdletParametersException : Exception
    {
        private const string PARAMS_NAME_KEY = "ParametersKey";

        public string[] Parameters
        {
            get { return Data[PARAMS_NAME_KEY] as string[]; }
            set { Data[PARAMS_NAME_KEY] = value; }
        }

        /// <summary>
        /// The message is used as given, and the parameter names go into Data.
        /// </summary>
        public InvalidCmdletParametersException(string localisedmessage, IEnumerable<string> parameters) : base(localisedmessage)
        {
            // Copied into a new array, so later changes to the caller's sequence do not show here.
            // A null sequence makes the List constructor throw.
            Parameters = new List<string>(parameters).ToArray();
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected InvalidCmdletParametersException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
        : base(info, context)
        {
        }

        public InvalidCmdletParametersException()
        { }

        public InvalidCmdletParametersException(string message) : base(message)
        {
        }

        public InvalidCmdletParametersException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
