namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using System.Collections.Generic;
    using Interfaces;

    /// <summary>
    /// A HMAC key.
    /// </summary>
    public class HmacSettingsBase : IHmacSettings
    {
        public string Key { get; set; }
    }

    /// <summary>
    /// HMAC settings keyed by the name of their use.
    /// </summary>
    public class HmacSettingsCollectionBase : Dictionary<string, IHmacSettings>, IHmacSettingsCollection
    {
    }
}
