/*
 * Holds a service's enable flag, identifiers, key and URL list, and copies them through one Clone
 * that both explicit interface Clone methods reuse.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Collections.Generic;

namespace Obrotro.StoreFront.Cloud.Authorization.Model
{
    public class ServiceSettings : IStoreSettingsObject, IConfigObject, IAuthenticationSettingsObject
    {
        public bool Enabled { get; set; }

        public string InstanceId { get; set; }

        public string PrivateKey { get; set; }

        public string ServiceName { get; set; }

        public List<string> ServiceUrls { get; set; }

        public IConfigObject Clone()
        {
            // The copy gets its own URL list, so adding to or removing from one object's list
            // leaves the other's unchanged; a null list stays null.
            return new ServiceSettings
            {
                Enabled = Enabled,
                InstanceId = InstanceId,
                PrivateKey = PrivateKey,
                ServiceName = ServiceName,
                ServiceUrls = ServiceUrls == null ? null : new List<string>(ServiceUrls)
            };
        }

        IStoreSettingsObject IStoreSettingsObject.Clone()
        {
            // Clone always builds a ServiceSettings, which implements this interface, so the cast
            // never yields null.
            return Clone() as IStoreSettingsObject;
        }

        IAuthenticationSettingsObject IAuthenticationSettingsObject.Clone()
        {
            return Clone() as IAuthenticationSettingsObject;
        }
    }
}
