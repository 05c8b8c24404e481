/*
 * Base for self-contained providers. Subclasses implement both query methods and a component
 * description, and inherit a Dispose that does nothing.
 */
using System.Threading.Tasks;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public abstract class BaseProvider : IProvider
    {
        protected BaseProvider()
        {
        }

        public abstract Task<QueryResult> findResourcesAsync(Query query, Context env);
        public abstract QueryResult findResources(Query query, Context env);
        public abstract string ComponentDescription { get; }

        /// <summary>
        /// Empty by default; a subclass that holds something to release overrides it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
