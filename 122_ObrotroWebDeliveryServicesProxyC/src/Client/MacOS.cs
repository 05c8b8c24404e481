/*
 * Maps the macOS configuration element, which holds a path and a minimum supported OS version, to
 * the ReceiverForWeb MacOS model and back. Set copies both values in, and Get builds a new model
 * from them.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class MacOS : ConfigurationElement, IConfigManagement
    {
        private const string PathAttribute = "path";
        private const string MinimumSupportOSVersionAttribute = "minimumSupportedOSVersion";

        [ConfigurationProperty(PathAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string Path
        {
            get { return (string) this[PathAttribute]; }
            set { this[PathAttribute] = value; }
        }


        /// <summary>
        /// Optional; it reads as an empty string when the minimumSupportedOSVersion attribute is
        /// absent.
        /// </summary>
        [ConfigurationProperty(MinimumSupportOSVersionAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string MinimumSupportedOSVersion
        {
            get { return (string)this[MinimumSupportOSVersionAttribute]; }
            set { this[MinimumSupportOSVersionAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null object of another type makes the cast yield null and raises
            // NullReferenceException.
            var macOS = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.MacOS;
            if (macOS == null)
            {
                throw new NullReferenceException("MacOS");
            }

            this.Path = macOS.Path;
            // The model names this value MinimumSupportedVersion, and Get maps it back under that
            // name.
            this.MinimumSupportedOSVersion = macOS.MinimumSupportedVersion;
           
        }

        /// <summary>
        /// Each call returns a new model object that holds the values stored at the time of the
        /// call.
        /// </summary>
        public IConfigObject Get()
        {
            var macos = new Obrotro.StoreFront.Model.ReceiverForWeb.MacOS
                {
                    Path = this.Path, MinimumSupportedVersion = this.MinimumSupportedOSVersion
                };

            return macos;
        }

    }
}
