/*
 * An MVC action filter that reads a session manager token from the Authorization header before the
 * action runs, but only when a feature toggle is on and session manager trusted issuers are
 * configured. It skips requests whose controller already has a claims principal. Otherwise it
 * hands the header to SessionManagerTokenHelpers, puts the result in the action parameter
 * "sessionManagerData", and gives the controller a shared anonymous principal. Settings, toggle
 * state and store name come from service location and are cached on the attribute instance. Any
 * failure is traced and turns the result into 403 Forbidden.
 */
using System;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
using Obrotro.DeliveryServices.Security.ObneZo.Properties;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.Security.ObneZo.SessionManager
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Base class for session manager authentication attriutes. 
    /// Must implement ActionFilterAttribute to work.
    /// </summary>
    public abstract class BaseSessionManagersAuthenticationAttribute : ActionFilterAttribute
    {
        #region Constants

        /// <summary>
        /// The header name.
        /// </summary>
        public static readonly string AuthorizationHeaderName = "Authorization";

        private static readonly Tracer Tracer = ObneZoTracer.Tracer;

        /// <summary>
        /// Built once per type and handed to every IObneZoConsumer controller that presents a
        /// token.
        /// </summary>
        private static readonly IClaimsPrincipal AnonymousClaimsPrincipal = AnonymousClaimsPrincipalUtilities.CreateAnonymousClaimsPrincipal();
        private const string FeatureToggleName = "Obrotro.DeliveryServices.DazzleResourcesController.AnonymousPrelaunch";
        #endregion

        #region Private fields
        /// <summary>
        /// Null means not yet resolved; it stays null while no IFeatureToggleState is registered.
        /// </summary>
        private bool? _isEnabled;

        private SessionManagerSettings _sessionManagerSettings;

        private string _storeName;
        #endregion

        #region Protected properties
        protected bool IsEnabled
        {
            get
            {
                // The value is cached only once a toggle service is found; with none, the getter
                // returns false and retries on the next read.
                if (this._isEnabled == null)
                {
                    var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
                    if (featureToggleState != null)
                    {
                        this._isEnabled = featureToggleState.IsEnabled(FeatureToggleName);
                    }
                }

                return this._isEnabled ?? false;
            }
        }

        protected SessionManagerSettings SessionManagerSettings
        {
            get
            {
                // A null lookup result is not cached, so a missing registration is looked up again
                // on each access.
                if (this._sessionManagerSettings == null)
                {
                    this._sessionManagerSettings = ServiceLocation.GetInstanceOrDefault<SessionManagerSettings>();
                }
                return this._sessionManagerSettings;
            }
        }

        protected string StoreName
        {
            get
            {
                // If RoutingSettings is missing or its ServiceName is null, this stays null and is
                // looked up again on the next read.
                if (_storeName == null)
                {
                    var route = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
                    _storeName = route?.ServiceName;
                }
                return this._storeName;
            }
        }
        #endregion

        public override
            void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                // Each early return leaves filterContext.Result unset, so the action still runs
                // without session manager data.
                if (!this.IsEnabled)
                {
                    Tracer.WriteVerbose(
                        "[BaseSessionManagerAuthenticationAttribute] Anonymous prelaunch feature disabled.");
                    return;
                }

                if (this.SessionManagerSettings == null || this.SessionManagerSettings.TrustedIssuers == null
                    || this.SessionManagerSettings.TrustedIssuers.Count <= 0)
                {
                    Tracer.WriteVerbose(
                        "[BaseSessionManagerAuthenticationAttribute] No session manager trusted issuers were found in session manager config.");
                    return;
                }

                // A principal already set on the controller is kept, and no token is processed.
                if (filterContext.Controller as IObneZoConsumer != null
                    && ((IObneZoConsumer)filterContext.Controller).ClaimsPrincipal != null)
                {
                    Tracer.WriteVerbose(
                        "[BaseSessionManagerAuthenticationAttribute] ClaimsPrincipal is not null");
                    return;
                }

                string authorization = filterContext.HttpContext.Request.Headers[AuthorizationHeaderName];

                // Contains rather than StartsWith, because the helper finds the scheme by index
                // anywhere in the header.
                if (string.IsNullOrEmpty(authorization) || !authorization.Contains(SessionManagerTokenHelpers.SessionManagerAuthScheme))
                {
                    Tracer.WriteVerbose("[BaseSessionManagerAuthenticationAttribute] No session manager token found.");
                    return;
                }

                Tracer.WriteVerbose("[BaseSessionManagerAuthenticationAttribute] Processing SessionManager token.");

                var tokenHelper = new SessionManagerTokenHelpers(this.SessionManagerSettings, this.StoreName);

                // MVC binds this only if the action has a parameter named sessionManagerData; it
                // is set even when the controller is not IObneZoConsumer.
                filterContext.ActionParameters["sessionManagerData"] =
                    tokenHelper.ProcessSessionManagerAuthHeader(authorization);

                if (filterContext.Controller is IObneZoConsumer)
                {
                    Tracer.WriteVerbose(
                        "[BaseSessionManagerAuthenticationAttiribute] Set anonymous identity: {0}",
                        AnonymousClaimsPrincipal);

                    ((IObneZoConsumer)filterContext.Controller).ClaimsPrincipal =
                        AnonymousClaimsPrincipal;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError(
                    "[BaseSessionManagerAuthenticationAttribute] Session Manager token processing failed: Exception\n {0}",
                    ex);

                // Setting Result stops the action; this covers the helper's InvalidTokenException
                // and errors thrown by its constructor from bad settings.
                filterContext.Result = new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
        }
    }
}
