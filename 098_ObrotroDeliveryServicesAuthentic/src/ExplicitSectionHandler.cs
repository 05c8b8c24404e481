/*
 * Maps the explicit authentication configuration section onto typed properties and offers two ways
 * out of it. The ExplicitSettings property turns the raw strings into enums, asks
 * DomainSelectionCollection for the ordered domain list and the default, builds an
 * AccountManagementPolicy, and caches the result on first read. Set and Get instead copy every
 * setting to and from the store-front model object, and hand the domain list and account policy to
 * their own elements. Both ways parse the two string-valued settings by name with case ignored,
 * which matches the case-insensitive validators on those properties.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    public class ExplicitSectionHandler : ConfigurationSection, IAuthenticationSettingsSection, IConfigManagementSection, IConfigManagement
    {
        /// <summary>
        /// These names serve both in the ConfigurationProperty attributes and as indexer keys, so
        /// each property's two uses must name the same string.
        /// </summary>
        public const string AuthenticatorPropertyName = "authenticator";
        public const string HideDomainFieldAttribute = "hideDomainField";
        public const string AllowUserPwdChangeAttribute = "allowUserPasswordChange";
        public const string ShowPwdExpiryWarningAttribute = "showPasswordExpiryWarning";
        public const string PwdExpiryWarningPeriodAttribute = "passwordExpiryWarningPeriod";
        public const string JsonServiceEnabledAttribute = "explicitJsonEnabled";
        public const string DomainSelectionElement = "domainSelection";
        public const string AccountPolicyElement = "accountPolicy";
        public const string RequireSecurityIdsAttribute = "requireAccountSIDs";
        public const string AllowZeroLengthPasswordAttribute = "allowZeroLengthPassword";

        /// <summary>
        /// Allowed strings for the two validated settings. They match the member names of
        /// AllowPasswordChangeValue and PasswordExpiryWarningValue, which lets Enum.Parse in the
        /// getters below succeed for any value the validator accepted.
        /// </summary>
        private const string AllowPasswordChangeAlways = "Always";
        private const string AllowPasswordChangeExpiredOnly = "ExpiredOnly";
        private const string AllowPasswordChangeExpiredNever = "Never";
        private const string PasswordExpiryWarningNever = "Never";
        private const string PasswordExpiryWarningWindows = "Windows";
        private const string PasswordExpiryWarningCustom = "Custom";

        /// <summary>
        /// Cache for the ExplicitSettings property. It is null until the first read and is not
        /// reset by the setters or by Set.
        /// </summary>
        private ExplicitSettings internalExplicitSettings;

        [ConfigurationProperty(AuthenticatorPropertyName, IsRequired = true, DefaultValue = "defaultAuthenticator")]
        public string AuthenticatorName
        {
            get { return (this[AuthenticatorPropertyName] as string); }
            set { this[AuthenticatorPropertyName] = value; }
        }

        [ConfigurationProperty(RequireSecurityIdsAttribute, IsRequired = false, DefaultValue = false)]
        public bool RequireAccountSIDs
        {
            get { return (bool)this[RequireSecurityIdsAttribute]; }
            set { this[RequireSecurityIdsAttribute] = value; }
        }

        [ConfigurationProperty(HideDomainFieldAttribute, IsRequired = false, DefaultValue = false)]
        public bool HideDomainField
        {
            get { return (bool) this[HideDomainFieldAttribute]; }
            set { this[HideDomainFieldAttribute] = value; }
        }

        /// <summary>
        /// A missing attribute means Never. The validator ignores case, so expiredonly is accepted
        /// and later parses to ExpiredOnly.
        /// </summary>
        [ConfigurationProperty(AllowUserPwdChangeAttribute, IsRequired = false, DefaultValue = AllowPasswordChangeExpiredNever)]
        [AllowedStringsValidator(new [] { AllowPasswordChangeAlways, AllowPasswordChangeExpiredOnly, AllowPasswordChangeExpiredNever }, CaseSensitive = false)]
        public string AllowUserPasswordChange
        {
            get { return (string)this[AllowUserPwdChangeAttribute]; }
            set { this[AllowUserPwdChangeAttribute] = value; }
        }

        /// <summary>
        /// Used as written only when password change is Always; see GetPasswordExpiryWarningValue.
        /// </summary>
        [ConfigurationProperty(ShowPwdExpiryWarningAttribute, IsRequired = false, DefaultValue = PasswordExpiryWarningNever)]
        [AllowedStringsValidator(new[] { PasswordExpiryWarningNever, PasswordExpiryWarningWindows, PasswordExpiryWarningCustom }, CaseSensitive = false)]
        public string ShowPasswordExpiryWarning
        {
            get { return (string)this[ShowPwdExpiryWarningAttribute]; }
            set { this[ShowPwdExpiryWarningAttribute] = value; }
        }

        /// <summary>
        /// Defaults to 14 and is passed through unchanged to ExplicitSettings and to the model
        /// object.
        /// </summary>
        [ConfigurationProperty(PwdExpiryWarningPeriodAttribute, IsRequired = false, DefaultValue = 14)]
        public int PasswordExpiryWarningPeriod
        {
            get { return (int) this[PwdExpiryWarningPeriodAttribute]; }
            set { this[PwdExpiryWarningPeriodAttribute] = value; }
        }

        [ConfigurationProperty(JsonServiceEnabledAttribute, IsRequired = false, DefaultValue = false)]
        public bool JsonServiceEnabled
        {
            get { return (bool)this[JsonServiceEnabledAttribute]; }
            set { this[JsonServiceEnabledAttribute] = value; }
        }

        [ConfigurationProperty(AllowZeroLengthPasswordAttribute, IsRequired = false, DefaultValue = false)]
        public bool AllowZeroLengthPassword
        {
            get { return (bool) this[AllowZeroLengthPasswordAttribute]; }
            set { this[AllowZeroLengthPasswordAttribute] = value; }
        }

        [ConfigurationProperty(DomainSelectionElement, IsRequired = false, IsDefaultCollection = true)]
        public DomainSelectionCollection DomainSelection
        {
            get { return (this[ExplicitSectionHandler.DomainSelectionElement] as DomainSelectionCollection); }
            set { this[ExplicitSectionHandler.DomainSelectionElement] = value; }
        }

        [ConfigurationProperty(AccountPolicyElement, IsRequired = false)]
        public AccountPolicyElement AccountManagementPolicy
        {
            get { return (this[ExplicitSectionHandler.AccountPolicyElement] as AccountPolicyElement); }
            set { this[ExplicitSectionHandler.AccountPolicyElement] = value; }
        }

        public ExplicitSettings ExplicitSettings
        {
            get
            {
                // Parsed on every read, including reads that return the cached object.
                AllowPasswordChangeValue allowPasswordChangeValue = GetAllowPasswordChangeValue();
                // Built once and then reused, so later property changes or a later Set do not show
                // in it. If GetDefaultDomain or GetDomains throws, nothing is cached and the next
                // read tries again.
                return this.internalExplicitSettings
                       ?? (this.internalExplicitSettings =
                           new ExplicitSettings
                               {
                                   AccountManagementPolicy =
                                       new AccountManagementPolicy(
                                       allowPasswordChangeValue,
                                       this.AccountManagementPolicy.AllowUnlockAccount,
                                       this.AccountManagementPolicy.AllowResetPassword),
                                   AuthenticatorName = AuthenticatorName,
                                   AllowUserPasswordChange = allowPasswordChangeValue,
                                   AllowZeroLengthPassword = AllowZeroLengthPassword,
                                   DefaultDomain = DomainSelection.GetDefaultDomain(),
                                   Domains = GetDomains(),
                                   HideDomainField = HideDomainField,
                                   PasswordExpiryWarningPeriod = PasswordExpiryWarningPeriod,
                                   RequireAccountSIDs = RequireAccountSIDs,
                                   ShowPasswordExpiryWarning = GetPasswordExpiryWarningValue(),
                                   JsonServiceEnabled = JsonServiceEnabled
                               });
            }
        }

        /// <summary>
        /// Returns the domains with the default first and the rest in configured order. Example:
        /// domains corp, lab and test with default lab give lab, corp, test. An empty list returns
        /// an empty list without consulting the default.
        /// </summary>
        private IList<string> GetDomains()
        {
            var domains = DomainSelection.ToArray();
            if (domains.Length == 0)
            {
                return new List<string>();
            }
            var domainList = new List<string>(domains.Length);
            // Throws if the default is unset or not listed, so any non-empty domain list needs a
            // valid default.
            var defaultDomain = DomainSelection.GetDefaultDomain();
            domainList.Add(defaultDomain);
            // Entries equal to the default by ordinal comparison are dropped so that it is not
            // listed twice.
            domainList.AddRange(domains.Where(domain => String.CompareOrdinal(domain, defaultDomain) != 0));
            return domainList;
        }

        private AllowPasswordChangeValue GetAllowPasswordChangeValue()
        {
            // Case is ignored, so Always, always and ALWAYS all parse; a string that is not a
            // member name makes Enum.Parse throw.
            return (AllowPasswordChangeValue)Enum.Parse(typeof(AllowPasswordChangeValue), AllowUserPasswordChange, true);
        }

        private PasswordExpiryWarningValue GetPasswordExpiryWarningValue()
        {
            // Any password change setting other than Always forces Never. Example: ExpiredOnly
            // with showPasswordExpiryWarning Windows gives Never, while Always with Windows gives
            // Windows.
            return GetAllowPasswordChangeValue() != AllowPasswordChangeValue.Always
                ? PasswordExpiryWarningValue.Never
                : (PasswordExpiryWarningValue)Enum.Parse(typeof(PasswordExpiryWarningValue), ShowPasswordExpiryWarning, true);
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            // Only the model type is accepted; any other type raises a NullReferenceException
            // naming it.
            var defaults = configurationObject as ExplicitBL;
            if (defaults == null)
            {
                throw new NullReferenceException("ExplicitBL");
            }
            // The child elements copy their own parts: the account policy is set first, and the
            // domain list is replaced wholesale further down.
            AccountManagementPolicy.Set(defaults.AccountManagementPolicy);
            // Enum values are stored by name through ToString, the string form that these
            // properties and their validators work with.
            AllowUserPasswordChange = defaults.AllowUserPasswordChange.ToString();
            AllowZeroLengthPassword = defaults.AllowZeroLengthPassword;
            AuthenticatorName = defaults.Authenticator;
            HideDomainField = defaults.HideDomainField;
            PasswordExpiryWarningPeriod = defaults.PasswordExpiryWarningPeriod;
            RequireAccountSIDs = defaults.RequireAccountSIDs;
            ShowPasswordExpiryWarning = defaults.ShowPasswordExpiryWarning.ToString();
            // Clears and refills the domain collection and sets its default.
            DomainSelection.Set(defaults.DomainSelection);
            JsonServiceEnabled = defaults.JsonServiceEnabled;
        }

        public IConfigObject Get()
        {
            // Builds a new model object on each call. The two string settings are parsed by name
            // into the model's own enums, ignoring case. The account policy and domain list come
            // from the child elements' Get methods and are cast back to the model types those
            // methods create. The domain list Get throws on duplicate domains.
            var explicitObject = new ExplicitBL
                {
                    AccountManagementPolicy = (Obrotro.StoreFront.Model.Authentication.AccountManagementPolicy) AccountManagementPolicy.Get(),
                    AllowUserPasswordChange =
                        (PasswordChange) Enum.Parse(typeof (PasswordChange), AllowUserPasswordChange, true),
                    AllowZeroLengthPassword = AllowZeroLengthPassword,
                    Authenticator = AuthenticatorName,
                    HideDomainField = HideDomainField,
                    RequireAccountSIDs = RequireAccountSIDs,
                    ShowPasswordExpiryWarning =
                        (PasswordExpiryWarning) Enum.Parse(typeof (PasswordExpiryWarning), ShowPasswordExpiryWarning, true),
                    PasswordExpiryWarningPeriod = PasswordExpiryWarningPeriod,
                    DomainSelection = (DomainSelection) DomainSelection.Get(),
                    JsonServiceEnabled = JsonServiceEnabled
                };
            return explicitObject;
        }

        /// <summary>
        /// The name the configuration system gave this section when it was loaded.
        /// </summary>
        public string SectionName { get { return SectionInformation.Name; } }
    }
}
