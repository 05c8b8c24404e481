using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.ProtocolTransition.Contract;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Exceptions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using SimpleSIDToken = com.obrotro.authentication.tokens.SimpleSIDToken;
using UPNCredentials = com.obrotro.authentication.tokens.UPNCredentials;
using UserDomainPasswordCredentials = com.obrotro.authentication.tokens.UserDomainPasswordCredentials;
using WindowsToken = com.obrotro.authentication.tokens.WindowsToken;

namespace Obrotro.DeliveryServices.WING
{
	/// <summary>
	/// Turns each kind of sign-in (explicit password, SIDs, claims principal, Windows identity,
	/// guest) into a WING access token. Most entry points wrap ArgumentException as
	/// InvalidCredentialsFormatException so callers see only the product's own exception types.
	/// </summary>
	public static class AccessTokenConverter
	{
		/// <summary>
		/// Get an Access Token using explicit credentials
		/// </summary>
		/// <param name="username">The username, optionally in the UPN form.</param>
		/// <param name="domain">The domain for the username; may be null
		/// only if the username is specified in the UPN form.</param>
		/// <param name="password">The Password for the account.</param>
		/// <param name="defaultDomain">The default domain to use if the domain is empty.</param>
		/// <param name="authConfig">Configuration</param>
		/// <returns>Access Token</returns>
		/// <exception cref="BlankUsernameException">The username is empty.</exception>
		/// <exception cref="InvalidDomainException">The domain is empty or
		/// the username is in UPN form with a non-empty domain.</exception>
		/// <exception cref="InvalidUDPFormatException">The username and
		/// domain cannot be processed.</exception>
		/// <exception cref="InvalidUPNFormatException">The UPN username and
		/// domain cannot be processed.</exception>
		public static WingExplicitAccessToken GetAccessToken(string username,
			string domain,
			string password,
			string defaultDomain,
			WingAuthenticationConfiguration authConfig)
		{
			if (String.IsNullOrEmpty(username)) throw new BlankUsernameException();
			if (password == null) throw new ArgumentNullException("password");
			if (authConfig == null) throw new ArgumentNullException("authConfig");
			try
			{
				if (username.Contains("@"))
				{
					// A UPN already carries its domain, so a separate domain is rejected rather
					// than silently ignored.
					if (!String.IsNullOrEmpty(domain))
						throw new InvalidDomainException();
					return CreateUPNToken(username, password, authConfig);
				}

				return CreateUDPToken(username,
					domain,
					password, defaultDomain,
					authConfig);
			}
			// replacing non-Obrotro exceptions with our own type
			catch (ArgumentException)
			{
				throw new InvalidCredentialsFormatException();
			}
		}

		#region C# WebApp methods

