/*
 * Returns a new DefaultLifetimeScope on every GetScope call, so no scope is shared between
 * resolutions, and Dispose has nothing to release.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles
{
    using Castle.MicroKernel.Context;
    using Castle.MicroKernel.Lifestyle.Scoped;

    public class TransientScopeAccessor : IScopeAccessor
    {
        #region methods
        public ILifetimeScope GetScope(CreationContext context)
        {
            return new DefaultLifetimeScope(null);
        }

        public void Dispose()
        {
        }
        #endregion
    }
}
