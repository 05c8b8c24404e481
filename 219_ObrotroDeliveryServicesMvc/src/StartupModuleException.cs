using System;

namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// A startup module failed; the message names the phase, the inner exception the cause.
    /// </summary>
    public class StartupModuleException : Exception
    {
        public StartupModuleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
