/*
 * Lets an action or controller opt out of specific filters. ExcludingFilterProvider wraps the
 * other filter providers, gathers the FilterType of every ExcludeFilterAttribute they return, and
 * drops each filter whose runtime type equals one of those types.
 */
using System;
using System.Linq;
using System.Web.Mvc;

namespace Obrotro.Web.Proxy.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class ExcludeFilterAttribute : FilterAttribute
    {
        public ExcludeFilterAttribute(Type filterType)
        {
            FilterType = filterType;
        }

        public Type FilterType { get; private set; }
    }

    public class ExcludingFilterProvider : IFilterProvider
    {
        private readonly FilterProviderCollection filterProviders;

        public ExcludingFilterProvider(IFilterProvider[] providers)
        {
            filterProviders = new FilterProviderCollection(providers);
        }

        public System.Collections.Generic.IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            // ToArray queries the wrapped providers once, and the two queries below both run over
            // this array.
            var filters = filterProviders.GetFilters(controllerContext, actionDescriptor).ToArray();
            var filterTypesToRemove = filters.Where(f => f.Instance is ExcludeFilterAttribute).Select(f => ((ExcludeFilterAttribute)f.Instance).FilterType);
            // Matching is on exact type, so a subclass of an excluded filter type stays in the
            // list.
            var filteredFilters = filters.Where(f => !filterTypesToRemove.Contains(f.Instance.GetType()));
            return filteredFilters;
        }
    }
}
