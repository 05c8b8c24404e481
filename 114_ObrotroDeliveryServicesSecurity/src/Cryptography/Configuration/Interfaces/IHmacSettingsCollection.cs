namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// HMAC settings keyed by the name of their use.
    /// </summary>
    public interface IHmacSettingsCollection : IDictionary<string, IHmacSettings>
    {
    }
}
