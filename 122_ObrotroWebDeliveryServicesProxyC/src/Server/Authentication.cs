/*
 * Binds the authentication settings (token lifetime, location URL and allowed methods) to the
 * config file and copies them to and from the AuthenticationMethods model object through Set and
 * Get.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class Authentication : ConfigurationElement, IConfigManagement
    {
        private const string LifeTimeAttibute = "tokenLifeTime";
        private const string LocationUrlAttribute = "locationURL";
        private const string AuthMethodsElement = "authMethods";
        
        /// <summary>
        /// The default "0.8:0:0.0" parses as 0 days and 8 hours; the validator rejects zero and
        /// negative durations.
        /// </summary>
        [ConfigurationProperty(LifeTimeAttibute, IsRequired = true, IsKey = false, DefaultValue = "0.8:0:0.0")]
        [PositiveTimeSpanValidator]
        public TimeSpan TokenLifeTime
        {
            get { return (TimeSpan)this[LifeTimeAttibute]; }
            set { this[LifeTimeAttibute] = value; }
        }

        [ConfigurationProperty(AuthMethodsElement, IsRequired = true, IsKey = false)]
        public AuthMethodCollection AuthMethods
        {
            get { return (this[AuthMethodsElement] as AuthMethodCollection); }
            set { this[AuthMethodsElement] = value; }
        }

        /// <summary>
        /// RegexStringValidator is not anchored, so any value with at least one character on each
        /// side of a slash passes, such as the default "controller/action".
        /// </summary>
        [ConfigurationProperty(LocationUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "controller/action")]
        [RegexStringValidator(".+/.+")]
        public string LocationUrl
        {
            get { return (string)this[LocationUrlAttribute]; }
            set { this[LocationUrlAttribute] = value; }
        }

        /// <summary>
        /// Throws before changing anything when the argument is null or is not an
        /// AuthenticationMethods object.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var authconfigs = configurationObject as AuthenticationMethods;
            if (authconfigs == null)
            {
                throw new System.NullReferenceException("AuthenticationMethods");
            }
            TokenLifeTime = authconfigs.TokenLifeTime;
            LocationUrl = authconfigs.LocationUrl;
            // Clearing first makes Set replace the method list; without it, entries from earlier
            // calls would remain.
            AuthMethods.Clear();
            authconfigs.Methods.ForEach(meth => AuthMethods.Add(new AuthMethodElement
                                                                    {
                                                                        Method = meth
                                                                    }));
        }

        /// <summary>
        /// Builds a new model object on each call, so changes made to the returned object do not
        /// reach this element until they are passed to Set.
        /// </summary>
        public IConfigObject Get()
        {
            var authMethods = new AuthenticationMethods
                                  {
                                      LocationUrl = LocationUrl, 
                                      TokenLifeTime = TokenLifeTime, 
                                  };
            authMethods.Methods.AddRange(AuthMethods.Entries().Select(meth => meth.Method));
            return authMethods;
        }
    }
}
