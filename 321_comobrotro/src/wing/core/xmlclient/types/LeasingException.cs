using System;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Thrown when there is a problem with an XMLService farm.
    /// </summary>
    public class LeasingException : Exception
    {
        /// <summary>
        /// The farm name also serves as the exception message.
        /// </summary>
        public LeasingException(string farmName) : base(farmName)
        {
            FarmName = farmName;
        }

        /// <summary>
        /// The name of the farm concerned.
        /// </summary>
        public string FarmName { get; private set; }
    }
}
