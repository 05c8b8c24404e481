/*
 * Maps the html5 configuration element to the ReceiverForWeb Html5 model and back. Each of the
 * seven properties reads or writes one attribute through the ConfigurationElement indexer. Set
 * copies every model field into them, and Get builds a new model from them. Enabled is the one
 * field whose type differs: the model holds an Html5ClientMode enum while the attribute holds its
 * text.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class HTML5 : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string PlatformsAttribute = "platforms";
        private const string LaunchURLAttribute = "launchURL";
        private const string PrefrencesAttribute = "preferences";
        private const string SingleTabLaunchAttribute = "singleTabLaunch";
        private const string ChromeAppOriginsAttribute = "chromeAppOrigins";
        private const string ChromeAppPreferencesAttribute = "chromeAppPreferences";


        /// <summary>
        /// Kept as text rather than as the enum; when the attribute is absent the value is
        /// "Fallback", which Get must turn back into an Html5ClientMode.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false, DefaultValue = "Fallback")]
        public string Enabled
        {
            get { return (string)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(PlatformsAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string Platforms
        {
            get { return (string)this[PlatformsAttribute]; }
            set { this[PlatformsAttribute] = value; }
        }


        [ConfigurationProperty(LaunchURLAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string LaunchURL
        {
            get { return (string)this[LaunchURLAttribute]; }
            set { this[LaunchURLAttribute] = value; }
        }

        /// <summary>
        /// The XML attribute is named preferences, while the property and the constant use the
        /// spelling Prefrences; the attribute name is what the configuration file contains.
        /// </summary>
        [ConfigurationProperty(PrefrencesAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string Prefrences
        {
            get { return (string)this[PrefrencesAttribute]; }
            set { this[PrefrencesAttribute] = value; }
        }


        [ConfigurationProperty(SingleTabLaunchAttribute, IsRequired = false, IsKey = false, DefaultValue = false)]
        public bool SingleTabLaunch
        {
            get { return (bool)this[SingleTabLaunchAttribute]; }
            set { this[SingleTabLaunchAttribute] = value; }
        }

        [ConfigurationProperty(ChromeAppOriginsAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string ChromeAppOrigins
        {
            get { return (string)this[ChromeAppOriginsAttribute]; }
            set { this[ChromeAppOriginsAttribute] = value; }
        }


        [ConfigurationProperty(ChromeAppPreferencesAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string ChromeAppPreferences
        {
            get { return (string)this[ChromeAppPreferencesAttribute]; }
            set { this[ChromeAppPreferencesAttribute] = value; }
        }


        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any object that is not the Html5 model makes the as cast yield null and leads to
            // NullReferenceException.
            var html5 = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.Html5;
            if (html5 == null)
            {
                throw new NullReferenceException("Html5");
            }

            // The enum is stored under its ToString name, so a mode named M is written as "M", and
            // Get parses that name back.
            this.Enabled = html5.Enabled.ToString();
            this.Platforms = html5.Platforms;
            // The model's LaunchUrl is stored through the LaunchURL property under the launchURL
            // attribute.
            this.LaunchURL = html5.LaunchUrl;
            this.Prefrences = html5.Preferences;
            this.SingleTabLaunch = html5.SingleTabLaunch;
            this.ChromeAppOrigins = html5.ChromeAppOrigins;
            this.ChromeAppPreferences = html5.ChromeAppPreferences;
           
        }

        public IConfigObject Get()
        {
            // Enabled is parsed back through EnumParser, with default(Html5ClientMode) as the
            // second argument; every other field is copied exactly as stored.
            var html5 = new Obrotro.StoreFront.Model.ReceiverForWeb.Html5
                {
                    Enabled =
                        EnumParser<Obrotro.StoreFront.Model.ReceiverForWeb.Html5ClientMode>.Parse(this.Enabled,
                            default(Obrotro.StoreFront.Model.ReceiverForWeb.Html5ClientMode)),
                    ChromeAppOrigins = this.ChromeAppOrigins,
                    ChromeAppPreferences = this.ChromeAppPreferences,
                    LaunchUrl = this.LaunchURL,
                    Platforms = this.Platforms,
                    Preferences = this.Prefrences,
                    SingleTabLaunch = this.SingleTabLaunch
                };

            return html5;
        }

    }
}
