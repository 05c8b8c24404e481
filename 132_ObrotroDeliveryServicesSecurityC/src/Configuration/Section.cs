/*
 * Maps the directory claim factory configuration element to typed settings. Each raw attribute is
 * a string property backed by the base indexer. GetDirectoryClaimFactorySettings checks the
 * required values, parses the referral chasing and search scope strings into enums with defaults,
 * and uses the computer's global catalog when no root is set. It then copies the values and a
 * freshly built serializer dictionary into a new DirectoryClaimFactorySettings.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.DirectoryServices;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    public class Section : ConfigurationSection
    {
        const string RootAttributeName = "root";

        /// <summary>
        /// Required, but its default is empty, and an empty value is accepted here: GetLdapRoot
        /// replaces it with the global catalog of the computer's forest.
        /// </summary>
        [ConfigurationProperty(
             RootAttributeName,
             IsRequired = true,
             DefaultValue = "")]
        public string LdapSearchRoot
        {
            get
            {
                return this[RootAttributeName] as string;
            }
            set
            {
                this[RootAttributeName] = value;
            }
        }

        const string ReferralChasingAttributeName = "referralChasing";

        /// <summary>
        /// Kept as a string. The ReferralChasingOption property below turns it into the enum, using
        /// None when the text is empty or matches no member.
        /// </summary>
        [ConfigurationProperty(
             ReferralChasingAttributeName,
             IsRequired = false,
             DefaultValue = "None")]
        [EnumValidatorAttribute(typeof(ReferralChasingOption))]
        public string LdapReferralChasing
        {
            get
            {
                return (string) this[ReferralChasingAttributeName];
            }
            set
            {
                this[ReferralChasingAttributeName] = value;
            }
        }

        const string SearchScopeAttributeName = "searchScope";

        /// <summary>
        /// Parsed by the SearchScope property below, which falls back to Subtree in the same way.
        /// </summary>
        [ConfigurationProperty(
             SearchScopeAttributeName,
             IsRequired = false,
             DefaultValue = "Subtree")]
        [EnumValidatorAttribute(typeof(SearchScope))]
        public string LdapSearchScope
        {
            get
            {
                var property = (string) this[SearchScopeAttributeName];
                return property;
            }
            set
            {
                this[SearchScopeAttributeName] = value;
            }
        }

        const string UserClassNameAttributeName = "userClassName";

        /// <summary>
        /// Defaults to user, and UserCategory defaults to person (see Defaults). Both must be
        /// non-empty, or GetDirectoryClaimFactorySettings throws.
        /// </summary>
        [ConfigurationProperty(
             UserClassNameAttributeName,
             IsRequired = false,
             DefaultValue = UserClassDefaultValue)]
        public string UserClass
        {
            get
            {
                return this[UserClassNameAttributeName] as string;
            }
            set
            {
                this[UserClassNameAttributeName] = value;
            }
        }

        const string UserCategoryNameAttributeName = "userCategory";

        [ConfigurationProperty(
             UserCategoryNameAttributeName,
             IsRequired = false,
             DefaultValue = UserCategoryDefaultValue)]
        public string UserCategory
        {
            get { return this[UserCategoryNameAttributeName] as string; }
            set { this[UserCategoryNameAttributeName] = value; }
        }

        const string SerializersCollectionName = "serializers";

        /// <summary>
        /// Gets or sets the serializer collection.
        /// </summary>
        /// <value>The serializer collection.</value>
        [ConfigurationProperty(
            SerializersCollectionName)]
        public SerializerCollection SerializerCollection
        {
            get { return this[SerializersCollectionName] as SerializerCollection; }
            set { this[SerializersCollectionName] = value; }
        }

        /// <summary>
        /// Gets the directory claim factory settings.
        /// </summary>
        /// <returns></returns>
        public DirectoryClaimFactorySettings GetDirectoryClaimFactorySettings()
        {
            // The root is resolved before the check, so the error message shows the value actually
            // used, which may be the global catalog path.
            var ldapRoot = GetLdapRoot();
            if (string.IsNullOrEmpty(ldapRoot) ||
                string.IsNullOrEmpty(UserCategory) ||
                string.IsNullOrEmpty(UserClass))
            {
                throw new ConfigurationErrorsException(
                    string.Format(Resources.LdapQueryIsNotWellFormedFormat, ldapRoot, UserClass, UserCategory));
            }

            // Reading SerializerCollection.Serializers builds a new dictionary on each call. It
            // throws ConfigurationErrorsException when a serializer cannot be created, so this
            // method can still fail after the checks above pass.
            return new DirectoryClaimFactorySettings
                {
                    UserCategoryName = UserCategory,
                    UserClassName = UserClass,
                    LdapRoot = ldapRoot,
                    ReferralChasing = ReferralChasingOption,
                    SearchScope = SearchScope,
                    Serializers = SerializerCollection.Serializers
                };
        }
        /// <summary>
        /// Parses the enum.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <param name="value">The value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        static TEnum ParseEnum<TEnum>(string value, TEnum defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                // Parsing is case-sensitive, and an ArgumentException such as an unknown name
                // yields the default. For example, searchScope="onelevel" gives Subtree rather
                // than OneLevel or an error.
                return (TEnum) Enum.Parse(typeof (TEnum), value, false);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        ReferralChasingOption ReferralChasingOption
        {
            get { return ParseEnum(LdapReferralChasing, ReferralChasingOption.None); }
        }

        SearchScope SearchScope
        {
            get { return ParseEnum(LdapSearchScope, SearchScope.Subtree); }
        }

        [Localizable(false)]
        string GetLdapRoot()
        {
            // A configured root always wins; only an empty one leads to the domain lookup.
            if (!string.IsNullOrEmpty(LdapSearchRoot))
                return LdapSearchRoot;
            return GetGlobalCatalogRoot();
        }

        static string GetGlobalCatalogRoot()
        {
            using (var domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain())
            {
                return string.Format("GC://{0}", domain.Forest.Name);
            }
        }

        #region Defaults

        private const string UserCategoryDefaultValue = "person";
        private const string UserClassDefaultValue = "user";

        #endregion
    }
}
