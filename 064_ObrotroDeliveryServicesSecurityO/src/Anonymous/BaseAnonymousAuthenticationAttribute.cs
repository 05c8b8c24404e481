using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.ObneZo.Anonymous
{
    /// <summary>
    /// This filter attribute is intended to support anonymous access 
    /// to ObrotroService functions, but it is abstract and must be used
    /// with its config based derived filter attribute class.
    /// </summary>
    public abstract class BaseAnonymousAuthenticationAttribute : ActionFilterAttribute
    {
        private static readonly Tracer tracer = ObneZoTracer.Tracer;

        /// <summary>
        /// One shared principal for every request and filter instance, so all anonymous callers get
        /// the same object.
        /// </summary>
        private static readonly IClaimsPrincipal anonymousClaimsPrincipal =
            AnonymousClaimsPrincipalUtilities.CreateAnonymousClaimsPrincipal();

        /// <summary>
        /// Determines if anonymous
        /// </summary>
        protected abstract bool IsAnonymous();

        /// <summary>
        /// Checks whether the consuming controller has authenticated 
        /// a user (either anonymous or authenticated).
        /// </summary>
        /// <param name="filterContext">hosting context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var obneZoConsumer = filterContext.Controller as IObneZoConsumer;

            // A principal already set by an earlier step is kept, so this filter never replaces a
            // real user with the anonymous one.
            if (obneZoConsumer != null && obneZoConsumer.ClaimsPrincipal != null)
                tracer.WriteVerbose("[BaseAnonymousAuthenticationAttribute] ClaimsPrincipal is not null");
            else
            {
                // Only asked when no principal is present, so the derived class is consulted just
                // for requests without a user.
                bool isAnonymous = IsAnonymous();

                tracer.WriteVerbose("[BaseAnonymousAuthenticationAttribute] Anonymous service?: {0}", isAnonymous);
        
                // A controller that does not implement IObneZoConsumer is passed through
                // untouched, even when anonymous access is enabled.
                if (isAnonymous && obneZoConsumer != null)
                {
                    tracer.WriteVerbose("[BaseAnonymousAuthenticationAttribute] Set anonymous identity: {0}",
                                        anonymousClaimsPrincipal);

                    obneZoConsumer.ClaimsPrincipal = anonymousClaimsPrincipal;
                }
            }
        }
    }
}
