/*
 * Represents one user-agent redirect rule as a pattern string and an isMatch flag, and converts it
 * to and from the UserAgentRedirect model. Set checks the model type and then copies both values.
 * Get returns a new UserAgentRedirect holding the same two values.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;


    public class UserAgentElement : ConfigurationElement,IConfigManagement
    {
        private const string PatternAttributeName = "pattern";
        private const string IsMatchAttributeName = "isMatch";

        /// <summary>
        /// Pattern is the key attribute, so it identifies the rule within its collection; both
        /// attributes are required.
        /// </summary>
        [ConfigurationProperty(PatternAttributeName,IsRequired = true,IsKey = true, DefaultValue = "_")]
        public string Pattern
        {
            get { return base[PatternAttributeName] as string; }
            set { base[PatternAttributeName] = value; }
        }

        [ConfigurationProperty(IsMatchAttributeName, IsRequired = true, DefaultValue = "true")]
        public bool IsMatch
        {
            get { return (bool)base[IsMatchAttributeName]; }
            set { base[IsMatchAttributeName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var serviceProperties = configurationObject as UserAgentRedirect;

            // A non-null object of another model type is rejected here, and the element is left
            // unchanged because both assignments come after this check.
            if (serviceProperties == null)
            {
                throw new NullReferenceException("UserAgentRedirect");
            }

            this.IsMatch = serviceProperties.IsMatch;
            this.Pattern = serviceProperties.Pattern;
        }

        public IConfigObject Get()
        {
            return (new UserAgentRedirect()
                        {
                            Pattern = this.Pattern,
                            IsMatch = this.IsMatch
                        });
        }
    }
}
