/*
 * Binds the HTTP Strict Transport Security settings, an enabled flag and a policy duration, to the
 * config file and copies them to and from the model's StrictTransportSecurity object.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class StrictTransportSecurity : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string PolicyDurationAttibute = "policyDuration";

        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        /// <summary>
        /// The default "90.00:00:00" parses as 90 days; the validator rejects zero and negative
        /// durations.
        /// </summary>
        [ConfigurationProperty(PolicyDurationAttibute, IsRequired = true, IsKey = false, DefaultValue = "90.00:00:00")]
        [PositiveTimeSpanValidator]
        public TimeSpan PolicyDuration
        {
            get { return (TimeSpan)this[PolicyDurationAttibute]; }
            set { this[PolicyDurationAttibute] = value; }
        }

        /// <summary>
        /// Throws on null or on an object that is not the model type of the same name. Otherwise
        /// both values are overwritten, so the model object fully decides the result.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var strictTransportSecurity = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.StrictTransportSecurity;
            if (strictTransportSecurity == null)
            {
                throw new System.NullReferenceException("StrictTransportSecurity");
            }
            Enabled = strictTransportSecurity.Enabled;
            PolicyDuration = strictTransportSecurity.PolicyDuration;
                    }
        /// <summary>
        /// Returns a new model object on each call, with the two values copied from the attributes.
        /// </summary>
        public IConfigObject Get()
        {
            return new Obrotro.StoreFront.Model.ReceiverForWeb.StrictTransportSecurity
             {
                 Enabled = Enabled,
                 PolicyDuration = PolicyDuration
             };
        }
    }
}
