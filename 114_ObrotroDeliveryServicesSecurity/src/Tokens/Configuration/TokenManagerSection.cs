using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    /// <summary>
    /// The token manager section (obrotro.deliveryservices/tokenManager): its token services,
    /// each with relying parties, trusted issuers and allowed audiences.
    /// <code>
    /// &lt;tokenManager&gt;
    ///   &lt;services&gt;
    ///     &lt;service id="..." displayName="..."&gt;
    ///       &lt;relyingParties signingId="..." defaultLifetime="01:00:00" maxLifetime="08:00:00"&gt;
    ///         &lt;relyingParty id="..." encipherId="..." impersonationLevel="None" /&gt;
    ///       &lt;/relyingParties&gt;
    ///       &lt;trustedIssuers decipherId="..."&gt;
    ///         &lt;trustedIssuer id="..." verifyId="..." location="..." /&gt;
    ///       &lt;/trustedIssuers&gt;
    ///       &lt;allowedAudiences&gt;
    ///         &lt;audience url="https://..." /&gt;
    ///       &lt;/allowedAudiences&gt;
    ///     &lt;/service&gt;
    ///   &lt;/services&gt;
    /// &lt;/tokenManager&gt;
    /// </code>
    /// </summary>
    [Localizable(false)]
    public class TokenManagerSection : ConfigurationSection
    {
        private const string ServicesPropertyName = "services";

        [ConfigurationProperty(ServicesPropertyName, IsRequired = false)]
        public TokenServicesCollection Services
        {
            get { return this[ServicesPropertyName] as TokenServicesCollection; }
        }

        public ITokenManagerSettings TokenManagerSettings
        {
            get
            {
                return new TokenManagerSettingsBase(Services.Entries().Select(s => s.TokenServiceSettings).ToList());
            }
        }
    }

    [ConfigurationCollection(typeof(TokenServiceElement), AddItemName = "service")]
    public class TokenServicesCollection : ConfigurationElementCollection<string, TokenServiceElement>
    {
        protected override string ElementName
        {
            get { return "service"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }

    [Localizable(false)]
    public class TokenServiceElement : ConfigurationElement
    {
        private const string IdPropertyName = "id";
        private const string DisplayNamePropertyName = "displayName";
        private const string RelyingPartiesPropertyName = "relyingParties";
        private const string TrustedIssuersPropertyName = "trustedIssuers";
        private const string AllowedAudiencesPropertyName = "allowedAudiences";

        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Id
        {
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        [ConfigurationProperty(DisplayNamePropertyName, IsRequired = false, DefaultValue = "")]
        public string DisplayName
        {
            get { return this[DisplayNamePropertyName] as string; }
            set { this[DisplayNamePropertyName] = value; }
        }

        [ConfigurationProperty(RelyingPartiesPropertyName, IsRequired = false)]
        public RelyingPartiesCollection RelyingParties
        {
            get { return this[RelyingPartiesPropertyName] as RelyingPartiesCollection; }
        }

        [ConfigurationProperty(TrustedIssuersPropertyName, IsRequired = false)]
        public TrustedIssuersCollection TrustedIssuers
        {
            get { return this[TrustedIssuersPropertyName] as TrustedIssuersCollection; }
        }

        [ConfigurationProperty(AllowedAudiencesPropertyName, IsRequired = false)]
        public AudiencesCollection AllowedAudiences
        {
            get { return this[AllowedAudiencesPropertyName] as AudiencesCollection; }
        }

        public ITokenServiceSettings TokenServiceSettings
        {
            get
            {
                return new TokenServiceSettingsBase
                {
                    Id = Id,
                    DisplayName = DisplayName,
                    RelyingPartySettings = RelyingParties.RelyingPartiesSettings,
                    TrustedIssuerSettings = TrustedIssuers.TrustedIssuersSettings,
                    AllowedAudienceSettings = AllowedAudiences.Entries().Select(a => new Uri(a.Url, UriKind.Absolute)).ToList()
                };
            }
        }
    }

    [ConfigurationCollection(typeof(RelyingPartyElement))]
    public class RelyingPartiesCollection : ConfigurationElementCollection<string, RelyingPartyElement>
    {
        private const string SigningIdPropertyName = "signingId";
        private const string DefaultLifetimePropertyName = "defaultLifetime";
        private const string MaxLifetimePropertyName = "maxLifetime";

        [ConfigurationProperty(SigningIdPropertyName, IsRequired = false, DefaultValue = "_")]
        [PathNameProperty]
        public string SigningId
        {
            get { return this[SigningIdPropertyName] as string; }
            set { this[SigningIdPropertyName] = value; }
        }

        [ConfigurationProperty(DefaultLifetimePropertyName, IsRequired = false, DefaultValue = "01:00:00")]
        public TimeSpan DefaultLifetime
        {
            get { return (TimeSpan)this[DefaultLifetimePropertyName]; }
            set { this[DefaultLifetimePropertyName] = value; }
        }

        [ConfigurationProperty(MaxLifetimePropertyName, IsRequired = false, DefaultValue = "01:00:00")]
        public TimeSpan MaxLifetime
        {
            get { return (TimeSpan)this[MaxLifetimePropertyName]; }
            set { this[MaxLifetimePropertyName] = value; }
        }

        public IRelyingPartiesSettings RelyingPartiesSettings
        {
            get
            {
                var settings = new RelyingPartiesSettingsBase { SigningId = SigningId, DefaultLifetime = DefaultLifetime, MaxLifetime = MaxLifetime };
                settings.AddRange(Entries().Select(rp => rp.RelyingPartySettings));
                return settings;
            }
        }
    }

    /// <summary>
    /// A relying party; a lifetime left at zero takes the one of its collection.
    /// </summary>
    public class RelyingPartyElement : ConfigurationElement
    {
        private const string IdPropertyName = "id";
        private const string EncipherIdPropertyName = "encipherId";
        private const string DefaultLifetimePropertyName = "defaultLifetime";
        private const string MaxLifetimePropertyName = "maxLifetime";
        private const string ImpersonationLevelPropertyName = "impersonationLevel";

        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Id
        {
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        [ConfigurationProperty(EncipherIdPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string EncipherId
        {
            get { return this[EncipherIdPropertyName] as string; }
            set { this[EncipherIdPropertyName] = value; }
        }

        [ConfigurationProperty(DefaultLifetimePropertyName, IsRequired = false, DefaultValue = "00:00:00")]
        public TimeSpan DefaultLifetime
        {
            get { return (TimeSpan)this[DefaultLifetimePropertyName]; }
            set { this[DefaultLifetimePropertyName] = value; }
        }

        [ConfigurationProperty(MaxLifetimePropertyName, IsRequired = false, DefaultValue = "00:00:00")]
        public TimeSpan MaxLifetime
        {
            get { return (TimeSpan)this[MaxLifetimePropertyName]; }
            set { this[MaxLifetimePropertyName] = value; }
        }

        [ConfigurationProperty(ImpersonationLevelPropertyName, IsRequired = false, DefaultValue = ImpersonationLevel.None)]
        public ImpersonationLevel ImpersonationLevel
        {
            get { return (ImpersonationLevel)this[ImpersonationLevelPropertyName]; }
            set { this[ImpersonationLevelPropertyName] = value; }
        }

        public IRelyingPartySettings RelyingPartySettings
        {
            get
            {
                return new RelyingPartySettingsBase
                {
                    Id = Id,
                    EncipherId = EncipherId,
                    DefaultLifetime = DefaultLifetime,
                    MaxLifetime = MaxLifetime,
                    ImpersonationLevel = ImpersonationLevel
                };
            }
        }
    }

    [ConfigurationCollection(typeof(AudienceElement), AddItemName = "audience")]
    public class AudiencesCollection : ConfigurationElementCollection<string, AudienceElement>
    {
        protected override string ElementName
        {
            get { return "audience"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }

    public class AudienceElement : ConfigurationElement
    {
        private const string UrlPropertyName = "url";

        [ConfigurationProperty(UrlPropertyName, IsRequired = true, IsKey = true)]
        public string Url
        {
            get { return this[UrlPropertyName] as string; }
            set { this[UrlPropertyName] = value; }
        }
    }
}
