/*
 * Wraps an IProvider so that each query result it returns is changed in place, resource by
 * resource, before it reaches the caller. Both find methods pass the query and context unchanged
 * to the current provider, then call the subclass's TransformResource on each entry of the
 * result's Resources list. The provider can be replaced through Source but can never be set to
 * null.
 */
using System;
using System.Threading.Tasks;

namespace com.obrotro.wing.core
{
    public abstract class BaseTransformer : ITransformer
    {
        IProvider provider;

        protected BaseTransformer(IProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            this.provider = provider;
        }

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

        public virtual async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            var baseResult = await provider.findResourcesAsync(query, env);

            TransformResources(baseResult);

            return baseResult;
        }

        public virtual QueryResult findResources(Query query, Context env)
        {
            var baseResult = provider.findResources(query, env);

            TransformResources(baseResult);

            return baseResult;
        }

        public virtual void Dispose()
        {
        }

        private void TransformResources(QueryResult baseResult)
        {
            // A null result or a null Resources list is returned untouched, so TransformResource
            // is never called for a missing collection.
            if (baseResult != null && baseResult.Resources != null)
            {
                baseResult.Resources.ForEach(TransformResource);
            }
        }

        protected abstract void TransformResource(Resource resource);
    }
}
