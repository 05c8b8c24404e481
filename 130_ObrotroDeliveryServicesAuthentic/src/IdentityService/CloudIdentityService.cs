/*
 * Verifies Active Directory accounts and reads user attributes through an identity service client.
 * Create builds an instance from cloud, authentication and trust settings: it picks the identity
 * service settings, makes clients only for cloud deployments and builds the DomainContexts lookup.
 * VerifyAccountByUpn and VerifyAccountBySid map their input to a DomainContext and then run the
 * private VerifyAccount. VerifyAccount checks the forest user record first, then the domain user's
 * userAccountControl and accountExpires attributes, before it builds a successful result. Every
 * failed result comes from CreateFailureResult, which can mask the status through
 * HideAccountErrors and logs the outcome, and AdminUser and Ticket are passed as admin and key on
 * every client call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.RalveVan.Cloud.DataStore.Client;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using EntityRequest = Obrotro.CloudServices.Identity.Api.EntityRequest;
using RequestEntityAttributes = Obrotro.CloudServices.Identity.Api.RequestEntityAttributes;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    /// <summary>
    /// The CloudIdentityService class is used with cloud implementations
    /// where AD users are authenticated through the 'new' cloud identity
    /// service.
    /// </summary>
    public class CloudIdentityService : IIdentityService
    {
        /// <summary>
        /// Gets or sets the identity service client
        /// </summary>
        public IdentityClient Client
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ticketing service client.
        /// </summary>
        public TicketingClient TicketingClient { get; set; }

        /// <summary>
        /// Gets or sets the identity service settings. This is a merged
        /// set of settings from the cloud authentication service and
        /// the registry for this machine default. The cloud settings and
        /// trust settings take precedence.
        /// </summary>
        public IdentityServiceSettings Settings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the service authentication settings.
        /// </summary>
        public AuthenticationSettings AuthenticationSettings {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the domain contexts.
        /// </summary>
        public DomainContexts Domains
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the admin security identifier.
        /// </summary>
        public string AdminUser
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the admin security ticket.
        /// </summary>
        public string Ticket
        {
            get;
            set;
        }

        /// <summary>
        /// Gets additional user information given the security identifier.
        /// </summary>
        /// <param name="securityIdentifier">The security identifier.</param>
        /// <param name="includeMobile">if set to <c>true</c> the mobile number is included.</param>
        /// <returns>The user information</returns>
        public Dictionary<string, string> GetUserAttributes(string securityIdentifier, bool includeMobile)
        {
            // The dictionary is returned on every exit after the argument check, so callers get an
            // empty or partial map rather than null when a lookup fails.
            var userAttributes = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(securityIdentifier))
            {
                // A blank or whitespace SID throws, unlike every later failure in this method,
                // which returns whatever attributes were collected so far.
                throw new ArgumentNullException("securityIdentifier");
            }

            // Create leaves Client null outside cloud deployments, so in that case this branch
            // returns an empty dictionary without calling the service.
            if(Client == null || Domains == null)
            {
                return userAttributes;
            }

            // The SID picks the domain whose forest is queried; if no domain matches, the result
            // is an empty dictionary.
            var domainContext = Domains.FindBySecurityId(securityIdentifier);
            if ( domainContext == null )
            {
                return userAttributes;
            }

            // Get the user associated with this SID
            ApiGetUsersResult user;
            try
            {
                // Looks the SID up at forest level with the AD provider. A null result and any
                // exception are both logged and end the method with an empty dictionary.
                user = AsyncHelper.RunSync(() => Client.GetForestUser(domainContext.ForestName, AdminUser, Ticket, IdentityProvider.AD, securityIdentifier));
                if(user == null)
                {
                    CloudFormsTracer.Tracer.WriteError(
                        "User: {0} in Forest: {1} Domain: {2} was not found during a query to the Identity Service.",
                        securityIdentifier,
                        domainContext.ForestName,
                        domainContext.DomainName);
                    return userAttributes;
                }
            }
            catch (Exception getForestUserException)
            {
                CloudFormsTracer.Tracer.WriteError("User: {0} was not found during a query to the Identity Service. The error was: {1}", securityIdentifier, getForestUserException);
                return userAttributes;  
            }

            // Get displayname and upn
            var displayName = user.DisplayName;
            // Blank display names and UPNs are left out rather than stored as empty values.
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                userAttributes.Add("displayName", displayName);
            }

            var userPrincipalName = user.UserPrincipalName;
            if (!string.IsNullOrWhiteSpace(userPrincipalName))
            {
                userAttributes.Add("userPrincipalName", userPrincipalName);
            }

            var guid = user.Guid;
            // objectGUID is added for every user that was found, whatever the other fields hold.
            userAttributes.Add("objectGUID", guid.ToString());

            // Without includeMobile the result holds at most displayName, userPrincipalName and
            // objectGUID.
            if (!includeMobile)
            {
                return userAttributes;
            }

            // Search for the user in the domain from which it was found
            var mobile = user.MobilePhone;
            // A mobile number already on the forest-level record ends the method without a second
            // service call.
            if ( !string.IsNullOrWhiteSpace(mobile) )
            {
                userAttributes.Add("mobile", mobile);
                return userAttributes;
            }

            // Otherwise the user is looked up again within its own domain, passing the domain name
            // and a null final argument, and the mobile number is read from that record.
            try
            {
                // Search for the mobile phone number
                user = AsyncHelper.RunSync(() => Client.GetForestDomainUser(domainContext.ForestName, domainContext.DomainName, AdminUser, Ticket, IdentityProvider.AD, securityIdentifier, null));
                if (user == null)
                {
                    CloudFormsTracer.Tracer.WriteError("User: {0} was not found during a query to the Identity Service [This should not occur]", securityIdentifier);
                    return userAttributes;
                }

                mobile = user.MobilePhone;
                // A blank number from the second lookup adds nothing.
                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    userAttributes.Add("mobile", mobile);
                }
            }
            catch (Exception exception)
            {
                // Errors from the second lookup are logged but swallowed, so the attributes
                // gathered from the first lookup are still returned.
                CloudFormsTracer.Tracer.WriteError(
                    "User: {0} in Forest: {1} Domain: {2} was not found during a query to the Identity Service. The error was: {3}", 
                    securityIdentifier, 
                    domainContext.ForestName,
                    domainContext.DomainName,
                    exception);
            }

            return userAttributes;
        }

        /// <summary>
        /// Verify an account
        /// </summary>
        /// <param name="userPrincipalName">The user principal name (with suffix) of the account to verify.</param>
        /// <returns>
        /// The authentication result.
        /// </returns>
        public AuthenticationResult VerifyAccountByUpn(string userPrincipalName)
        {
            // Verify credentials
            string verifiableName;
            // Blank input fails before any parsing or service call.
            if (string.IsNullOrWhiteSpace(userPrincipalName))
            {
                return CreateFailureResult(userPrincipalName, AuthenticationStatus.FailedBlankUsername);
            }

            // Validate Upn account.
            string upnSuffix;
            try
            {
                // Splits the UPN into the name to verify and its suffix. A badly formatted UPN
                // throws InvalidCredentialsFormatException, which is reported as
                // FailedMissingDomain.
                UserInfo.ValidateUpnAccount(userPrincipalName, out verifiableName, out upnSuffix);
            }
            catch (InvalidCredentialsFormatException)
            {
                return CreateFailureResult(userPrincipalName, AuthenticationStatus.FailedMissingDomain);
            }

            // The suffix chooses the domain, while the name without the suffix is the identifier
            // VerifyAccount sends to the service. A suffix that matches no DomainContext falls
            // through to Failed without any service call.
            var domainContext = Domains.FindByUpnSuffix(upnSuffix);
            if (domainContext != null)
            {
                // The private async check runs here and its result is returned from this
                // synchronous method.
                return AsyncHelper.RunSync(() => VerifyAccount(verifiableName, domainContext));
            }

            // The account's DNS name does not match any domain for which the identity service has any information
            return CreateFailureResult(userPrincipalName, AuthenticationStatus.Failed);
        }

        /// <summary>
        /// Verify an account by security identifier.
        /// </summary>
        /// <param name="sid">The user's security identifier.</param>
        /// <returns>
        /// The authentication result.
        /// </returns>
        public AuthenticationResult VerifyAccountBySid(string sid)
        {
            // Verify credentials
            if (string.IsNullOrWhiteSpace(sid))
            {
                CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccountBySid] The security identifier was not specified.");
                return CreateFailureResult(sid, AuthenticationStatus.FailedBlankUsername);
            }

            // Find the domain context
            var domainContext = Domains.FindBySecurityId(sid);
            if( domainContext == null )
            {
                CloudFormsTracer.Tracer.WriteError("[VerifyAccountBySid] A domain context was not found for security id: {0}", sid);
                // A SID with no known domain fails with plain Failed and is logged as an error
                // rather than a verbose trace.
                return CreateFailureResult(sid, AuthenticationStatus.Failed);
            }

            // Unlike the UPN path, the whole SID is passed on unchanged as the identifier for
            // VerifyAccount.
            CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccountBySid] The domain context [Forest: {0} Domain: {1}] was found for security id: {2}", domainContext.ForestName, domainContext.DomainName, sid);
            
            // Verify the SID
            return AsyncHelper.RunSync(() => VerifyAccount(sid, domainContext));
        }

        /// <summary>
        /// Verifies an account through the identity service.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="domainContext">The domain context.</param>
        /// <returns>
        /// The authentication result.
        /// </returns>
        private async Task<AuthenticationResult> VerifyAccount(string identifier, DomainContext domainContext)
        {
            // These checks repeat those of both callers, so the method also behaves with a blank
            // identifier or a null context.
            if (string.IsNullOrWhiteSpace(identifier))
            {
                CloudFormsTracer.Tracer.WriteError("[VerifyAccount] Failed, there was no identifier specified");
                return CreateFailureResult(identifier, AuthenticationStatus.FailedBlankUsername);
            }

            if (domainContext == null)
            {
                CloudFormsTracer.Tracer.WriteError("[VerifyAccount] Failed, there was no domain context specified");
                return CreateFailureResult(identifier, AuthenticationStatus.Failed);
            }

            // Any exception thrown inside this block, including client errors and failed casts,
            // ends in the catch below as Failed, with the exception logged.
            try
            {
                // Get the user information

                var userResult = await Client.GetForestUser(domainContext.ForestName, AdminUser, Ticket, IdentityProvider.AD, identifier).ConfigureAwait(false);
                // First stage: the forest-level record. A null record means the identifier was not
                // resolved, which gives Failed.
                if (userResult == null)
                {
                    CloudFormsTracer.Tracer.WriteError("[VerifyAccount] Failed, GetForestUser returned null?");
                    return CreateFailureResult(identifier, AuthenticationStatus.Failed);
                }

                //  Test if the user is enabled.
                if (!userResult.IsEnabled)
                {
                    // The disabled and locked flags on the forest record are checked before any
                    // attribute request, so such accounts never reach the second call.
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} is not enabled", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.FailedAccountDisabled);
                }

                // Test if the user is locked
                if (userResult.IsAccountLocked)
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} is locked", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.FailedAccountLockedOut);
                }

                // Now verify that the account
                CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Account found for: {0}", identifier);

                // Asks the user's own domain for five attributes, using AdminUser and Ticket as
                // admin and key and an empty server. The values are read back from PropertiesEx
                // under these same names, with the @ prefix kept.
                var dynamicUserAttributes = new EntityRequest()
                {
                    Admin = AdminUser,
                    Key = Ticket,
                    Provider = IdentityProvider.AD.ToString(),
                    EntityAttributes = new RequestEntityAttributes()
                    {
                        Attributes = new List<string>()
                        {
                            "displayName", 
                            "userPrincipalName",
                            "@mail",
                            "userAccountControl", 
                            "@accountExpires"
                        }
                    },
                    Server = string.Empty, 
                };

                // Request the attributes
                var userDynamicAttributes = await Client.GetForestDomainDynamicUser(domainContext.ForestName, userResult.DomainName, userResult.AccountName, dynamicUserAttributes).ConfigureAwait(false);

                // Extract all required attributes.
                if (!userDynamicAttributes.PropertiesEx.ContainsKey("userAccountControl") ||
                    !userDynamicAttributes.PropertiesEx.ContainsKey("@accountExpires"))
                {
                    
                    // Both userAccountControl and @accountExpires must be present. The other three
                    // attributes are optional and are added only when present and non-null.
                    CloudFormsTracer.Tracer.WriteError("[VerifyAccount] Failed, could not find the user-account-control or the account-expires attribute.");
                    return CreateFailureResult(identifier, AuthenticationStatus.Failed);
                }

                // Verify the account using the userAccountControl attribute
                var userAccountControl = (long)userDynamicAttributes.PropertiesEx["userAccountControl"];

                // Test if it is a normal account.
                if (!UserAccountControl.IsNormalAccount(userAccountControl))
                {
                    // An account that fails the normal-account test gets plain Failed. Because
                    // this test runs before the disabled, locked and password tests, such an
                    // account never gets their more specific statuses. The value is unboxed as
                    // long, so any other boxed type throws and becomes Failed in the catch.
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} is not a normal account.", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.Failed);
                }

                // Test if the account is disabled.
                if (UserAccountControl.IsAccountDisabled(userAccountControl))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} is disabled.", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.FailedAccountDisabled);
                }

                // Test if the account is locked
                if (UserAccountControl.IsAccountLocked(userAccountControl))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} is locked.", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.FailedAccountLockedOut);
                }

                // This test runs after the disabled and locked tests, so an account that is both
                // locked and has an expired password reports FailedAccountLockedOut.
                if (UserAccountControl.HasPasswordExpired(userAccountControl))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Failed, the account associated with {0} has an expired secret.", identifier);
                    return CreateFailureResult(identifier, AuthenticationStatus.FailedSecretExpired);
                }

                // Test the account expiration date
                var accountExpires = (long)userDynamicAttributes.PropertiesEx["@accountExpires"];
                // Zero, negative values and long.MaxValue skip the date test. Any other value is
                // added as 100-nanosecond ticks to 2 January 1601 UTC and compared with the
                // current UTC time. Example: 864000000000 ticks is one day, giving 3 January 1601,
                // which is in the past, so the result is FailedAccountExpired.
                if (accountExpires > 0 && accountExpires < long.MaxValue)
                {
                    var accountExpiresDate = new DateTime(1601, 1, 2, 0, 0, 0, DateTimeKind.Utc).AddTicks(accountExpires);
                    if (accountExpiresDate < DateTime.UtcNow)
                    {
                        // No trace is written for this failure, but CreateFailureResult still logs
                        // it.
                        return CreateFailureResult(identifier, AuthenticationStatus.FailedAccountExpired);
                    }
                }

                // From here on, every check has passed.
                CloudFormsTracer.Tracer.WriteVerbose("[VerifyAccount] Success for the account associated with {0}", identifier);

                // The user identity is built from the account and domain names returned by the
                // forest lookup, not from the caller's identifier.
                var findUserResult = UserInfo.Parse(userResult.AccountName, userResult.DomainName);
                // Both required attributes are stored as strings under names without the @ prefix,
                // so @accountExpires becomes accountExpires.
                var userAttributes = new Dictionary<string, string>()
                {
                    {"accountExpires", userDynamicAttributes.PropertiesEx["@accountExpires"].ToString()},
                    {"userAccountControl", userDynamicAttributes.PropertiesEx["userAccountControl"].ToString()}
                };

                // Set attributes out of band
                if (userDynamicAttributes.PropertiesEx.ContainsKey("displayName"))
                {
                    // An optional attribute needs both the key and a non-null value; @mail is
                    // stored as mail.
                    if (userDynamicAttributes.PropertiesEx["displayName"] != null)
                    {
                        userAttributes.Add("displayName", userDynamicAttributes.PropertiesEx["displayName"].ToString());
                    }
                }

                if (userDynamicAttributes.PropertiesEx.ContainsKey("userPrincipalName"))
                {
                    if (userDynamicAttributes.PropertiesEx["userPrincipalName"] != null)
                    {
                        userAttributes.Add("userPrincipalName", userDynamicAttributes.PropertiesEx["userPrincipalName"].ToString());
                    }
                }

                if (userDynamicAttributes.PropertiesEx.ContainsKey("@mail"))
                {
                    if (userDynamicAttributes.PropertiesEx["@mail"] != null)
                    {
                        userAttributes.Add("mail", userDynamicAttributes.PropertiesEx["@mail"].ToString());
                    }
                }

                // Set group list
                findUserResult.Groups = new List<string>(userResult.UserGroupList);
                // The groups are copied into a new list and the SID is taken from the forest
                // record. A null group list throws here and ends as Failed in the catch.
                findUserResult.UserSecurityIdentifier = userResult.SecurityId;

                // A success does not pass through SecureAuthenticationStatus, so HideAccountErrors
                // has no effect on it.
                var authenticationResult = new AuthenticationResult()
                {
                    AuthenticationStatus = AuthenticationStatus.Success,
                    UserInfo = ExtendedUserInfo.Create(findUserResult, userAttributes),
                };

                // A success is logged under the parsed user identity, while failures are logged
                // under the caller's identifier.
                LogAuthenticationResult(findUserResult.UserIdentity, authenticationResult);
                return authenticationResult;

            }
            catch (Exception exception)
            {
                // This catch makes the method report failure through its result instead of
                // throwing.
                CloudFormsTracer.Tracer.WriteError("[VerifyAccount] Failed, there error was: {0}", exception);
                return CreateFailureResult(identifier, AuthenticationStatus.Failed, exception);
            }
        }

        /// <summary>
        /// Creates the failure result.
        /// </summary>
        /// <param name="userPrincipalName">Name of the user principal.</param>
        /// <param name="status">The status.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>
        /// AuthenticationResult == failed.
        /// </returns>
        protected AuthenticationResult CreateFailureResult(string userPrincipalName, AuthenticationStatus status, Exception exception = null)
        {
            // The result carries only a status and no UserInfo. The status may be replaced by
            // Failed, while the log call still gets the caller's identifier and any exception.
            var authenticationResult = new AuthenticationResult()
            {
                AuthenticationStatus = SecureAuthenticationStatus(status),
            };

            LogAuthenticationResult(userPrincipalName, authenticationResult, exception);
            return authenticationResult;
        }

        /// <summary>
        /// Secures the status of the authentication.
        /// </summary>
        /// <param name="realStatus">The real status.</param>
        /// <returns>
        /// The modified status.
        /// </returns>
        protected AuthenticationStatus SecureAuthenticationStatus(AuthenticationStatus realStatus)
        {
            // Collapses every specific failure reason, such as FailedAccountLockedOut or
            // FailedSecretExpired, into Failed. Example: with HideAccountErrors set, a disabled
            // account returns Failed instead of FailedAccountDisabled.
            if ( AuthenticationSettings.HideAccountErrors )
            {
                return AuthenticationStatus.Failed;
            }

            return realStatus;
        }

        /// <summary>
        /// Ensures the upn has the correct format.
        /// </summary>
        /// <param name="userPrincipalName">Name of the user principal.</param>
        /// <returns>
        /// Null if failed, otherwise the user name.
        /// </returns>
        protected string ValidateUpn(string userPrincipalName)
        {
            // Returns the name part of a well-formed UPN and discards the suffix. If
            // ValidateUpnAccount rejects the format, the result is null.
            try
            {
                string username;
                string upnSuffix;
                UserInfo.ValidateUpnAccount(userPrincipalName, out username, out upnSuffix);
                return username;
            }
            catch (InvalidCredentialsFormatException)
            {
                return null;
            }
        }

        // Log results
        protected void LogAuthenticationResult(string identifier, AuthenticationResult result, Exception exception = null)
        {
            // Nothing is logged for a null result, missing settings or LogLevel.None.
            if( result == null || AuthenticationSettings == null || AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.None)
            {
                return;
            }

            // A successful verification goes to LogAccountVerified only at LogLevel.All.
            if (result.IsSuccess() && AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.All)
            {
                CloudFormsLogger.LogAccountVerified(identifier);
            }
            else
            {
                CloudFormsLogger.LogAccountFailedVerification(identifier, exception);
            }
        }

        /// <summary>
        /// Creates the a cloud identity service instance with the specified
        /// placholders.
        /// </summary>
        /// <param name="cloudAuthenticationSettings">The cloud authentication settings.</param>
        /// <param name="authenticationSettings">The service settings.</param>
        /// <param name="trustSettings">THe trust settings.</param>
        /// <returns>
        /// Instance of the CloudIdentityService client.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// cloudAuthenticationSettings
        /// or
        /// authenticationSettings
        /// or
        /// trustSettings.
        /// </exception>
        public static CloudIdentityService Create(CloudAuthenticationSettings cloudAuthenticationSettings, AuthenticationSettings authenticationSettings, TrustSettings trustSettings)
        {
            // Each of the three settings objects is required; a null one throws before anything is
            // built.
            if (cloudAuthenticationSettings == null)
            {
                throw new ArgumentNullException("cloudAuthenticationSettings");
            }

            if (authenticationSettings == null)
            {
                throw new ArgumentNullException("authenticationSettings");
            }

            if (trustSettings == null)
            {
                throw new ArgumentNullException("trustSettings");
            }

            #region TEMP CODE FOR VALIDATION ONLY

            // Log trust settings in cloud mode
            if (CloudFormsTracer.Tracer.TraceVerbose && trustSettings.IsCloudDeployment)
            {
                // This trace runs only with verbose tracing in a cloud deployment. It prints only
                // whether the signing key is set, not the key itself.
                CloudFormsTracer.Tracer.WriteVerbose(
                    "[CloudIdentityService] Tenant: {0} Data store: {1} Control plane: {2} Credentials [Instance: {3} Service: {4} Key: {5}]", 
                    trustSettings.TenantId,
                    trustSettings.DatastoreUri,
                    trustSettings.DatastoreControlPlaneId,
                    trustSettings.ServiceCredentials.InstanceId,
                    trustSettings.ServiceCredentials.ServiceName,
                    string.IsNullOrWhiteSpace(trustSettings.ServiceCredentials.SigningKey) ? "<Not Set>" : "<Set>");
            }
            #endregion

            CloudFormsTracer.Tracer.WriteVerbose("[CloudIdentityService] Create Identity Service Client");
            // The identity service settings come from the cloud settings when they exist and have
            // a non-blank Location; otherwise they come from
            // IdentityServiceSettingsRegistryFactory.
            var identityServiceSettings =
                cloudAuthenticationSettings.IdentityService != null && !string.IsNullOrWhiteSpace(cloudAuthenticationSettings.IdentityService.Location)
                    ? cloudAuthenticationSettings.IdentityService
                    : IdentityServiceSettingsRegistryFactory.Create();

            CloudFormsTracer.Tracer.WriteVerbose("[CloudIdentityService] Identity Service: {0} Ticketing: {1}", identityServiceSettings.Location, identityServiceSettings.TicketingServiceLocation);

            // Outside a cloud deployment both clients are null, but the instance is still built;
            // GetUserAttributes then returns empty dictionaries.
            var identityServiceClient = trustSettings.IsCloudDeployment ? identityServiceSettings.CreateClient(trustSettings) : null;
            var ticketingServiceClient = trustSettings.IsCloudDeployment ? identityServiceSettings.CreateTicketingClient(trustSettings) : null;

            // AdminUser and Ticket start as empty strings and are sent on every identity call
            // unless set later. DomainContexts gets the same client, the service credentials as
            // key parameters, the domain query template and a five-minute TimeSpan.
            return new CloudIdentityService
            {
                AuthenticationSettings = authenticationSettings,
                Client = identityServiceClient,
                TicketingClient = ticketingServiceClient,
                Settings = identityServiceSettings,
                AdminUser = string.Empty,
                Ticket = string.Empty,
                Domains = new DomainContexts(identityServiceClient, trustSettings.ServiceCredentials.ToServiceKeyParameters(), GetForestDomainTemplate(identityServiceSettings), TimeSpan.FromMinutes(5))
            };
        }

        /// <summary>
        /// Gets the forest domain template.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// The template string.
        /// </returns>
        private static string  GetForestDomainTemplate(IdentityServiceSettings settings)
        {
            // Appends the domain query path to Location and keeps a {0} format placeholder in the
            // forests segment. The query fixes provider AD, skip 0, take 100 and recursive True,
            // and leaves parentDomain, admin, key and filter empty; a Location of X yields
            // X/forests/{0}/domains?provider=AD&... .
            return  settings.Location + "/forests/{0}/domains?provider=AD&parentDomain=&admin=&key=&filter=&skip=0&take=100&recursive=True";
        }
    }
}
