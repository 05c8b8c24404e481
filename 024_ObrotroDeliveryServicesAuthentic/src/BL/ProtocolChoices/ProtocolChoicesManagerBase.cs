namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
    using Obrotro.DeliveryServices.Authentication.Services.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route;

    /// <summary>
    /// Protocol choices manager base.
    /// </summary>
    public class ProtocolChoicesManagerBase : IProtocolChoicesManager
    {
        /// <summary>
        /// The token service id key.
        /// </summary>
        public static readonly string TokenServiceIdKey = "TokenServiceId";

        /// <summary>
        /// The default request filter.
        /// </summary>
        private static readonly IChoiceRequestFilter DefaultRequestFilter = new AlwaysAllowChoiceRequestFilter();

        /// <summary>
        /// The deny request filter.
        /// </summary>
        private static readonly IChoiceRequestFilter DenyRequestFilter = new AlwaysDenyChoiceRequestFilter();

        /// <summary>
        /// The name of the request filter property
        /// </summary>
        public const string RequestFilterPropertyName = "requestFilter";

        /// <summary>
        /// The dictionary of relative choices for service id's.
        /// </summary>
        private readonly IDictionary<string, RequestTokenChoices> RelativeChoices;

        /// <summary>
        /// The dictionary of request filters for the protocol choices.
        /// </summary>
        public readonly IDictionary<string, IChoiceRequestFilter> RequestFilters;

        /// <summary>
        /// The protocol choices settings.
        /// </summary>
        public readonly IProtocolChoicesSettings ProtocolChoicesSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolChoicesManagerBase"/> class.
        /// </summary>
        /// <param name="protocolChoicesSettings">The protocol choices settings.</param>
        /// <param name="tokenManager">The token manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="protocolChoicesSettings"/> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenManager"/> is null.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="tokenManager.Services"/> is null.
        /// </exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">
        /// Thrown if the Token Service Id referred to by <paramref name="protocolChoicesSettings"/> is either null, empty or refers to an unregistered token service.
        /// </exception>
        public ProtocolChoicesManagerBase(IProtocolChoicesSettings protocolChoicesSettings, ITokenManager tokenManager)
        {
            if (protocolChoicesSettings == null)
            {
                throw new ArgumentNullException("protocolChoicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            // Services is read below by key, so a null collection is rejected here instead of
            // failing later.
            if (tokenManager.Services == null)
            {
                throw new ArgumentException("tokenManager.Services");
            }

            ProtocolChoicesSettings = protocolChoicesSettings;

            // Set the token service to encrypt the protocol choices.
            if (String.IsNullOrEmpty(ProtocolChoicesSettings.IssuingTokenServiceId) || !tokenManager.Services.ContainsKey(ProtocolChoicesSettings.IssuingTokenServiceId))
            {
                AuthTracer.Tracer.WriteError(string.Format("The authentication protocol choices token service id: {0} is not valid", ProtocolChoicesSettings.IssuingTokenServiceId));
                throw new ConfigurationErrorsException(String.Format(Resources.AuthenticationProtocolChoicesTokenServiceInvalidFormat, ProtocolChoicesSettings.IssuingTokenServiceId));
            }

            IssuingTokenService = tokenManager.Services[ProtocolChoicesSettings.IssuingTokenServiceId];

            // Protocol choices
            RelativeChoices = new Dictionary<string, RequestTokenChoices>();

            // Protocol choice request filters
            RequestFilters = new Dictionary<string, IChoiceRequestFilter>();

            BuildRelativeChoices();
        }

        /// <summary>
        /// Gets or sets the issuing token service.
        /// </summary>
        /// <value>
        /// The issuing token service.
        /// </value>
        public ITokenService IssuingTokenService { get; protected set; }

        /// <summary>
        /// Gets the protocol choices.
        /// </summary>
        /// <param name="requestToken">The request token.</param>
        /// <param name="hostBaseUrl">The host base url.</param>
        /// <param name="request">The request base.</param>
        /// <returns>The choices</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="requestToken"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="request"/> is null.</exception>
        public virtual RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request)
        {
            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            return FilterAndConvertToAbsolute(requestToken, hostBaseUrl, request);
        }

        /// <summary>
        /// Gets a value indicating whether protocol is enabled.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>A boolean indicating whether the protocol is enabled.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="protocol"/> is null or <see cref="string.Empty"/>.</exception>
        public bool IsProtocolEnabled(string protocol)
        {
            if (String.IsNullOrEmpty(protocol))
            {
                throw new ArgumentNullException("protocol");
            }

            // A protocol that is not configured counts as disabled rather than as an error.
            return ProtocolChoicesSettings.ProtocolChoices.ContainsKey(protocol) && ProtocolChoicesSettings.ProtocolChoices[protocol].IsEnabled;
        }

        /// <summary>
        /// Determines whether any of the protocol choices are enabled.
        /// </summary>
        /// <returns><code>true</code> if one or more choices are enabled, <code>false</code> otherwise</returns>
        public bool AnyProtocolsEnabled()
        {
            return ProtocolChoicesSettings.ProtocolChoices.Count(ChoiceEnabled()) > 0;
        }

        /// <summary>
        /// Builds the relative choices.
        /// </summary>
        protected void BuildRelativeChoices()
        {
            // no error handling needed, already handled in config
            foreach (var protocol in ProtocolChoicesSettings.ProtocolChoices.Keys)
            {
                var choice = ProtocolChoicesSettings.ProtocolChoices[protocol];
                if (choice.IsEnabled)
                {
                    // Create relative choices, one for every relying service we accept requests for
                    foreach (var relyingServiceId in IssuingTokenService.RelyingParties.Keys)
                    {
                        AddChoiceForRelyingService(relyingServiceId, choice.RelativeUrl, protocol);
                    }

                    // Set request filter for this protocol
                    if (choice.Properties != null && choice.Properties.ContainsKey(RequestFilterPropertyName))
                    {
                        // A filter that cannot be created becomes always-deny, so a bad filter
                        // name hides that protocol instead of stopping startup or showing it
                        // unfiltered.
                        try
                        {
                            // create an instance of request filter for protocol from string
                            var requestFilter = ServiceLocation.GetInstance<IChoiceRequestFilter>(choice.Properties[RequestFilterPropertyName]);
                            // Add throws on a repeated protocol key, but each key is visited once.
                            RequestFilters.Add(protocol, requestFilter);
                        }
                        catch(Exception ex)
                        {
                            AuthFrameworkLogger.ChoiceRequestFilterNotFound(protocol, choice.Properties[RequestFilterPropertyName], ex);

                            // default to always deny if there was an error.
                            RequestFilters.Add(protocol, DenyRequestFilter);
                        }
                    }
                    else
                    {
                        // default to always allow if there is no custom filter.
                        RequestFilters.Add(protocol, DefaultRequestFilter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the choice for relying service.
        /// </summary>
        /// <param name="relyingServiceId">The relying service id.</param>
        /// <param name="location">The location.</param>
        /// <param name="protocol">The protocol.</param>
        protected virtual void AddChoiceForRelyingService(string relyingServiceId, string location, string protocol)
        {
            RequestTokenChoices choices;
            // Choices for a relying service are kept in the order protocols were enumerated from
            // settings.
            if (!RelativeChoices.TryGetValue(relyingServiceId, out choices))
            {
                choices = new RequestTokenChoices() { Choices = new List<RequestTokenChoice>() };
                RelativeChoices.Add(relyingServiceId, choices);
            }

            choices.Choices.Add(new RequestTokenChoice() { Location = location, Protocol = protocol });
        }

        /// <summary>
        /// Filters the specified request token.
        /// </summary>
        /// <param name="requestToken">The request token.</param>
        /// <param name="hostBaseUrl">The host base url.</param>
        /// <param name="request">The request.</param>
        /// <returns>The filtered payload</returns>
        protected virtual RequestTokenChoices FilterAndConvertToAbsolute(RequestToken requestToken, String hostBaseUrl, HttpRequestBase request)
        {
            var filteredChoices = new RequestTokenChoices()
                                  {
                                      Choices = new List<RequestTokenChoice>(),
                                  };

            // no choices registered.
            if (RelativeChoices == null || RelativeChoices.Count == 0 || RequestFilters == null || RequestFilters.Count == 0)
            {
                return filteredChoices;
            }

            RequestTokenChoices choices;
            // An unknown relying service id also gives an empty list.
            if (RelativeChoices.TryGetValue(requestToken.ServiceId, out choices))
            {
                var absoluteBaseUrl = GetAbsoluteBaseUrl(request, hostBaseUrl);
                // Filter the protocol choices server-side and create absolute urls by prefixing the subsite
                // path that the authentication service is installed on.
                foreach (var choice in choices.Choices.Where(choice => RequestFilters.ContainsKey(choice.Protocol)).Where(choice => RequestFilters[choice.Protocol].AddChoiceForRequest(request)))
                {
                    filteredChoices.Choices.Add(new RequestTokenChoice
                                                {
                                                    Location = CanonicaliseUrl(RoutingHelper.PathCombine(absoluteBaseUrl, choice.Location)),
                                                    Protocol = choice.Protocol
                                                });
                }
            }

            return filteredChoices;
        }

        /// <summary>
        /// Makes a request of function ChoiceEnabled for use in LINQ queries.
        /// </summary>
        /// <returns>A Func that takes a protocol name mapped to IProtocolChoiceSettings, and returns a boolean indicating whether
        /// in this specific case, the protocol choice is enabled.</returns>
        private static Func<KeyValuePair<string, IProtocolChoiceSettings>, bool> ChoiceEnabled()
        {
            return c => c.Value.IsEnabled;
        }

        /// <summary>
        /// Canonicalizes the url by escaping the url.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <returns>A canonicalized url.</returns>
        public static string CanonicaliseUrl(string url)
        {
            if (String.IsNullOrEmpty(url))
            {
                AuthTracer.Tracer.WriteWarning("[ProtocolChoicesManager.CanonicaliseUrl] Empty string url provided.");
                return string.Empty;
            }

            // An already absolute, well-formed url is returned unchanged, so it is not escaped
            // twice.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return url;
            }

            string result = Uri.EscapeUriString(url);

            // Anything still not absolute after escaping becomes empty, so callers never get a
            // relative url.
            result = Uri.IsWellFormedUriString(result, UriKind.Absolute) ? result : string.Empty;

            if(AuthTracer.Tracer.TraceError && string.IsNullOrEmpty(result))
            {
                AuthTracer.Tracer.WriteError("[ProtocolChoicesManager.CanonicaliseUrl] Unable to create a well-formed url from: {0} returning an empty string", url);
            }

            return result;
        }

        /// <summary>
        /// Gets the absolute base url by combining the http/scheme and the authority in the hostBaseUrl with the application path in the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="hostBaseUrl">The host base url.</param>
        /// <returns>An absolute base url containing the scheme, authority, and the application path.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="request" /> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="hostBaseUrl" /> is null or empty.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">Thrown if the url of <paramref name="request"/> is <code>null</code></exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown if <paramref name="hostBaseUrl"/> is not absolute</exception>
        public static string GetAbsoluteBaseUrl(HttpRequestBase request, string hostBaseUrl)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (String.IsNullOrEmpty(hostBaseUrl))
            {
                throw new ArgumentNullException("hostBaseUrl");
            }

            if (request.Url == null)
            {
                throw new ArgumentException("request.Url");
            }

            Uri outUri;
            // Only scheme and authority of hostBaseUrl are used; its path is ignored.
            if (!Uri.TryCreate(hostBaseUrl, UriKind.Absolute, out outUri))
            {
                throw new ArgumentOutOfRangeException("hostBaseUrl");
            }

            // Get the base URL that protocol choices are rendered to
            // <scheme>://<authority>/<apppath>
            string absoluteBaseUrl = string.Format(@"{0}{1}{2}", outUri.Scheme, Uri.SchemeDelimiter, outUri.Authority);
            absoluteBaseUrl = RoutingHelper.PathCombine(absoluteBaseUrl, request.ApplicationPath);

            // The trailing slash keeps later path joins from merging the last segment with the
            // choice location.
            if (!absoluteBaseUrl.EndsWith("/"))
            {
                absoluteBaseUrl += "/";
            }
            return absoluteBaseUrl;
        }
    }
}
