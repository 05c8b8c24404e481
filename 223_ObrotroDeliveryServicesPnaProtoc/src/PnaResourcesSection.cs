/*
 * Defines the PNA resources configuration section and its option enums, and maps the section to
 * and from a Pna model. The change-password options are stored as strings, and helper methods
 * parse them into enums, falling back to a default when the text is empty or unrecognised. The
 * logon method is stored as an enum and translated by member name to and from the model's own
 * LogonMethod enum. Set writes each scalar option and then hands the trust list to the
 * collection's Set. Get builds a fresh Pna from the stored values and takes the trust list from
 * the collection's Get.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Configuration;
namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    /// <summary>
    /// Set and Get convert between this enum and the model's LogonMethod by member name, ignoring
    /// case. A member without a same-named counterpart on the other side makes Enum.Parse throw
    /// ArgumentException.
    /// </summary>
    public enum LogonMethodValue
    {
        anonymous,
        prompt,
        sson,
        smartcard_sson,
        smartcard_prompt
    }
    public enum ChangePasswordAllowedValue
    {
        Never,
        ExpiredOnly
    }

    public enum ChangePasswordMethodValue
    {
        DirectOnly,
        Proxy,
        DirectWithFallback
    }
    public class PnaResourcesSection : RouteSection, IConfigManagementSection, IConfigManagement
    {
        private const string changePasswordUrlAttribute = "changePasswordUrl";
        private const string changePasswordAllowedAttribute = "changePasswordAllowed";
        private const string changePasswordMethodAttribute = "changePasswordMethod";
        private const string logonMethodAttribute = "logonMethod";
        private const string kerberosEnabledAttribute = "kerberosEnabled";
        private const string accessConditionsAttribute = "accessConditionsTrusts";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        [ConfigurationProperty(accessConditionsAttribute, IsRequired = false)]
        public AccessConditionsTrustElementCollection AccessConditionsTrusts
        {
            get
            {
                return (AccessConditionsTrustElementCollection)this[accessConditionsAttribute];
            }

            set
            {
                this[accessConditionsAttribute] = value;
            }
        }

        [ConfigurationProperty(changePasswordAllowedAttribute, IsRequired = true, DefaultValue = "Never")]
        [EnumValidator(typeof(ChangePasswordAllowedValue))]
        public string ChangePasswordAllowed
        {
            get
            {
                return (string)this[changePasswordAllowedAttribute];
            }
            set { this[changePasswordAllowedAttribute] = value; }
        }

        /// <summary>
        /// Parsing is case-sensitive. For example, "ExpiredOnly" gives ExpiredOnly, while
        /// "expiredonly" fails to parse and falls back to Never.
        /// </summary>
        public ChangePasswordAllowedValue GetChangePasswordAllowedValue()
        {
            return ParseEnum(ChangePasswordAllowed, ChangePasswordAllowedValue.Never);
        }

        /// <summary>
        /// Unlike the change-password options, this property stores the enum itself, and its
        /// default is given as an enum value rather than as text.
        /// </summary>
        [ConfigurationProperty(logonMethodAttribute, IsRequired = true, DefaultValue = LogonMethodValue.prompt)]
        public LogonMethodValue LogonMethod
        {
            get
            {
                return (LogonMethodValue)this[logonMethodAttribute];
            }
            set { this[logonMethodAttribute] = value; }
        }

        [ConfigurationProperty(kerberosEnabledAttribute, IsRequired = true, DefaultValue = false)]
        public bool KerberosEnabled
        {
            get
            {
                return (bool)this[kerberosEnabledAttribute];
            }

            set
            {
                this[kerberosEnabledAttribute] = value;
            }
        }

        [ConfigurationProperty(changePasswordMethodAttribute, IsRequired = true, DefaultValue = "DirectOnly")]
        [EnumValidator(typeof(ChangePasswordMethodValue))]
        public string ChangePasswordMethod
        {
            get
            {
                return (string)this[changePasswordMethodAttribute];
            }
            set { this[changePasswordMethodAttribute] = value; }
        }

        public ChangePasswordMethodValue GetChangePasswordMethodValue()
        {
            return ParseEnum(ChangePasswordMethod, ChangePasswordMethodValue.DirectOnly);
        }

        [ConfigurationProperty(changePasswordUrlAttribute, IsRequired = false)]
        [UriValidator(new[] { UriSchemeHttp, UriSchemeHttps }, AllowMissing = true)]
        public string ChangePasswordUrl
        {
            get
            {
                return this[changePasswordUrlAttribute] as string;
            }
            set { this[changePasswordUrlAttribute] = value; }
        }

        private static TEnum ParseEnum<TEnum>(string value, TEnum defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                // Enum.Parse also accepts numeric text. For instance, "1" gives the member with
                // value 1 (ExpiredOnly or Proxy), and a number that matches no member is returned
                // as that raw value instead of the default.
                return (TEnum)Enum.Parse(typeof(TEnum), value, false);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        #region IConfigManagement Members

        /// <summary>
        /// Sets the specified configuration object.
        /// </summary>
        /// <param name="configurationObject">The configuration object.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var pna = configurationObject as Pna;
            if (pna == null)
            {
                throw new NullReferenceException("Pna");
            }

            ChangePasswordAllowed = pna.ChangePasswordAllowed;
            ChangePasswordMethod = pna.ChangePasswordMethod;
            // An empty URL from the model is stored as null, so the attribute counts as absent
            // rather than as an empty string.
            ChangePasswordUrl = (!string.IsNullOrEmpty(pna.ChangePasswordUrl)) ? pna.ChangePasswordUrl : null;
            // The model's value goes through its name, so this works only while both enums share
            // member names.
            LogonMethod = (LogonMethodValue)Enum.Parse(typeof(LogonMethodValue), pna.LogonMethod.ToString(), true);
            KerberosEnabled = pna.KerberosEnabled;
            // The collection replaces its own entries from the model's trust settings. Null
            // settings reach its null check and throw ArgumentNullException.
            AccessConditionsTrusts.Set(pna.AccessConditionsTrustSettings);
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <returns>this config object</returns>
        public IConfigObject Get()
        {
            var pna = new Pna();
            pna.ChangePasswordAllowed = ChangePasswordAllowed;
            pna.ChangePasswordMethod = ChangePasswordMethod;
            pna.ChangePasswordUrl = ChangePasswordUrl;
            // This is the reverse of the name-based conversion in Set, matching members by name
            // and ignoring case.
            pna.LogonMethod = (Obrotro.StoreFront.Model.Store.LogonMethod)Enum.Parse(typeof(Obrotro.StoreFront.Model.Store.LogonMethod), LogonMethod.ToString(), true);
            // The section stores no enabled flag, so each Pna produced here is reported as
            // enabled.
            pna.IsEnabled = true;
            pna.KerberosEnabled = KerberosEnabled;
            // The cast holds because the collection's Get always returns an
            // AccessConditionsTrustSettings.
            pna.AccessConditionsTrustSettings = (AccessConditionsTrustSettings)AccessConditionsTrusts.Get();
            return pna;
        }
        #endregion

        public string SectionName
        {
            // The name comes from the section's SectionInformation, that is, the name under which
            // the section is declared in configuration.
            get { return this.SectionInformation.Name; }
        }
    }
}
