/*
 * Hybrid accessor whose fallback outside web requests gives each resolution its own fresh scope.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles
{
    public class HybridPerWebRequestTransientScopeAccessor : HybridPerWebRequestScopeAccessor
    {
        public HybridPerWebRequestTransientScopeAccessor()
            : base(new TransientScopeAccessor())
        {
        }
    }
}