		/// <summary>
		/// Create access token based on the logged on user's SID.
		/// Used by C# WebApps.
		/// </summary>
		/// <param name="username">The logged on username.</param>
		/// <param name="domain">The logged on user's NETBIOS domain.</param>
		/// <param name="userSid">The user's SID.</param>
		/// <param name="groupSids">The groups' SIDs.</param>
		/// <param name="authConfig">Configuration</param>
		/// <returns>Access Token</returns>
		/// <exception cref="InvalidCredentialsFormatException">Invalid Credentials Format Exception</exception>
		public static WingSIDAccessToken GetAccessToken(
				string username,
				string domain,
				string userSid,
				ICollection<string> groupSids,
				WingAuthenticationConfiguration authConfig)
		{
			// This consumes code from com.obrotro.authentication.tokens

			if (String.IsNullOrEmpty(username)) throw new BlankUsernameException();
			// Unlike the password path, there is no default domain here; the NETBIOS domain must
			// be given.
			if (String.IsNullOrEmpty(domain)) throw new InvalidDomainException();
			if (userSid == null) throw new ArgumentNullException("userSid");
			// The SecurityIdentifier is built only to check the SID string parses; the object is
			// thrown away and the original string is passed on.
			try { new SecurityIdentifier(userSid); } catch (Exception) { throw new InvalidUserSIDException(); }
			// An empty group list is rejected as if it were null, so a caller with no groups
			// cannot get a SID token.
			if (groupSids == null || groupSids.Count == 0) throw new ArgumentNullException("groupSids");
			if (authConfig == null) throw new ArgumentNullException("authConfig");

			// Only a bare account name is accepted here, since the domain travels separately;
			// "a@b" or "d\a" would double up the domain.
			if (username.Contains("@") || username.Contains("\\"))
				throw new InvalidCredentialsFormatException();
			// The groups are copied into an array because SimpleSIDToken takes string[]; each one
			// is checked before it is added.
			string[] localGroupSids = new string[groupSids.Count];
			int j = 0;
			foreach (string groupSid in groupSids)
			{
				try { new SecurityIdentifier(groupSid); }
				catch (Exception) { throw new InvalidGroupSIDException(); }
				localGroupSids[j++] = groupSid;
			}

			try
			{
				WingSIDAccessToken accessToken = new WingSIDAccessToken(
						new SimpleSIDToken(username, domain, userSid, localGroupSids),
						authConfig);
				return accessToken;
			}
			// replacing non-Obrotro exceptions with our own type
			catch (ArgumentException)
			{
				throw new InvalidCredentialsFormatException();
			}
		}
		#endregion

		#region FAS WebApp methods

