using System;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Common
{
    /// <summary>
    /// Represents a possible authentication method.
    /// </summary>
    [Serializable]
    public class AuthenticationMethod
    {
        /// <summary>
        /// Neither property is set by this class, so both stay null until assigned.
        /// </summary>
        public string name { get; set; }
        public string description { get; set; }
    }
}
