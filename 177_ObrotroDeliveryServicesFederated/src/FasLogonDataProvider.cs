using System;
using System.ServiceModel;
using System.Web;

using Obrotro.Authentication.UserCredentialServices;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces;
using Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Diagnostics;
using Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Properties;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Fas;

namespace Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider
{
    /// <summary>
    /// Turns a signed-in principal into logon data by asking one selected FAS server to assert the
    /// user's UPN. Failures surface as FasException, or as FasEvidenceException when the user must
    /// sign in again.
    /// </summary>
    public class FasLogonDataProvider : IVdaLogonDataProvider
    {
        public IFasFactory FasFactory { get; }

        public FasLogonDataProvider(IFasFactory fasFactory)
        {
            if (fasFactory is null)
                throw new ArgumentNullException("fasFactory");

            FasFactory = fasFactory;
        }

        /// <summary>
        /// Lets subclasses that are built without arguments fall back to StandardFasFactory.
        /// </summary>
        protected FasLogonDataProvider()
            : this(new StandardFasFactory())
        {
        }

        /// <summary>
        /// The main entry point for the logon data provider, returns an implementation of the VdaLogonData type
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public VdaLogonData GetVdaLogonData(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
            if (claimsPrincipal is null)
            {
                throw new FasException(Resources.Claims_principal_not_found);
            }

            // A principal without a UPN is rejected before any server is chosen or any hook runs.
            var upn = claimsPrincipal.GetUpn();
            if (upn is null)
            {
                throw new FasException(Resources.User_principal_name_not_found);
            }

            // The server is chosen before the customization hooks run. A failure here is reported
            // as Fas_Server_Not_Selected, never as Customization_Error.
            var fas = SelectFasServer(claimsPrincipal, httpContext, upn);

            var sidClaim = claimsPrincipal.FirstSecurityIdentifierClaim();
            // The SID stays null when the principal has no SID claim, and AssertIdentity then
            // receives null.
            var sid = sidClaim != null ? new System.Security.Principal.SecurityIdentifier ( sidClaim.User() ) : null;

            string rule;
            string securityContext;
            string disposition;

            LogonEvidence evidence;

            // Any exception from the four hooks is wrapped as Customization_Error with the
            // original kept as the inner exception. This includes an override of
            // ManageLogonEvidence, which runs inside GetLogonEvidence.
            try
            {
                rule = this.GetUserRule(claimsPrincipal, httpContext);

                securityContext = this.GetSecurityContext(claimsPrincipal, httpContext);

                disposition = this.GetDisposition(claimsPrincipal, httpContext);

                evidence = this.GetLogonEvidence(claimsPrincipal, httpContext);

                TraceHelper.Tracer.WriteVerbose 
                (
                    "[FasLogonDataProvider.GetVdaLogonData] Call FAS.AssertIdentity() with: {0} and sid: {1} rule: {2} security context: {3} disposition: {4} logon evidences: {5}",
                    upn,
                    sid,
                    rule == null ? "<null>" : rule,
                    securityContext == null ? "<null>" : securityContext,
                    disposition == null ? "<null>" : disposition,
                    evidence == null ? null : evidence.Count.ToString ()
                );
            }
            catch (Exception ex)
            {
                throw new FasException(Resources.Customization_Error, ex);
            }

            string opaqueData;

            try
            {
                opaqueData = fas.AssertIdentity(upn, sid, rule, securityContext, disposition, evidence);
            }
            catch (FaultException<FederatedAuthenticationServerFault> fex)
            {
                TraceHelper.Tracer.WriteVerbose
                (
                    "[FasLogonDataProvider.GetVdaLogonData] An error occurred calling AssertIdentity: {0} Additional Details: {1}", 
                    fex.Detail.Reason, 
                    string.IsNullOrWhiteSpace ( fex.Detail.Details ) ? "Not specified" : fex.Detail.Details
                );

                FasLogger.LogFederatedAuthenticationServerFault("AssertIdentity", fas, fex);

                // If we get an invalid identity or not authorized for the user, we need to indicate it's an evidence exception so we can signal to 
                // redo the login process.
                if (fex.Detail.Reason == FederatedAuthenticationServerError.ErrorInvalidIdentity || fex.Detail.Reason == FederatedAuthenticationServerError.ErrorNotAuthorized)
                {
                    // This exception carries no message or inner exception. It is thrown from a
                    // catch clause, so the sibling catch (Exception) below does not wrap it.
                    throw new FasEvidenceException();
                }

                // Every other fault reason becomes a generic FasException, and the fault is kept
                // as the inner exception.
                throw new FasException(Resources.Unknown_Error_Interacting_With_Fas, fex);
            }
            catch (Exception ex)
            {
                // Non-fault failures, such as communication errors, are logged and then wrapped
                // the same way.
                FasLogger.LogGeneralException("AssertIdentity", fas, ex);
                throw new FasException(Resources.Unknown_Error_Interacting_With_Fas, ex);
            }

            // Only null is rejected here; an empty string is passed through as logon data.
            if (opaqueData == null)
            {
                throw new FasException(Resources.No_Logon_Data_Was_Returned_By_Fas);
            }

            TraceHelper.Tracer.WriteVerbose
            (
                "[FasLogonDataProvider.GetVdaLogonData] Returning Vda logon data: {0} for type: {1}",
                opaqueData,
                VdaLogonDataTypes.ObneZoenticationAssertion
            );

            // The account name is always the UPN with domain type NT, and the data type is always
            // ObneZoenticationAssertion.
            var result = new VdaLogonData { AccountInfo = new AccountInfo { Username = upn, DomainType = DomainType.NT }, Data = opaqueData, DataType = VdaLogonDataTypes.ObneZoenticationAssertion };
            return result;
        }