		/// <summary>
		/// Get appropriate access token from the security principal
		/// Used by WebApps that leverage FAS
		/// </summary>
		/// <param name="principal">Security Principal</param>
		/// <param name="authConfig">Configuration</param>
		/// <returns>Access Token</returns>
		/// <exception cref="InvalidCredentialsFormatException">Invalid Credentials Format Exception</exception>
		public static WingAccessToken GetAccessToken(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
		{
			if (principal == null) throw new ArgumentNullException("principal");
			if (authConfig == null) throw new ArgumentNullException("authConfig");

			// Anonymous principals get a guest token before any claim is read, so they never reach
			// the Kerberos or password logic.
			if (AnonymousClaimsPrincipalUtilities.IsAnonymous(principal))
			{
				return GetAccessToken();
			}

			try
			{
				WingAccessToken accessToken = null;
				// A password claim wins over Kerberos delegation: with delegation on but a
				// password present, the explicit password path is still used.
				bool useKerberos = authConfig.KerberosDelegation && !principal.Claims.Any(HasPasswordClaim.IsHasPasswordClaim);
				if (!useKerberos)
				{
					// Claims are folded in order. A password claim turns any earlier SID token
					// into an explicit token carrying its SIDs, and a later SID claim adds its
					// SIDs to an explicit token, so the result is the same whichever comes first.
					foreach (Claim claim in principal.Claims)
					{
						if (HasPasswordClaim.IsHasPasswordClaim(claim))
						{
							accessToken = ProcessHasPasswordClaim(claim, accessToken, principal, authConfig);
						}

						if (SecurityIdentifierClaim.IsSecurityIdentifierClaim(claim))
						{
							accessToken = ProcessSIDClaim(claim, accessToken, principal, authConfig);
						}
					}
				}
				else
				{
					accessToken = TransitionToWindowsAccessToken(principal, authConfig);
				}

				// No usable claim was found; ArgumentOutOfRangeException is an ArgumentException,
				// so the catch below reports it as InvalidCredentialsFormatException.
				if (accessToken == null)
				{
					throw new ArgumentOutOfRangeException("principal");
				}

				return accessToken;
			}
			// replacing non-Obrotro exceptions with our own
			catch (ArgumentException)
			{
				throw new InvalidCredentialsFormatException();
			}
		}

		private static WingWindowsAccessToken TransitionToWindowsAccessToken(
			IClaimsPrincipal principal, 
			WingAuthenticationConfiguration authConfig)
		{
			TraceHelper.Tracer.WriteInformation("AccessTokenConverter::TransitionToWindowsAccessToken: Transitioning protocol to WindowsIdentity");
		    // Protocol transition would log on a user who was never authenticated, so it is
		    // refused here.
		    if (((IIdentity)principal).IsAuthenticated == false)
			{
				TraceHelper.Tracer.WriteError("AccessTokenConverter::TransitionToWindowsAccessToken: IClaimsPrincipal is not authenticated");
				throw new InvalidTokenException();
			}

			WindowsIdentity identity = null;

			// A client certificate is preferred to the UPN; only the first claim that actually
			// carries a certificate is used.
			Claim certClaim = principal.Claims.FirstOrDefault(clm => clm.IsClientCertificateClaim() && clm.HasClientCertificate());
			if (certClaim != null)
			{
				TraceHelper.Tracer.WriteVerbose("AccessTokenConverter::TransitionToWindowsAccessToken: Transitioning certificate to WindowsIdentity");
				var protocolTransition = ServiceLocation.GetInstance<IProtocolTransition>();
				identity = protocolTransition.GetIdentity(certClaim.Certificate());
			}
			else
			{
				string upn = principal.GetUpn();
				if (upn != null)
				{
					TraceHelper.Tracer.WriteVerbose($"AccessTokenConverter::TransitionToWindowsAccessToken: Transitioning UPN: {upn} to WindowsIdentity");
					var protocolTransition = ServiceLocation.GetInstance<IProtocolTransition>();
					identity = protocolTransition.GetIdentity(upn);
				}
				else
                {
					if (TraceHelper.Tracer.TraceError)
                    {
						TraceHelper.Tracer.WriteError("AccessTokenConverter::TransitionToWindowsAccessToken: It was not possible to determine a UPN.");
					}					
				}
			}

			// Covers both "no UPN" and the transition service returning no identity.
			if (identity == null)
			{
				throw new BadAccountException();
			}

			TraceHelper.Tracer.WriteInformation("AccessTokenConverter::TransitionToWindowsAccessToken: Transitioned protocol to WindowsIdentity");

			// useIntegrated is true so the token is marked for ticketing and integrated logon. A
			// guest or unauthenticated identity returns null here, and this method passes that
			// null to its caller.
			return GetAccessToken(identity, authConfig, useIntegrated: true);
		}

		/// <summary>
		/// Create a guest token
		/// </summary>
		/// <returns>an access token to go the guest route</returns>
		public static WingGuestAccessToken GetAccessToken()
		{
			return new WingGuestAccessToken();
		}

		/// <summary>
		/// Creates an integrated access token based on a Windows Identity
		/// </summary>
		/// <param name="windowsIdentity">Windows identity</param>
		/// <param name="authConfig">Configuration </param>
		/// <param name="useIntegrated">Should the access token be integrated</param>
		/// <returns>Access Token or null if the credentials do not specify a valid authenticated user</returns>
		/// <exception cref="InvalidCredentialsFormatException">Invalid Credentials Format Exception</exception>
		public static WingWindowsAccessToken GetAccessToken(WindowsIdentity windowsIdentity, WingAuthenticationConfiguration authConfig, bool useIntegrated = false)
		{
			if (windowsIdentity == null) throw new ArgumentNullException("windowsIdentity");
			if (authConfig == null) throw new ArgumentNullException("authConfig");

			// Null, not an exception, signals "no valid user", so callers must check the result.
			if (windowsIdentity.IsGuest || !windowsIdentity.IsAuthenticated)
			{
				return null;
			}

			WingWindowsAccessToken accessToken = new WingWindowsAccessToken(
				new WindowsToken(windowsIdentity) { UsesTicketing = useIntegrated, UseIntegrated = useIntegrated }, authConfig);
			return accessToken;
		}

		/// <summary>
		/// Process the SID claim.
		/// Granularly convert the claim into different datatypes so they're all available. Don't kill the request in this case.
		/// (Append the residual properties to the access token)
		/// </summary>
		/// <param name="claim"> The claim to process.</param>
		/// <param name="accessToken"> The access token.</param>
		/// <param name="principal"> The principal.</param>
		/// <param name="authConfig"> authentication configurations.</param>
		/// <returns>Access token</returns>
		/// <exception cref="InvalidCredentialsFormatException">Invalid Credentials Format Exception</exception>
		private static WingAccessToken ProcessSIDClaim(Claim claim, WingAccessToken accessToken, 
			IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
		{
			WingSIDAccessToken sidaccessToken = GetAccessTokenFromSIDClaim(principal, authConfig, claim);

			// An explicit token from an earlier password claim is kept and only gains the SIDs, so
			// the password is not lost.
			WingExplicitAccessToken explicitAccessToken = accessToken as WingExplicitAccessToken;
			if (explicitAccessToken != null)
			{
				explicitAccessToken.UserSID = sidaccessToken.UserSID;
				explicitAccessToken.GroupSIDs = sidaccessToken.GroupSIDs;
			}
			else
			{
				accessToken = sidaccessToken;
			}

			return accessToken;
		}

		/// <summary>
		/// Process the HasPassword claim.
		/// Granularly convert the claim into different datatypes so they're all available. Don't kill the request in this case.
		/// </summary>
		/// <param name="claim"> The claim to process.</param>
		/// <param name="accessToken"> The access token.</param>
		/// <param name="principal"> The principal.</param>
		/// <param name="authConfig">configurations.</param>
		/// <returns>Access token</returns>
		/// <exception cref="InvalidCredentialsFormatException">Invalid Credentials Format Exception</exception>
		private static WingAccessToken ProcessHasPasswordClaim(Claim claim,
			WingAccessToken accessToken, IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
		{
			WingExplicitAccessToken passwordAccessToken = GetAccessTokenFromPasswordClaim(principal, authConfig, claim);
			// The password token replaces any earlier token but copies its SIDs, so a SID claim
			// seen first is not lost.
			WingSIDBasedAccessToken sidAccessToken = accessToken as WingSIDBasedAccessToken;
			if (sidAccessToken != null)
			{
				passwordAccessToken.UserSID = sidAccessToken.UserSID;
				passwordAccessToken.GroupSIDs = sidAccessToken.GroupSIDs;
			}

			accessToken = passwordAccessToken;
			return accessToken;
		}

		private static WingSIDAccessToken GetAccessTokenFromSIDClaim(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig, Claim claim)
		{
			ICollection<String> groupSids = SecurityIdentifierClaim.Groups(claim);
			string userSid = SecurityIdentifierClaim.User(claim);
			string fullyQualifiedUserName = ((IIdentity)principal).Name;
			string userName, userDomain;
			ParseAcountName(fullyQualifiedUserName, out userName, out userDomain);
			WingSIDAccessToken sidaccessToken = GetAccessToken(userName, userDomain, userSid, groupSids, authConfig);
			return sidaccessToken;
		}

		public static void ParseAcountName(string account, out string username, out string domain)
		{
			// Any "@" selects UPN parsing; a name with neither "@" nor "\" fails the slash parse
			// with InvalidUDPFormatException.
			if (account.Contains("@"))
			{
				ValidateUPNAccount(account, out username, out domain);
			}
			else
			{
				ValidateNTSlashUDPAccount(account, out username, out domain);
			}
		}

		private static WingExplicitAccessToken GetAccessTokenFromPasswordClaim(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig, Claim claim)
		{
			try
			{
				string userPassword = ((IIdentity)principal).Name;
				string password = HasPasswordClaim.GetPassword(claim);
				WingExplicitAccessToken passwordAccessToken = GetAccessToken(userPassword, null, password, (string)null, authConfig);
				return passwordAccessToken;
			}
			catch (Security.Claims.Specializations.CredentialWallet.CredentialWalletException ex)
			{
				// A wallet failure becomes PasswordNotFoundException so the caller can ask the
				// user to sign in again.
				TraceHelper.Tracer.WriteWarning("Failed to extract password from the Credential Wallet, trigger a reauthentication: {0}", ex);
				throw new PasswordNotFoundException();
			}
		}

		#endregion

		#region private methods

		private const string UserPrincipalNamePropertyName = "userPrincipalName";

		private static WingUPNAccessToken CreateUPNToken(
								string account,
								string password,
								WingAuthenticationConfiguration authConfig)
		{
			string username, domain;
			// Parsed only to validate the format; the token gets the whole UPN unchanged.
			ValidateUPNAccount(account, out username, out domain);
			return new WingUPNAccessToken(
				new UPNCredentials(account, password),
				authConfig);
		}

		private static WingUDPAccessToken CreateUDPToken(
			string account,
			string domain,
			string password,
			string defaultDomain,
			WingAuthenticationConfiguration authConfig)
		{
			// The domain may be given in the account or as the argument, but not both.
			if (account.Contains("\\"))
			{
				if (!String.IsNullOrEmpty(domain))
					throw new InvalidDomainException();
				return CreateNTSlashUDPToken(account,
							password,
							authConfig);
			}
			return CreateNTStandardUDPToken(
										account,
										domain,
										password,
										defaultDomain,
										authConfig);
		}

		private static WingUDPAccessToken CreateNTSlashUDPToken(string account,
																string password,
																WingAuthenticationConfiguration authConfig)
		{
			string username, domain;
			ValidateNTSlashUDPAccount(account, out username, out domain);

			return new WingUDPAccessToken(new UserDomainPasswordCredentials(username, domain, password),
																		authConfig);
		}

		private static WingUDPAccessToken CreateNTStandardUDPToken(string username,
																	string domain,
																	string password,
																	string defaultDomain,
																	WingAuthenticationConfiguration authConfig)
		{
			// An explicit domain takes precedence; defaultDomain is used only when the domain is
			// null or empty.
			if (!String.IsNullOrEmpty(domain))
				return new WingUDPAccessToken(new UserDomainPasswordCredentials(username, domain, password),
																		authConfig);
			if (String.IsNullOrEmpty(defaultDomain))
				throw new InvalidDomainException();
			return new WingUDPAccessToken(new UserDomainPasswordCredentials(username,
																			defaultDomain,
																			password),
								authConfig);
		}

		private static void ValidateNTSlashUDPAccount(string account,
												out string username,
												out string domain)
		{
			string[] parts = account.Split(new[] { @"\" }, StringSplitOptions.None);
			// to handle if the slash in the back, example: username="a\\"
			if (parts.Length != 2)
				throw new InvalidUDPFormatException();
			if (parts[0].Trim().Length == 0) throw new InvalidDomainException();
			if (parts[1].Trim().Length == 0) throw new BlankUsernameException();
			// The parts are trimmed, so " d \ u " gives domain "d" and user "u".
			username = parts[1].Trim();
			domain = parts[0].Trim();
		}

		private static void ValidateUPNAccount(string account, out string username, out string domain)
		{
			// "a@b@c" gives three parts and is rejected; "a@" gives two with a blank domain.
			string[] parts = account.Split(new[] { "@" }, StringSplitOptions.None);
			// to handle if the @ is in the back, example: username=a@
			if (parts.Length != 2)
				throw new InvalidUPNFormatException();
			if (parts[0].Trim().Length == 0) throw new BlankUsernameException();
			if (parts[1].Trim().Length == 0) throw new InvalidDomainException();
			username = parts[0].Trim();
			domain = parts[1].Trim();
		}

		#endregion




	}
}
