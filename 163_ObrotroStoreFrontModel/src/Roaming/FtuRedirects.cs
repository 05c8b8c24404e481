/*
 * Defines the list of first-time-use redirects and the Metadata holder of plugins, trust settings
 * and properties. Each has a Clone that copies down through its nested collections.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class FtuRedirects : List<FtuRedirect>, IConfigObject
    {
        public FtuRedirects Clone()
        {
            var clonedRedirects = new FtuRedirects();
            ForEach((redirect) => { clonedRedirects.Add(redirect.Clone()); });
            
            return clonedRedirects;
        }
    }

    public class Metadata : IConfigObject
    {
        public Plugins Plugins { get; set; }

        public TrustSettings TrustSettings { get; set; }

        public Properties Properties { get; set; }

        /// <summary>
        /// All three collections are created here, so Clone can call their Clone methods without
        /// null checks.
        /// </summary>
        public Metadata()
        {
            Plugins = new Plugins();
            TrustSettings = new TrustSettings();
            Properties = new Properties();
        }

        /// <summary>
        /// The copy gets new Plugins, TrustSettings and Properties collections, so adding or
        /// removing entries in it leaves the original unchanged.
        /// </summary>
        public Metadata Clone()
        {
            return new Metadata
                       {
                           Plugins = Plugins.Clone(),
                           TrustSettings = TrustSettings.Clone(),
                           Properties = Properties.Clone()
                       };
        }
    }
}
