using System;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Exceptions
{
    /// <summary>
    /// This exception is thrown when a specfic user is present in multiple Active directory domains.
    /// </summary>
    [Serializable]
    public sealed class UserInMultipleDomainsException : Exception
    {
        /// <summary>
        /// Constructs a UserInMultipleDomainsException
        /// </summary>
        public UserInMultipleDomainsException() : this(string.Empty)
        {
        }

        /// <summary>
        /// Builds the exception with the caller's message; the parameterless constructor passes an
        /// empty one.
        /// </summary>
        public UserInMultipleDomainsException(string message) : base(message)
        {
        }
    }
}
