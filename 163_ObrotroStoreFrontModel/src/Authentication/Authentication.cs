using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

// ReSharper disable CheckNamespace
namespace Obrotro.StoreFront.Model.Authentication
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// CLass holding information about supported authentication and authorization for a receiver.
    /// </summary>
    public class Authentication : IConfigObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Authentication"/> class.
        /// </summary>
        public Authentication()
        {
            // Clone and ToString use both collections without null checks. They start non-null
            // here and must stay non-null.
            TokenValidators = new TokenValidators();
            ProtocolChoices = new AuthenticationProtocolChoices();
        }

        /// <summary>
        /// Gets or sets the token manager id.
        /// </summary>
        /// <value>The token manager id.</value>
        public string TokenServiceId { get; set; }

        /// <summary>
        /// Gets or sets the token validators.
        /// </summary>
        /// <value>The token validators.</value>
        public TokenValidators TokenValidators { get; set; }

        /// <summary>
        /// Gets or sets the authentication methods.
        /// </summary>
        /// <value>The authentication methods.</value>
        public AuthenticationProtocolChoices ProtocolChoices { get; set; }

        /// <summary>
        /// Deep clone the AuthenticationMethods object
        /// </summary>
        /// <returns>a deep clone of the AuthnticationMethods</returns>
        public Authentication Clone()
        {
            // TokenServiceId is a string and is shared safely; both collections are cloned.
            var clonedObject = new Authentication
            {
                ProtocolChoices = this.ProtocolChoices.Clone(),
                TokenServiceId = TokenServiceId,
                TokenValidators = TokenValidators.Clone()
            };
            return clonedObject;
        }

        /// <summary>
        /// Return a string for display, doesn't show enabled protocols at this time.
        /// </summary>
        /// <returns>the token service id and the number of protocol choices</returns>
        public override string ToString()
        {
            // Shows only the count, for example "TokenServiceId:abc, Protocol Choices:2".
            return string.Format("TokenServiceId:{0}, Protocol Choices:{1}",TokenServiceId, ProtocolChoices.Count);
        }
    }

    /// <summary>
    /// CLass holding the information about the logging level an hide account options.
    /// </summary>
    public class AuthenticationOptions : IConfigObject
    {
        /// <summary>
        /// Gets or sets the logging level.
        /// </summary>
        /// <value>The logging level.</value>
        public string LoggingLevel { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [hide account errors].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide account errors]; otherwise, <c>false</c>.
        /// </value>
        public bool HideAccountErrors { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [collect FAS evidence].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [collect FAS evidence]; otherwise, <c>false</c>.
        /// </value>
        public bool CollectFasEvidence { get; set; }

        /// <summary>
        /// Deep clone the AuthenticationOptions object
        /// </summary>
        /// <returns>a deep clone of the AuthnticationOptions</returns>
        public AuthenticationOptions Clone()
        {
            var clonedObject = new AuthenticationOptions
            {
                HideAccountErrors = HideAccountErrors,
                LoggingLevel = LoggingLevel,
                CollectFasEvidence = CollectFasEvidence
            };
            return clonedObject;
        }

        /// <summary>
        /// Return a string for display
        /// </summary>
        /// <returns>the logging level and the option values</returns>
        public override string ToString()
        {
            // For example, "Logging Level:Verbose, Hide Errors:True, Collect Evidence to send to
            // FAS:False".
            return string.Format("Logging Level:{0}, Hide Errors:{1}, Collect Evidence to send to FAS:{2}", LoggingLevel, HideAccountErrors,CollectFasEvidence);
        }

    }

    /// <summary>
    /// Dictionary of IAuthenticationSettings objects keyed by the <see cref="AuthenticationProtocol"/> name.
    /// </summary>
    public class AuthenticationSettings : Dictionary<string, IAuthenticationSettingsObject>
    {
        /// <summary>
        /// Clone the Authentication Settings dictionary
        /// </summary>
        /// <returns>a deep clone of this object</returns>
        public AuthenticationSettings Clone()
        {
            // Keys are kept and every value is cloned through its own Clone, so a null value
            // throws.
            AuthenticationSettings clonedAuthenticationSettings = new AuthenticationSettings();
            foreach (string key in Keys)
            {
                clonedAuthenticationSettings.Add(key, this[key].Clone());
            }
            return clonedAuthenticationSettings;
        }

        /// <summary>
        /// Gets the authentication setting for the supplied issuer token type
        /// </summary>
        /// <typeparam name="T">Authentication settings type</typeparam>
        /// <returns>A IAuthenticationSettingsObject of type T, null is not found</returns>
        public T GetAuthenticationSetting<T>()
        {
            // Matches by runtime type, not by key. If several values are of type T, which one is
            // returned is not fixed. If none is, the result is default(T), which is null for
            // reference types.
            var setting = (from authSetting in Values where authSetting is T select authSetting).FirstOrDefault();
            if (setting != null)
            {
                return (T) setting;
            }
            else
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// CLass containing the settings for certificate authentication
    /// </summary>
    public class CertificateAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned CertificateAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            return new CertificateAuthentication
                       {
                           ClaimsFactoryName = ClaimsFactoryName
                       };
        }
    }

    /// <summary>
    /// CLass containing the settings for change password
    /// </summary>
    public class ChangePasswordSettings
    {
        /// <summary>
        /// Gets or sets the identity of the conversation factory.
        /// </summary>
        /// <value>The conversation factory.</value>
        public string ConversationFactoryName { get; set; }

        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Deep clone the ChangePasswordSettings object
        /// </summary>
        /// <returns>a deep clone of the ChangePasswordSettings</returns>
        public ChangePasswordSettings Clone()
        {
            var clonedObject = new ChangePasswordSettings
                                   {
                                       ClaimsFactoryName = ClaimsFactoryName,
                                       ConversationFactoryName = ConversationFactoryName
                                   };
            return clonedObject;
        }
    }

    /// <summary>
    /// Class containing choice properties that will be dynamically serialized and set to the JavaScript view model this client settings instance.
    /// </summary>
    public class ChoiceProperties : Dictionary<string, string>, IConfigObject
    {
        #region Methods
        /// <summary>
        /// Deep clones the list of choice properties.
        /// </summary>
        /// <returns>a deep clone of this collection</returns>
        public ChoiceProperties Clone()
        {
            // Keys and values are strings, so copying them gives a full copy.
            ChoiceProperties clonedChoiceProperties = new ChoiceProperties();
            foreach (var key in Keys)
            {
                clonedChoiceProperties.Add(key, this[key]);
            }
            return clonedChoiceProperties;
        }
        #endregion
    }

    /// <summary>
    /// collection of claims
    /// </summary>
    public class Claims : List<Claim>, IConfigObject
    {
        #region Methods
        /// <summary>
        /// Deep clones the list of claims.
        /// </summary>
        /// <returns>the new cloned Claims collection</returns>
        public Claims Clone()
        {
            // Each claim is cloned, so the lists share no entries.
            var clonedClaims = new Claims();
            ForEach(clm => clonedClaims.Add(clm.Clone()));
            return clonedClaims;
        }
        #endregion
    }

    /// <summary>
    /// CLass containing the settings for common forms authentication
    /// </summary>
    public class CommonFormsAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Initializes a new instance with empty change password settings
        /// </summary>
        public CommonFormsAuthentication()
        {
            // Clone uses ChangePassword without a null check, so it starts non-null here.
            ChangePassword = new ChangePasswordSettings();
        }

        /// <summary>
        /// Gets or sets the change password settings.
        /// </summary>
        /// <value>The change password settings.</value>
        public ChangePasswordSettings ChangePassword { get; set; }
        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned CommonFormsAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            return new CommonFormsAuthentication
                       {
                           ChangePassword = ChangePassword.Clone()
                       };
        }

        


    }

    /// <summary>
    /// CLass containing the settings for federated authentication
    /// </summary>
    public class MireTorAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }


        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned MireTorAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            return new MireTorAuthentication
                       {
                           ClaimsFactoryName = ClaimsFactoryName
                       };
        }
    }

    /// <summary>
    /// CLass containing the settings for SAML forms authentication
    /// </summary>
    public class SamlFormsAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the identity of the conversation factory.
        /// </summary>
        /// <value>The conversation factory.</value>
        public string ConversationFactoryName { get; set; }

        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Gets or sets the SAML settings.
        /// </summary>
        /// <value>The SAML settings.</value>
        public SAML20.Saml SamlSettings { get; set; }

        /// <summary>
        /// Gets or sets the web view settings.
        /// </summary>
        /// <value>The web view settings.</value>
        public WebView WebViewSettings { get; set; }

        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned SamlFormsAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // Both settings objects are cloned without a null check. Nothing in this class
            // initialises them, so both must be set before cloning.
            return new SamlFormsAuthentication
                       {
                           ClaimsFactoryName = ClaimsFactoryName,
                           ConversationFactoryName = ConversationFactoryName,
                           SamlSettings = (SAML20.Saml)SamlSettings.Clone(),
                           WebViewSettings = (WebView)WebViewSettings.Clone()
                       };
        }


    }

    /// <summary>
    /// CLass containing the settings for HTTP basic authentication
    /// </summary>
    public class HttpBasicAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned HttpBasicAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            return new HttpBasicAuthentication
            {
                ClaimsFactoryName = ClaimsFactoryName
            };
        }
    }

    /// <summary>
    /// CLass containing the settings for integrated Windows authentication
    /// </summary>
    public class IntegratedWindowsAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Deep copy this object.
        /// </summary>
        /// <returns>a new cloned IntegratedWindowsAuthentication object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            return new IntegratedWindowsAuthentication
                       {
                           ClaimsFactoryName = ClaimsFactoryName
                       };
        }
    }


}
