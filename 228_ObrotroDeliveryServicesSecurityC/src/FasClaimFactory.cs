#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Web;
using Obrotro.Authentication.UserCredentialServices;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.ServiceLocator;

#endregion

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Fas
{
    /// <summary>
    ///   A claim factory that interacts with the Federated Authenticastion Service to gather
    ///   logon evidence information.
    /// </summary>
    public class FasClaimFactory : StandardClaimsFactory
    {
        /// <summary>
        ///   Gets the fas factory.
        /// </summary>
        /// <value> The fas factory. </value>
        public IFasFactory FasFactory { get; private set; }

        /// <summary>
        ///   Initializes a new instance of the <see cref="FasClaimFactory" /> class.
        /// </summary>
        /// <param name="directoryClaimFactory"> The directory claim factory. </param>
        /// <param name="fasFactory"> The fas factory. </param>
        public FasClaimFactory(IDirectoryClaimFactory directoryClaimFactory, IFasFactory fasFactory)
            : base(directoryClaimFactory)
        {
            if (fasFactory == null)
                throw new ArgumentNullException(@"fasFactory");

            FasFactory = fasFactory;
        }


        /// <summary>
        ///   Initializes a new instance of the <see cref="FasClaimFactory" /> class.
        /// </summary>
        /// <param name="directoryClaimFactory"> The directory claim factory. </param>
        protected FasClaimFactory(IDirectoryClaimFactory directoryClaimFactory)
            : base(directoryClaimFactory)
        {
            FasFactory = new StandardFasFactory();
        }

        /// <summary>
        ///   Returns a read-only set of claims that were already built along with FAS generated claims.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="requestToken"> The request token containing request parameters. </param>
        /// <param name="result"> The authentication result that was seen by the login controller. </param>
        /// <param name="issuer"> The issuer of the security token. </param>
        /// <param name="originalIssuer"> The original issuer of the security token. </param>
        /// <param name="additionalClaims"> Additional claims to be included in the token. </param>
        public override IEnumerable<Claim> BuildClaims(HttpContextBase httpContext, RequestToken requestToken,
                                                       AuthenticationResult result, string issuer, string originalIssuer,
                                                       IEnumerable<Claim> additionalClaims)
        {
            // The standard claims are copied into a list so that the FAS claims can be appended to
            // them. This list is returned in every path that does not throw.
            List<Claim> standardClaims = base.BuildClaims(httpContext, requestToken, result, issuer, originalIssuer,
                                                          additionalClaims).ToList();

            // Get UPN from standard claims
            string upn = GetUpn(standardClaims);

            // A missing UPN always fails sign-in, whatever the CollectFasEvidence setting is,
            // because this check sits outside the try block.
            if (string.IsNullOrWhiteSpace(upn))
                throw new MissingUpnException();

            FederatedAuthenticationServer server = null;

            // And here's where the code for fas-ness is
            try
            {
                // SelectServer runs inside the try block, so errors while picking a server follow
                // the same rule as the others: they are rethrown when evidence collection is on,
                // and only traced when it is off.
                server = SelectServer(upn, httpContext, result, standardClaims);

                if (server == null)
                {
                    ClaimsSpecializationsTracer.Tracer.WriteError(
                        @"[FasClaimFactory] No Federated Authentication Service was selected");

                    // When evidence collection is on, the lack of a server is raised as a fault so
                    // that sign-in fails. When it is off, the standard claims come back without
                    // FAS claims.
                    if (CollectFasEvidence)
                        throw new FaultException<FederatedAuthenticationServerFault>(
                            new FederatedAuthenticationServerFault {Reason = (int)FederatedAuthenticationServerFault.
                                                                                ReasonCode.AccessDenied});
                    return standardClaims;
                }

                // GetSecurityIdentifier can return null when there is no sid claim, and that null
                // is passed to PrepareIdentity as it is.
                SecurityIdentifier userSid = GetSecurityIdentifier(standardClaims);
                string userRule = GetUserRule(httpContext, result, standardClaims);
                string securityContext = GetSecurityContext(httpContext, result, standardClaims);
                string disposition = GetDisposition(httpContext, result, standardClaims);
                // This is null unless CollectFasEvidence is true, and it is passed to
                // PrepareIdentity either way.
                LogonEvidence evidence = GetLogonEvidence(httpContext, result, standardClaims);

                // Call FAS.PrepareIdentity(...)
                ClaimsSpecializationsTracer.Tracer.WriteVerbose(
                    @"[FasClaimFactory] Call FAS.PrepareIdentity() for: {0} with sid: {1} rule: {2} security context: {3} disposition: {4} logon evidences: {5}",
                    upn, userSid, userRule ?? "<null>", securityContext ?? "<null>", disposition ?? "<null>",
                    evidence == null ? "<null>" : evidence.Count.ToString());

                // If this call throws, no FasServerClaim or HasFasEvidenceClaim is added. When
                // evidence collection is off, sign-in still continues with only the standard
                // claims.
                server.PrepareIdentity(userPrincipalName: upn, sid: userSid, userRole: userRule,
                                       securityContext: securityContext, disposition: disposition, evidence: evidence);

                // ok, we prepared the identity and we stored the server that was utilised in a security token claim and we now might as well tell the caller
                standardClaims.Add(new FasServerClaim(null, issuer, originalIssuer, server.Address));

                // Interpret configuration at login time: Only populate the HASFASEVIDENCE claim type when the evidence needs to be collected
                if (CollectFasEvidence)
                    standardClaims.Add(HasFasEvidenceClaim.CreateHasFasEvidenceClaim(subject: null, issuer: issuer,
                                                                                     original: originalIssuer,
                                                                                     evidence: evidence ??
                                                                                               new LogonEvidence(),
                                                                                               lifetime:
                                                                                                   TimeSpan.Parse(
                                                                                                       requestToken.
                                                                                                           RequestedLifetime)));
            }
            catch (FaultException<FederatedAuthenticationServerFault> exc)
            {
                // When evidence collection is on, a FAS fault ends sign-in after it is logged.
                // When it is off, the fault is traced and the standard claims are returned.
                if (CollectFasEvidence)
                {
                    ClaimsSpecializationsTracer.Tracer.WriteError(
                        @"[FasClaimFactory] A terminal error occurred interacting with the Federated Authentication Service: {0}",
                        exc);
                    FasLogger.LogFederatedAuthenticationServerFault("PrepareIdentity", server, exc);
                    throw;
                }

                ClaimsSpecializationsTracer.Tracer.WriteError(
                    @"[FasClaimFactory] An error occurred, but is ignored, when interacting with the Federated Authentication Service: {0}",
                    exc);
            }
            catch (Exception exc)
            {
                // This also covers FasEvidenceClaimInvalidException, wallet errors and a failed
                // TimeSpan.Parse of RequestedLifetime, all of which happen after PrepareIdentity
                // has already succeeded.
                if (CollectFasEvidence)
                {
                    ClaimsSpecializationsTracer.Tracer.WriteError(
                        @"[FasClaimFactory] An error occurred: {0}", exc);
                    FasLogger.LogGeneralException("PrepareIdentity", server, exc);
                    throw;
                }

                ClaimsSpecializationsTracer.Tracer.WriteError(@"[FasClaimFactory] An error occurred, but is ignored: {0}",
                                                              exc);
            }

            // If an exception was ignored, the list may hold any claims added before it was
            // thrown, for example the FasServerClaim without the HasFasEvidenceClaim.
            return standardClaims;
        }

        /// <summary>
        ///   Gets the user rule.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="result"> The result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        /// <returns> </returns>
        protected virtual string GetUserRule(HttpContextBase httpContext, AuthenticationResult result,
                                             List<Claim> standardClaims)
        {
            return null;
        }

        /// <summary>
        ///   Gets the security context.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="result"> The result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        /// <returns> </returns>
        protected virtual string GetSecurityContext(HttpContextBase httpContext, AuthenticationResult result,
                                                    List<Claim> standardClaims)
        {
            return null;
        }

        /// <summary>
        ///   Gets the disposition.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="result"> The result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        /// <returns> </returns>
        protected virtual string GetDisposition(HttpContextBase httpContext, AuthenticationResult result,
                                                List<Claim> standardClaims)
        {
            return null;
        }

        /// <summary>
        ///   Manages the logon evidence.
        /// </summary>
        /// <param name="logonEvidence"> The logon evidence. </param>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="result"> The result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        protected virtual void ManageLogonEvidence(LogonEvidence logonEvidence, HttpContextBase httpContext,
                                                   AuthenticationResult result, List<Claim> standardClaims) {}

        /// <summary>
        ///   Selects a FAS to use in PrepareIdentity...if null...then no logon evidence was saved to service.
        /// </summary>
        /// <param name="userUpn"> The user principal name. </param>
        /// <param name="httpContext"> The HTTP context. </param>
        /// <param name="result"> The authentication result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        /// <returns> </returns>
        /// <remarks>
        ///   Default behavior is to use the FAS factory to identify a FAS
        /// </remarks>
        protected virtual FederatedAuthenticationServer SelectServer(string userUpn, HttpContextBase httpContext,
                                                                     AuthenticationResult result,
                                                                     List<Claim> standardClaims)
        {
            // A null result here makes BuildClaims skip FAS, or fail when evidence collection is
            // on.
            return FasFactory.Pick(userUpn);
        }

        /// <summary>
        ///   Gets a value indicating whether FAS and/or Logon Evidence is needed to be collected.
        /// </summary>
        /// <value> <c>true</c> if [collect fas evidence]; otherwise, <c>false</c> . </value>
        protected static bool CollectFasEvidence
        {
            get
            {
                // The settings are read on every access. When no AuthenticationSettings instance
                // is registered, evidence collection counts as off.
                AuthenticationSettings resource = ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>();
                return resource != null && resource.CollectFasEvidence;
            }
        }

        /// <summary>
        ///   Gets the logon evidence.
        /// </summary>
        /// <param name="httpContext"> The HTTP context. </param>
        /// <param name="result"> The result. </param>
        /// <param name="standardClaims"> The standard claims. </param>
        /// <returns> </returns>
        protected LogonEvidence GetLogonEvidence(HttpContextBase httpContext, AuthenticationResult result,
                                                 List<Claim> standardClaims)
        {
            // When evidence collection is off, nothing is read from the request and the
            // ManageLogonEvidence hook is not called.
            if (!CollectFasEvidence)
                return null;

            // A new empty LogonEvidence is used when the request holds none, so overrides of
            // ManageLogonEvidence always receive a non-null instance that they may fill in.
            LogonEvidence logonEvidence = httpContext.GetLogonEvidence() ?? new LogonEvidence();

            ManageLogonEvidence(logonEvidence, httpContext, result, standardClaims);

            return logonEvidence;
        }

        /// <summary>
        ///   Gets the UPN.
        /// </summary>
        /// <param name="claims"> The claims. </param>
        /// <returns> </returns>
        protected static string GetUpn(ICollection<Claim> claims)
        {
            // The UPN claim takes priority. The directory-properties claim is only used as a
            // fallback, and its userPrincipalName property is read from there.
            Claim upnClaim = Claim.FindClaims(claims, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn").FirstOrDefault();
            if (upnClaim != null)
                return upnClaim.Value;

            Claim dirPropertiesClaim = Claim.FindClaims(claims, "uri:obrotro.deliveryservices.claim.directoryproperties").FirstOrDefault();

            if (dirPropertiesClaim == null)
                return null;

            return dirPropertiesClaim.Properties == null
                   || !dirPropertiesClaim.Properties.ContainsKey("userPrincipalName")
                       ? null
                       : dirPropertiesClaim.Properties["userPrincipalName"];
        }

        /// <summary>
        ///   Gets the security identifier from a collection of claims.
        /// </summary>
        /// <param name="claims"> The claims. </param>
        /// <returns> A Security Identifier or null. </returns>
        protected static SecurityIdentifier GetSecurityIdentifier(ICollection<Claim> claims)
        {
            Claim sidClaim = Claim.FindClaims(claims, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid").FirstOrDefault();
            // This assumes that User() on the sid claim returns a string form that
            // SecurityIdentifier accepts. If it does not, the constructor throws inside the
            // caller's try block.
            return sidClaim == null ? null : new SecurityIdentifier(sidClaim.User());
        }
    }
}