        /// <summary>
        /// Gets the rule for user.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <param name="httpContext">The HTTP context.</param>
        /// <returns>
        /// User rule or null.
        /// </returns>
        /// <remarks>
        /// By default, null will be specified when calling FAS.AssertIdentity.
        /// A user rule maps the identity of a user to a user account (domain or local account). Rules only apply to local access.
        /// </remarks>
        protected virtual string GetUserRule(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
            return null;
        }

        /// <summary>
        /// Gets the security context.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <param name="httpContext">The HTTP context.</param>
        /// <returns>
        /// Security context or null.
        /// </returns>
        /// <remarks>
        /// By default, null will be specified when calling FAS.AssertIdentity.
        /// A security context defines a configurable scope to apply different security policies to different users,
        /// based on defined security tags (which can be assigned to back-end services and resources).
        /// </remarks>
        protected virtual string GetSecurityContext(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
            return null;
        }

        /// <summary>
        /// Gets the disposition.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <param name="httpContext">The HTTP context.</param>
        /// <returns>
        /// Disposition or null.
        /// </returns>
        /// <remarks>
        /// By default, null will be specified when calling FAS.AssertIdentity.
        /// Used to indicate whether the identity assertion is a final outcome of a user’s attempt to access the application,
        /// or whether the user has made only a partial successful attempt. A disposition value of “Partial” indicates only a partial success:
        /// further user actions are required to complete the access attempt. A disposition value of “Final” indicates that the result is definitive,
        /// and the user should not be prompted for any further actions.
        /// </remarks>
        protected virtual string GetDisposition(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
            return null;
        }

        /// <summary>
        /// Selects the server.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <param name="httpContext">The HTTP context.</param>
        /// <param name="upn">The UPN.</param>
        /// <returns>
        /// FAS Server
        /// </returns>
        /// <remarks>
        /// Used to control the selection of specific servers in a FAS farm.
        /// </remarks>
        protected virtual FederatedAuthenticationServer SelectServer(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext, string upn)
        {
            // A server address in the principal's claim takes precedence. Only the first such
            // claim is used. Without one, the factory picks a server from the UPN.
            var fasClaim = claimsPrincipal.FirstFasServerClaim();

            if (fasClaim == null)
            {
                return FasFactory.Pick(upn);
            }

            return FasFactory.Get(fasClaim.Address());
        }

        /// <summary>
        /// Manages the logon evidence.
        /// 
        /// Entry-point for custom logic to manage evidence saved in the principal in the provider.
        /// </summary>
        /// <param name="logonEvidence">The logon evidence.</param>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <param name="httpContext">The HTTP context.</param>
        protected virtual void ManageLogonEvidence(LogonEvidence logonEvidence, IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
        }

        /// <summary>
        /// Both an exception from SelectServer and a null return end as Fas_Server_Not_Selected.
        /// Only the exception case keeps an inner exception.
        /// </summary>
        private FederatedAuthenticationServer SelectFasServer(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext, string upn)
        {
            FederatedAuthenticationServer selectedServer;

            try
            {
                selectedServer = SelectServer(claimsPrincipal, httpContext, upn);
            }
            catch (Exception ex)
            {
                throw new FasException(Resources.Fas_Server_Not_Selected, ex);
            }

            if (selectedServer is null)
            {
                TraceHelper.Tracer.WriteError("[FasLogonDataProvider.GetVdaLogonData] No Federated Authentication Service was selected");

                throw new FasException(Resources.Fas_Server_Not_Selected);
            }

            return selectedServer;
        }

        /// <summary>
        /// Returns null when the principal has no evidence claim or that claim yields none.
        /// ManageLogonEvidence runs only for non-null evidence. The same instance is then passed to
        /// AssertIdentity, so changes an override makes to it are sent to the server.
        /// </summary>
        protected LogonEvidence GetLogonEvidence(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext)
        {
            LogonEvidence evidence = null;

            var logonEvidence = claimsPrincipal.FirstHasFasEvidenceClaim();
            if (logonEvidence != null)
            {
                evidence = logonEvidence.GetLogonEvidence();
            }

            if (evidence != null)
            {
                this.ManageLogonEvidence(evidence, claimsPrincipal, httpContext);
            }

            return evidence;
        }
    }
}
