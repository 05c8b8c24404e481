using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using nfr = NFuseProtocol;
using mc = MachineControlProtocol;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Converters from tokens to credentials
    /// </summary>
    /// 
    public static class AccessTokenConverter
    {
        /// <summary>
        /// Convert an AccessToken to a NFuse credentials object.
        /// If the access token is an anonymous user or a security-only user account 
        /// types (ie. baseless account id) then the credentials will be null.
        /// </summary>
        /// <param name="token">the access token</param>
        /// <param name="includeSids">indication to include the SIDs</param>
        /// <param name="farmScopeGuid">Farm Scope Guid</param>
        /// <returns>the credentials</returns>
        public static nfr.TCredentials accessTokenToNFuseCredentials(AccessToken token, bool includeSids, string farmScopeGuid)
        {
            return accessTokenToNFuseCredentials(token, includeSids, true, farmScopeGuid);
        }

        public static nfr.TCredentials accessTokenToNFuseCredentials(AccessToken token, bool includeSids, bool includePassword, string farmScopeGuid)
        {
            var credsAdaptor = accessTokenToCredentials(token, includeSids, includePassword);
            return credsAdaptor?.getNFuseCredentials(farmScopeGuid);
        }

        public static mc.TCredentials accessTokenToMachineControlCredentials(AccessToken token, bool includeSids, string farmScopeGuid)
        {
            var credsAdaptor = accessTokenToCredentials(token, includeSids, true);
            return credsAdaptor?.getMachineControlCredentials(farmScopeGuid);
        }

        private static CredentialsAdaptor accessTokenToCredentials(AccessToken token, bool includeSids, bool includePassword)
        {
            bool isIntegrated = token is SupportsIntegrated && ((SupportsIntegrated)token).UseIntegrated;
            Action<CredentialsAdaptor> updateUsernamePasswordCredentialsWithSids = (cred) =>
            {
                if (!includeSids)
                {
                    return;
                }

                var sidToken = token as SIDBasedToken;
                if (String.IsNullOrEmpty(sidToken?.UserSid) || CollectionUtils.IsNullOrEmpty(sidToken.GroupSids))
                {
                    return;
                }

                UpdateUsernamePasswordCredentialsWithIds(cred, sidToken.UserSid, sidToken.GroupSids);
            };

            if (token is AllUserToken)
            {
                return null;
            }

            if (token is GuestToken)
            {
                return CreateAnonymousCredentials();
            }

            var ndsCreds = token as NDSCredentials;
            if (ndsCreds != null)
            {
                CredentialsAdaptor credentials = CreateUsernamePasswordCredentials(
                    ndsCreds.Name, ndsCreds.Tree, "NDS", includePassword ? ndsCreds.Password : null);
                updateUsernamePasswordCredentialsWithSids(credentials);
                return credentials;
            }

            if (isIntegrated && token is WindowsToken && ((WindowsToken)token).UseIntegrated)
            {
                return CreateLinkAuthenticatedCredentials();
            }

            var upnCreds = token as UPNCredentials;
            if (upnCreds != null)
            {
                CredentialsAdaptor credentials = CreateUsernamePasswordCredentials(
                    upnCreds.UPN, "", "NT", includePassword ? upnCreds.Password : null);
                updateUsernamePasswordCredentialsWithSids(credentials);
                return credentials;
            }

            var udpCreds = token as UserDomainPasswordCredentials;
            if (udpCreds != null)
            {
                CredentialsAdaptor credentials = CreateUsernamePasswordCredentials(
                    udpCreds.User, udpCreds.Domain, "NT", includePassword ? udpCreds.Password : null);
                updateUsernamePasswordCredentialsWithSids(credentials);
                return credentials;
            }

            if (token is SupportsSidEnumeration)
            {
                var sidBasedToken = (SIDBasedToken)token;
                return CreateIdCredentials(sidBasedToken.UserIdentity, sidBasedToken.UserSid, sidBasedToken.GroupSids, includeSids);
            }
            return new CredentialsAdaptor();
        }

        /// <summary>
        /// Convert a NFuse credentials to an AccessToken. 
        /// 
        /// If there's a user name in the credentials then it is a UserDomainPasswordCredentials.
        /// If there's no user name, password, domain then it is a GuestToken.
        /// Otherwise null is returned.
        /// </summary>
        /// <param name="creds">the credentials</param>
        /// <returns>the authentication token</returns>
        public static AccessToken credentialsToAccessToken(nfr.TCredentials creds)
        {
            var credsAdaptor = new CredentialsAdaptor(creds);
            return credentialsToAccessToken(credsAdaptor);
        }

        /// <summary>
        /// Convert a PNAgent credentials to an AccessToken. 
        /// 
        /// If there's a user name in the credentials then it is a UserDomainPasswordCredentials.
        /// If there's no user name, password, domain then it is a GuestToken.
        /// Otherwise null is returned.
        /// </summary>
        /// <param name="creds">the credentials</param>
        /// <returns>the authentication token</returns>
        public static AccessToken credentialsToAccessToken(PNAgentProtocol.TCredentials creds)
        {
            var credsAdaptor = new CredentialsAdaptor(creds);
            return credentialsToAccessToken(credsAdaptor);
        }

        /// <summary>
        /// Convert a MachineControl credentials to an AccessToken. 
        /// 
        /// If there's a user name in the credentials then it is a UserDomainPasswordCredentials.
        /// If there's no user name, password, domain then it is a GuestToken.
        /// Otherwise null is returned.
        /// </summary>
        /// <param name="creds">the credentials</param>
        /// <returns>the authentication token</returns>
        public static AccessToken credentialsToAccessToken(mc.TCredentials creds)
        {
            var credsAdaptor = new CredentialsAdaptor(creds);
            return credentialsToAccessToken(credsAdaptor);
        }

        private static AccessToken credentialsToAccessToken(CredentialsAdaptor creds)
        {
            AccessToken token;
            if (creds.AnonymousUser != null)
            {
                token = new GuestToken();
            }
            else if (creds.Username == null && creds.Password == null && creds.Domain == null)
            {
                token = new GuestToken();
            }
            else
            {
                string domain = "";
                string domainType = null;
                if (creds.Domain != null)
                {
                    domain = creds.Domain;
                    domainType = creds.DomainType;
                }
                string password = "";
                if (creds.Password != null)
                {
                    password = "ctx1".Equals(creds.PasswordEncoding) ?
                                ctx1UnscramblePassword(creds.Password) : creds.Password;
                }
                token = credentialsToAccessToken(creds.Username, domain, password, domainType);
            }
            return token;
        }

        /// <summary>
        /// Helper function.
        /// Will convert a username, domain, password (clear text) to the appropriate AccessToken type.
        /// 
        /// @see http://support.microsoft.com/kb/164958
        /// </summary>
        /// <param name="userName"> string</param>
        /// <param name="domain"> string</param>
        /// <param name="password"> string</param>
        /// <param name="domainType"> string</param>
        /// <returns>returns a new AccessToken</returns>
        public static AccessToken credentialsToAccessToken(string userName,
            string domain, string password, string domainType)
        {
            userName = userName ?? "";

            int slash = userName.IndexOf("\\", StringComparison.Ordinal);
            if (slash > 0)
            {
                domain = userName.Substring(0, slash).Trim();
                userName = userName.Substring(slash + 1).Trim();
                if (userName.Length == 0 || domain.Length == 0)
                {
                    return null;
                }
            }

            if (userName.IndexOf("@", StringComparison.Ordinal) != -1)
            {
                if (userName.StartsWith("@", StringComparison.Ordinal) || userName.EndsWith("@", StringComparison.Ordinal))
                {
                    return null;
                }
                return new UPNCredentials(userName, password);
            }

            if (domainType == "NDS")
            {
                return new NDSCredentials(userName, domain, password);
            }

            if (userName.Length != 0)
            {
                return new UserDomainPasswordCredentials(userName, domain, password);
            }

            return null;
        }

        private static readonly Encoding utf8Encoding = new UTF8Encoding(false);
        private static readonly Encoding utf16LeEncoding = new UnicodeEncoding(false, false);

        private static string ctx1ScramblePassword(string password)
        {
            byte[] utfPassword = utf8Encoding.GetBytes(password);
            utfPassword = ObrotroCodec.encodeXOR(utfPassword, unchecked((byte)0xA5));
            return ObrotroCodec.encodeAtoP(utfPassword);
        }

        private static string ctx1UnscramblePassword(string password)
        {
            byte[] realUTF = ObrotroCodec.decodeAtoP(password);
            realUTF = ObrotroCodec.decodeXOR(realUTF, unchecked((byte)0xA5));
            return utf16LeEncoding.GetString(realUTF);
        }

        /// <summary>
        /// Get an AccountIdentity populated with an authentication method, user ids and an authority.
        /// 
        /// This attempts to build a complete authentication identity, which can be looked up and trusted.
        /// 
        /// The authentication method is derived from the token.
        /// The user ids are colorful, and get whatever they can.
        /// The authority is presumed to be NT.
        /// </summary>
        /// <param name="token">token to get info from</param>
        /// <returns>the account identity, or null if the token doesn't contain enough for an authority</returns>
        public static AccountIdentity getRadeAccountIdentity(AccessToken token)
        {
            AccountIdentity aid = null;
            if (token != null)
            {
                if (token is GuestToken)
                {
                    aid = new AccountIdentity("Anonymous", null, null);
                }
                else
                {
                    aid = token.AccountIdentity;
                    if (aid != null)
                    {
                        String usedAuthType = aid.getAuthorityType();
                        if (String.IsNullOrEmpty(usedAuthType))
                        {
                            usedAuthType = AccountIdentity.TYPE_NT;
                        }
                        aid = new AccountIdentity(aid.getAccount(""), aid.getAuthority(""), usedAuthType);
                    }
                }
            }
            return aid;
        }

        private static CredentialsAdaptor CreateAnonymousCredentials()
        {
            return new CredentialsAdaptor
            {
                AnonymousUser = ""
            };
        }

        private static CredentialsAdaptor CreateLinkAuthenticatedCredentials()
        {
            return new CredentialsAdaptor
            {
                LinkAuthenticated = ""
            };
        }

        private static CredentialsAdaptor CreateUsernamePasswordCredentials(
            string username, string domain, string domainType, string password)
        {
            var credentials = new CredentialsAdaptor
            {
                Username = username,
                DomainType = domainType,
                Domain = domain
            };
            if (password != null)
            {
                credentials.Password = ctx1ScramblePassword(password);
                credentials.PasswordEncoding = "ctx1";
            }
            return credentials;
        }

        private static void UpdateUsernamePasswordCredentialsWithIds(
            CredentialsAdaptor credentials, string userSid, string[] groupSids)
        {
            string samUsername, upnUsername;
            ParseUsernameDomain(credentials.Username, credentials.Domain, out samUsername, out upnUsername);

            // make sure the username/domain does not go up
            credentials.Username = null;
            credentials.Domain = null;
            credentials.DomainType = null;

            credentials.IdList.Add(new ID { Type = "SAM", Value = samUsername });
            if (!String.IsNullOrEmpty(upnUsername))
            {
                credentials.IdList.Add(new ID { Type = "UPN", Value = upnUsername });
            }
            AddSids(credentials, userSid, groupSids);
        }

        /// <summary>
        /// Finds any domain/username combination given a username lead by the domain
        ///   (such DOMAIN\username) OR termined by the domain (such as username@DOMAIN)
        /// If neither is found and domain is not empty, this returns a SAM identity constructed from the domain
        /// </summary>
        /// <param name="username">username from login</param>
        /// <param name="domain">domain from the login</param>
        /// <param name="samUsername">OUT SAM username (computed if necessary)</param>
        /// <param name="upnUsername">OUT UPN username</param>
        public static void ParseUsernameDomain(string username, string domain, out string samUsername, out string upnUsername)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentOutOfRangeException("username");
            }

            string unqualifiedUserName;
            string parsedDomain;

            if (IsSamUsername(username, out unqualifiedUserName, out parsedDomain))
            {
                upnUsername = null;
                samUsername = username;
                return;
            }
            if (IsUpnUsername(username, out unqualifiedUserName, out parsedDomain))
            {
                upnUsername = username;
                samUsername = parsedDomain + "\\" + unqualifiedUserName; // presume netbios
                return;
            }
            if (String.IsNullOrEmpty(domain))
            {
                throw new ArgumentOutOfRangeException("domain");
            }
            samUsername = domain + "\\" + username; // presume SAM
            upnUsername = null;
        }

        private static bool IsUpnUsername(string username, out string parsedUnqualifiedUsername, out string parsedDomain)
        {
            parsedUnqualifiedUsername = null;
            parsedDomain = null;
            if (username.IndexOf('@') == -1)
            {
                return false;
            }

            String[] parts = username.Split('@');
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
            {
                throw new ArgumentOutOfRangeException("username");
            }
            parsedUnqualifiedUsername = parts[0];
            parsedDomain = parts[1];
            return true;
        }

        private static bool IsSamUsername(string username, out string parsedUnqualifiedUsername, out string parsedDomain)
        {
            parsedUnqualifiedUsername = null;
            parsedDomain = null;
            if (username.IndexOf('\\') == -1)
            {
                return false;
            }

            String[] parts = username.Split('\\');
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
            {
                throw new ArgumentOutOfRangeException("username");
            }
            parsedUnqualifiedUsername = parts[1];
            parsedDomain = parts[0];
            return true;
        }

        private static CredentialsAdaptor CreateIdCredentials(
            string samUserIdentity, string userSid, string[] groupSids, bool includeSids)
        {
            var credentials = new CredentialsAdaptor();
            credentials.IdList.Add(new ID { Type = "SAM", Value = samUserIdentity });  
            if (includeSids)
            {
                AddSids(credentials, userSid, groupSids);
            }
            return credentials;
        }

        private static void AddSids(
            CredentialsAdaptor credentials, string userSid, string[] groupSids)
        {
            if (userSid == null || groupSids == null)
            {
                throw new TransactionStatusException("SidEnumerationFailed");
            }

            var sids = new[] { userSid }.Concat(groupSids).Select(sid => new ID { Type = "SID", Value = sid });
            credentials.IdList.AddRange(sids);
        }
    }
}
