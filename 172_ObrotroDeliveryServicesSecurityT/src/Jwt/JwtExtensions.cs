/*
 * Converts between claims principals, OIDC id tokens and JWTs. ToOidcToken folds a principal's
 * specialised claims (directory properties, password wallet reference, UPN, SID and groups, access
 * tags) into an OidcIdToken. It removes each folded claim from a working copy so the leftovers
 * land in OtherClaims, and ToJwtPayload lays the result out as JWT payload entries. On the reading
 * side, ToToken decrypts a JWE, parses the inner JWT, checks its issuer, signing token, audience
 * and lifetime, and rebuilds a principal through ToClaimsPrincipal, which reverses ToOidcToken's
 * mapping. One static performance counter times every ToToken call.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.IdentityModel.Tokens;
	using System.Linq;
	using System.Security.Cryptography.X509Certificates;

	using Obrotro.DeliveryServices.CoreUtilities;
	using Obrotro.DeliveryServices.Framework;
	using Obrotro.DeliveryServices.Security.Claims;
	using Obrotro.DeliveryServices.Security.Claims.Abstractions;
	using Obrotro.DeliveryServices.Security.Claims.Interfaces;
	using Obrotro.DeliveryServices.Security.Claims.Specializations;
	using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
	using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
	using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters;
	using Obrotro.DeliveryServices.Security.Tokens.Jwt.Properties;
	using Obrotro.DeliveryServices.ServiceLocator;
	using Obrotro.StoreFrontConfiguration.Interfaces;

	public static partial class JwtExtensions
	{
		#region Fields

		/// <summary>
		/// Shared by all ToToken calls; the timer wraps the whole method body, so calls that throw
		/// during validation are timed too.
		/// </summary>
		private static readonly DeserializePerformanceCounter DeserializePerformanceCounter =
			new DeserializePerformanceCounter();

		#endregion

		#region Public Methods and Operators

		/// <summary>
		/// Splits on every '.' with no count check; callers decide how many segments are
		/// acceptable. A null string throws NullReferenceException from Split.
		/// </summary>
		public static string[] JwtSplit(this string jwt)
		{
			return jwt.Split('.');
		}

		public static OidcIdToken GetOidcIdToken(this string jwt)
		{
			var segments = jwt.JwtSplit();

			// Only the payload segment is decoded and nothing verifies the signature here; ToToken
			// does that later with JwtSecurityTokenHandler. For example, "h.p.s" decodes "p",
			// while two or four segments throw.
			if (segments.Length == 3)
			{
				return OidcIdToken.FromJson(segments[1].StringFromWebsafeBase64());
			}

			JwtTracer.Tracer.WriteError(
				"[GetOidcIdToken] Supplied JWT doesn't have the required 3 sections, is token unsigned?");
			throw new ArgumentOutOfRangeException("jwt");
		}

		public static JwtHeader GetJwtHeader(this string jwt)
		{
			var segments = jwt.JwtSplit();

			// The header is the first segment, decoded the same websafe Base64 way as the payload.
			if (segments.Length == 3)
			{
				return JwtHeader.FromJson(segments[0].StringFromWebsafeBase64());
			}

			JwtTracer.Tracer.WriteError(
				"[GetJwtHeader] Supplied JWT doesn't have the required 3 sections, is token unsigned?");
			throw new ArgumentOutOfRangeException("jwt");
		}

		public static OidcIdToken ToOidcToken(this IClaimsPrincipal claimsPrincipal, string issuer, string audience)
		{
			// Null, empty or whitespace issuer or audience all raise ArgumentNullException.
			if (string.IsNullOrWhiteSpace(issuer))
			{
				throw new ArgumentNullException("issuer");
			}

			if (string.IsNullOrWhiteSpace(audience))
			{
				throw new ArgumentNullException("audience");
			}

			// Working copy of the claims: each claim mapped to a dedicated token field is removed
			// from it, so it is not repeated in OtherClaims at the end.
			var claimsList = new List<Claim>(claimsPrincipal.Claims);
			// The auth domain claim is read but never removed from the copy, so it travels in
			// OtherClaims and comes back in ToClaimsPrincipal, where the cloud-customer check
			// looks for it. Without it, the customer values stay null and AuthDomain is empty.
			var authDomainClaim = claimsPrincipal.FirstAuthDomainClaim();
			var athenaCustomer = authDomainClaim?.AthenaCustomer();
			var obrotroCloudCustomer = authDomainClaim?.ObrotroCloudCustomer();
			var authDomain = authDomainClaim?.AuthDomain() ?? string.Empty;
			var customers = authDomainClaim?.Customers();

			var athenaSubjectClaim = claimsPrincipal.FirstAthenaSubjectClaim();
			var subject = athenaSubjectClaim?.Subject() ?? string.Empty;
			if (athenaSubjectClaim != null)
			{
				// Removed because ToClaimsPrincipal recreates the subject claim from the token's
				// Subject field.
				claimsList.Remove(athenaSubjectClaim);
			}

			var oidcIdToken = new OidcIdToken
			{
				Issuer = issuer,
				Audience = audience,
				Subject = subject,
				AuthDomain = authDomain,
				User = new User(),
				DsAuthUser = new DsAuthUser
				{
					Authenticated = claimsPrincipal.IsAuthenticated,
					AuthenticationMethod = claimsPrincipal.AuthenticationType,
					DirectoryAttributes = new Dictionary<string, string>(),
					ImpersonationLevel = claimsPrincipal.ImpersonationLevel,
					OtherClaims = new List<JsonClaim>(),
					User = claimsPrincipal.Name,
				},
				Groups = new List<string>(),
				Tags = new List<string>()
			};

			var directoryPropertiesClaim = claimsPrincipal.FirstDirectoryClaim();

			if (directoryPropertiesClaim?.Properties != null)
			{
				// DisplayName is set only when the property exists and is not blank; otherwise it
				// stays null and ToJwtPayload omits "name".
				if (directoryPropertiesClaim.Properties.ContainsKey(@"displayName")
					&& !string.IsNullOrWhiteSpace(directoryPropertiesClaim.Properties[@"displayName"]))
				{
					oidcIdToken.DisplayName = directoryPropertiesClaim.Properties[@"displayName"];
				}

				oidcIdToken.DsAuthUser.Account = directoryPropertiesClaim.Value;

				// The email is only built when an Athena customer is known; the object id likewise
				// needs the Obrotro cloud customer, and either is skipped silently otherwise.
				if (directoryPropertiesClaim.Properties.ContainsKey(@"mail")
					&& !string.IsNullOrWhiteSpace(directoryPropertiesClaim.Properties[@"mail"])
					&& !string.IsNullOrWhiteSpace(athenaCustomer))
				{
					oidcIdToken.User.Email =
						UniversalUserAttribute.CreateEmail(athenaCustomer,
							directoryPropertiesClaim.Properties[@"mail"]).ToString();
				}

				if (directoryPropertiesClaim.Properties.ContainsKey(@"objectGUID")
					&& !string.IsNullOrWhiteSpace(directoryPropertiesClaim.Properties[@"objectGUID"])
					&& !string.IsNullOrWhiteSpace(obrotroCloudCustomer))
				{
					oidcIdToken.User.Oid =
						UniversalUserAttribute.CreateAdOid(obrotroCloudCustomer,
							directoryPropertiesClaim.Properties[@"objectGUID"]).ToString();
				}

				// Every directory property, including displayName, mail and objectGUID, is also
				// copied verbatim into DirectoryAttributes.
				foreach (var key in directoryPropertiesClaim.Properties.Keys)
				{
					oidcIdToken.DsAuthUser.DirectoryAttributes.Add(key, directoryPropertiesClaim.Properties[key]);
				}

				// If no claim of that type is in the copy, FirstOrDefault yields null and
				// List.Remove(null) just returns false.
				claimsList.Remove(Claim.FindClaims(claimsList, @"uri:obrotro.deliveryservices.claim.directoryproperties").FirstOrDefault());
			}

			var hasPasswordClaim = claimsPrincipal.FirstHasPasswordClaim();

			if (hasPasswordClaim?.Properties != null)
			{
				// All three properties are read by indexer, so a has-password claim is expected to
				// carry the wallet index, key and expiry together.
				oidcIdToken.WalletReference = new CredentialWalletReference()
				{
					Index = hasPasswordClaim.Properties[HasPasswordClaim.WalletReferenceProperty],
					Key = hasPasswordClaim.Properties[HasPasswordClaim.KeyProperty],
					Expiry = hasPasswordClaim.Properties[HasPasswordClaim.ExpiryProperty]
				};

				claimsList.Remove(Claim.FindClaims(claimsList, @"uri:obrotro.deliveryservices.claim.hasPassword").FirstOrDefault());
			}

			// The UPN value comes from GetUpn, but the raw UPN claim is removed from the copy
			// below whether or not a UPN was found.
			var upn = claimsPrincipal.GetUpn();
			if (!string.IsNullOrWhiteSpace(upn))
			{
				oidcIdToken.User.Upn = UniversalUserAttribute.CreateUpn(athenaCustomer, upn).ToString();
			}

			var upnClaim =
				Claim.FindClaims(claimsList, @"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn").FirstOrDefault();

			if (upnClaim != null)
			{
				claimsList.Remove(upnClaim);
			}

			var securityIdentifierClaim = claimsPrincipal.FirstSecurityIdentifierClaim();

			if (securityIdentifierClaim?.Properties != null)
			{
				// The user SID and each group SID are wrapped with the Athena customer in the same
				// way, so ToClaimsPrincipal can strip the wrapper with FromString.
				oidcIdToken.User.Sid =
					UniversalUserAttribute.CreateSecurityIdentifer(athenaCustomer, securityIdentifierClaim.Value)
						.ToString();

				oidcIdToken.Groups.AddRange(
					securityIdentifierClaim.Groups().Select(
						group => UniversalUserAttribute.CreateSecurityIdentifer(athenaCustomer, group).ToString()));

				claimsList.Remove(
					Claim.FindClaims(claimsList, @"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid").FirstOrDefault());
			}

			var hasAccessInfoClaim = claimsPrincipal.FirstHasAccessInfoClaim();
			if (hasAccessInfoClaim != null)
			{
				var conditions = hasAccessInfoClaim.Conditions();
				var farmName = hasAccessInfoClaim.FarmName();

				if (conditions != null && conditions.Length > 0)
				{
					// Blank conditions are dropped; each remaining one is prefixed with the farm
					// name. For example, farm "F1" with conditions ["a", "", "b"] yields tags for
					// "F1:a" and "F1:b". The access info claim itself stays in the copy.
					oidcIdToken.Tags.AddRange(
						conditions.Where(condition => !string.IsNullOrWhiteSpace(condition)).Select(
							condition =>
								UniversalUserAttribute.CreateTag(athenaCustomer, string.Concat(farmName, ":", condition))
									.ToString()));
				}
			}

			// Customers is left unset rather than assigned an empty list.
			if (customers != null
				&& customers.Any())
			{
				oidcIdToken.User.Customers = customers.ToList();
			}

			// Whatever was not consumed above, including the auth domain and access info claims,
			// is serialised as JsonClaim entries.
			if (claimsList.Count > 0)
			{
				oidcIdToken.DsAuthUser.OtherClaims.AddRange(
					claimsList.Select(claim => new JsonClaim(claim)));
			}

			return oidcIdToken;
		}

		public static JwtPayload ToJwtPayload(this OidcIdToken idToken,
			string serviceUrl,
			string rtt,
			DateTime start,
			DateTime end)
		{
			// Only "sub" goes in as a standard claim; start and end become the token lifetime that
			// ToToken later checks with the configured clock skew.
			var payload = new JwtPayloadDataContract(idToken.Issuer,
				idToken.Audience,
				new[] { new System.Security.Claims.Claim("sub", idToken.Subject) },
				start,
				end);

			if (!string.IsNullOrWhiteSpace(idToken.DisplayName))
			{
				payload.Add("name", idToken.DisplayName);
			}

			if (idToken.WalletReference != null)
			{
				payload.Add("ctx_cred", idToken.WalletReference);
			}

			// These entries are added unconditionally, so a token built elsewhere with null
			// members writes them as null values.
			payload.Add("ctx_auth_domain", idToken.AuthDomain);
			payload.Add("ctx_user", idToken.User);
			payload.Add("ctx_groups", idToken.Groups);
			payload.Add("ctx_tags", idToken.Tags);
			payload.Add("ctx_dsauth_user", idToken.DsAuthUser);

			payload.AddClaims(new List<System.Security.Claims.Claim>
			{
				new System.Security.Claims.Claim("ctx_srv_url", serviceUrl),
				new System.Security.Claims.Claim("ctx_rtt", rtt)
			});
			return payload;
		}

		public static IToken ToToken(this string jwe, ITokenService tokenService)
		{
			// Checks run in a fixed order: service configuration, outer issuer, decryption,
			// payload parse, issuer match, signing token, audience, then full JWT validation.
			using (DeserializePerformanceCounter.GetOperationTimer())
			{
				if (tokenService == null)
				{
					throw new ArgumentNullException("tokenService");
				}

				if (tokenService.TrustedIssuers == null
					|| tokenService.TrustedIssuers.Count == 0)
				{
					JwtTracer.Tracer.WriteError("[ToToken] Token Service {0} has no trusted issuers", tokenService.Id);
					throw new ConfigurationErrorsException(Resources.TokenServiceNoTrustedIssuers);
				}

				if (tokenService.ClaimsPrincipalFactory == null)
				{
					JwtTracer.Tracer.WriteError("[ToToken] Token Service {0} has no claims princpal factory", tokenService.Id);
					throw new
						ConfigurationErrorsException(JwtLocaliser.TokenServiceNoClaimsPrincipalFactory(tokenService.Id));
				}

				// The issuer is read from the JWE before decryption and only selects which trusted
				// issuer's certificate deciphers it; the decrypted payload must then name the same
				// issuer.
				var issuer = Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe.Jwe.Issuer(jwe);

				var trustedIssuer = !string.IsNullOrWhiteSpace(issuer)
					&& tokenService.TrustedIssuers.ContainsKey(issuer)
						? tokenService.TrustedIssuers[issuer]
						: null;

				if (trustedIssuer == null)
				{
					JwtTracer.Tracer.WriteError("[ToToken] No Token Service found with id: {0}", issuer);
					throw new IssuerNotTrustedException();
				}

				var jwt = Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe.Jwe.FromJwe(jwe, trustedIssuer.DecipherCertificate);

				// GetOidcIdToken throws on a wrong segment count rather than returning null, so
				// this null check only covers a payload that parses to null.
				var idToken = jwt.GetOidcIdToken();
				if (idToken == null)
				{
					JwtTracer.Tracer.WriteError("[ToToken] Failed to extract Id Token from JWT");
					throw new ArgumentOutOfRangeException("jwe");
				}

				if (issuer != idToken.Issuer)
				{
					JwtTracer.Tracer.WriteError("[ToToken] The issuer of the extracted id token: {0} does not match the expected value: {1}",
						idToken.Issuer, issuer);
					throw new IssuerNotTrustedException();
				}

				// The signing token is chosen from the JWT header against the trusted issuer; a
				// null result is treated as an untrusted issuer.
				var issuingToken = IdentifySigningToken(jwt.GetJwtHeader(), trustedIssuer);

				if (issuingToken == null)
				{
					JwtTracer.Tracer.WriteError(
						"[ToToken] Could identify the issuer signing certificate, therefore the issuer is not trusted.");
					throw new IssuerNotTrustedException();
				}

				// Runs before signature validation. new Uri throws on a null or relative
				// ServiceUrl.
				tokenService.VerifyAudience(new Uri(idToken.ServiceUrl));

				var tokenHandler = new JwtSecurityTokenHandler();

				SecurityToken securityToken;
				try
				{
					// Only expiry is translated into ExpiredException; any other validation
					// failure propagates from the handler unchanged.
					tokenHandler.ValidateToken(jwt,
						new TokenValidationParameters
						{
							ValidIssuer = trustedIssuer.Id,
							ValidAudience = tokenService.Id,
							IssuerSigningToken = issuingToken,
							ClockSkew = Framework.Settings.ClockSkew.Allowed
						}, out securityToken);
				}
				catch (SecurityTokenExpiredException ex)
				{
					JwtTracer.Tracer.WriteWarning("The JWT token has expired: {0}", ex.Message);
					throw new ExpiredException(Security.Properties.Resources.TokenExpired, ex);
				}

				var jwtSecurityToken = (JwtSecurityToken)securityToken;

				// The relying party is looked up under the service's own id and is null when the
				// dictionary is missing or lacks that key.
				var relyingParty = tokenService.RelyingParties != null
					&& tokenService.RelyingParties.ContainsKey(tokenService.Id)
						? tokenService.RelyingParties[tokenService.Id]
						: null;

				// ValidFrom and ValidTo come from the validated token, while the principal and
				// URLs come from the payload parsed earlier from the same JWT.
				return new Token(tokenService.Id,
					idToken.ToClaimsPrincipal(tokenService.ClaimsPrincipalFactory),
					jwtSecurityToken.ValidFrom,
					jwtSecurityToken.ValidTo,
					idToken.ServiceUrl,
					idToken.RequestTokenTemplate,
					relyingParty,
					trustedIssuer);
			}
		}

		public static IClaimsPrincipal ToClaimsPrincipal(this OidcIdToken idToken,
			IClaimsPrincipalFactory claimsPrincipalFactory)
		{
			// User and DsAuthUser are both required; a missing one is reported as
			// ArgumentOutOfRangeException on idToken.
			if (claimsPrincipalFactory == null)
			{
				throw new ArgumentNullException("claimsPrincipalFactory");
			}

			if (idToken.User == null)
			{
				throw new ArgumentOutOfRangeException("idToken");
			}

			if (idToken.DsAuthUser == null)
			{
				throw new ArgumentOutOfRangeException("idToken");
			}

			var claims = new List<Claim>();

			// The directory claim is recreated only when both the account and at least one
			// attribute survived.
			if (!string.IsNullOrWhiteSpace(idToken.DsAuthUser.Account)
				&& idToken.DsAuthUser.DirectoryAttributes != null
				&& idToken.DsAuthUser.DirectoryAttributes.Count > 0)
			{
				claims.Add(new Claim(null,
					@"uri:obrotro.deliveryservices.claim.directoryproperties",
					idToken.DsAuthUser.Account,
					@"string",
					idToken.Issuer,
					idToken.DsAuthUser.DirectoryAttributes));
			}

			// All three wallet fields must be non-blank, otherwise no has-password claim is
			// produced at all.
			if (!string.IsNullOrWhiteSpace(idToken.WalletReference?.Index)
				&& !string.IsNullOrWhiteSpace(idToken.WalletReference.Key)
				&& !string.IsNullOrWhiteSpace(idToken.WalletReference.Expiry))
			{
				claims.Add(new Claim(null,
					@"uri:obrotro.deliveryservices.claim.hasPassword",
					bool.TrueString,
					HasPasswordClaim.ValueTypeName,
					idToken.Issuer,
					new Dictionary<string, string>
					{
						{HasPasswordClaim.WalletReferenceProperty, idToken.WalletReference.Index},
						{HasPasswordClaim.KeyProperty, idToken.WalletReference.Key},
						{HasPasswordClaim.ExpiryProperty, idToken.WalletReference.Expiry}
					}));
			}

			if (!string.IsNullOrWhiteSpace(idToken.User.Upn))
			{
				// FromString parses the wrapped attribute written by ToOidcToken, and only its
				// Value is kept, so the customer part is dropped.
				var userObrotroNetBiosAttribute = UniversalUserAttribute.FromString(idToken.User.Upn);

				if (!string.IsNullOrWhiteSpace(userObrotroNetBiosAttribute.Value))
				{
					claims.Add(StandardClaims.CreateUpnClaim(userObrotroNetBiosAttribute.Value, idToken.Issuer, idToken.Issuer));
				}
			}

			if (!string.IsNullOrWhiteSpace(idToken.User.Sid))
			{
				var userSidAttribute = UniversalUserAttribute.FromString(idToken.User.Sid);

				if (!string.IsNullOrWhiteSpace(userSidAttribute.Value))
				{
					var groups = new List<string>();

					if (idToken.Groups != null && idToken.Groups.Count > 0)
					{
						// Groups are emitted only when the user SID is present. Blank entries, and
						// entries whose parsed attribute is null or has a blank Value, are
						// skipped.
						groups.AddRange(idToken.Groups.Where(grp => !String.IsNullOrWhiteSpace(grp))
							.Select(grp => UniversalUserAttribute.FromString(grp))
							.Where(groupAttribute => !string.IsNullOrWhiteSpace(groupAttribute?.Value))
							.Select(groupAttribute => groupAttribute.Value));
					}

					claims.Add(SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null,
						idToken.Issuer,
						idToken.Issuer,
						userSidAttribute.Value,
						groups.ToArray()));
				}
			}

			if (!string.IsNullOrWhiteSpace(idToken.Subject))
			{
				claims.Add(AthenaSubjectClaim.Create(idToken.Subject, idToken.Issuer));
			}

			if (idToken.DsAuthUser.OtherClaims != null && idToken.DsAuthUser.OtherClaims.Count > 0)
			{
				claims.AddRange(
					idToken.DsAuthUser.OtherClaims.Select(
						other => other.ToClaim()));
			}

			// When an ICloudCustomer is registered, the rebuilt claims must contain an auth domain
			// claim for that customer, otherwise the token is rejected; with none registered, no
			// check is made.
			var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

			if (cloudCustomer != null)
			{
				var authDomainClaim = claims.FirstOrDefault(claim => claim.IsAuthDomainClaim());
				if (authDomainClaim == null
					|| !authDomainClaim.IsClaimForCustomer(cloudCustomer))
				{
					throw new ArgumentOutOfRangeException("idToken");
				}
			}

			// The identity's name, authentication type and authenticated flag are taken from
			// DsAuthUser as ToOidcToken recorded them.
			return
				claimsPrincipalFactory.CreatePrincipal(
					new IdentityBase(idToken.DsAuthUser.User, idToken.DsAuthUser.AuthenticationMethod, idToken.DsAuthUser.Authenticated),
					idToken.DsAuthUser.ImpersonationLevel,
					claims);
		}

		/// <summary>
		/// Converts the certificate into a JWT thumbprint
		/// </summary>
		/// <param name="certificate">The certificate to convert</param>
		/// <returns>The JWT style thumbprint</returns>
		public static string ToJwtThumbprint(this X509Certificate2 certificate)
		{
			// The hex thumbprint (40 characters for the SHA-1 value) becomes 20 bytes, which are
			// then encoded as websafe Base64.
			return certificate.Thumbprint.FromHex().ToWebsafeBase64();
		}

		#endregion
	}
}
