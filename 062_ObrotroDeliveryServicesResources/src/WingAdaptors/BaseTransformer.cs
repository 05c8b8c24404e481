/*
 * Wraps an IProvider so that every query result passes through a per-resource hook before it
 * reaches the caller. Both find methods forward the query and context to the wrapped provider.
 * They run each returned resource through TransformAndFilterResource and rebuild a QueryResult
 * that keeps the provider's status but holds only the resources the hook returned true for.
 * Derived classes supply the hook and may change resources in place. The wrapped provider can be
 * replaced through Source but never set to null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public abstract class BaseTransformer : ITransformer
    {
        protected BaseTransformer(IProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this.provider = provider;
        }

        public virtual async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            var queryResult = await provider
                .findResourcesAsync(query, env)
                .ConfigureAwait(continueOnCapturedContext: false);

            return new QueryResult(
                resources: TransformAndFilterResources(queryResult.Resources.ToArray()),
                status: queryResult.Status
            );
        }

        public virtual QueryResult findResources(Query query, Context env)
        {
            var queryResult = provider.findResources(query, env);

            return new QueryResult(
                resources: TransformAndFilterResources(queryResult.Resources.ToArray()),
                status: queryResult.Status
            );
        }

        protected Resource[] TransformAndFilterResources(Resource[] resources)
        {
            // Where calls the hook once for each resource and ToArray enumerates straight away, so
            // the hook's side effects run once per resource, including on resources it filters
            // out.
            return resources
                .Where(TransformAndFilterResource)
                .ToArray();
        }

        // This will be overridden by the deriving classes to transform
        // the resource and also to filter the resource accordingly.
        protected abstract bool TransformAndFilterResource(Resource resource);

        public IProvider Source
        {
            get { return provider; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                provider = value;
            }
        }

        public virtual void Dispose()
        {
        }

        private IProvider provider;
    }
}
