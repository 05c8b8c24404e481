/*
 * Picks a Windsor lifetime scope for each resolution. Inside an HTTP request, with the
 * per-web-request module running, it uses the web-request scope. Otherwise it falls back to the
 * accessor passed to the constructor. Both accessors live as long as this object and are disposed
 * together.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles
{
    using System;
    using System.Web;

    using Castle.MicroKernel.Context;
    using Castle.MicroKernel.Lifestyle;
    using Castle.MicroKernel.Lifestyle.Scoped;

    public class HybridPerWebRequestScopeAccessor : IScopeAccessor
    {
        #region fields
        private readonly IScopeAccessor secondaryScopeAccessor;
        private readonly IScopeAccessor webRequestScopeAccessor = new WebRequestScopeAccessor();
        #endregion
        #region constructors
        public HybridPerWebRequestScopeAccessor(IScopeAccessor secondaryScopeAccessor)
        {
            if (secondaryScopeAccessor == null)
            {
                throw new ArgumentNullException("secondaryScopeAccessor");
            }

            this.secondaryScopeAccessor = secondaryScopeAccessor;
        }
        #endregion
        #region methods
        public ILifetimeScope GetScope(CreationContext context)
        {
            // Both conditions must hold, so a call made outside any HTTP context, such as from a
            // background thread or a test, takes the secondary path.
            if (HttpContext.Current != null && PerWebRequestLifestyleModuleUtils.IsInitialized)
            {
                return webRequestScopeAccessor.GetScope(context);
            }

            return secondaryScopeAccessor.GetScope(context);
        }

        public void Dispose()
        {
            webRequestScopeAccessor.Dispose();
            secondaryScopeAccessor.Dispose();
        }
        #endregion
    }
}
