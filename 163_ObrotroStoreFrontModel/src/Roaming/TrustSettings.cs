/*
 * Dictionary of trust values keyed by string. Its Clone adds every key, with its value assigned as
 * it stands, to a new instance that uses the default key comparer.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class TrustSettings : Dictionary<string, TrustValue>, IConfigObject
    {
        public TrustSettings Clone()
        {
            var clonedTrust = new TrustSettings();
            Keys.ToList().ForEach((key) => { clonedTrust.Add(key, this[key]); });
            
            return clonedTrust;
        }
    }
}
