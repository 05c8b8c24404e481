using System;
using System.Collections.Generic;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.CoreUtilities;
using config.config;
using System.Linq;
using System.Configuration;

namespace PublicAPI.coreapi
{

	/// <summary>
	/// Utilities for working with <see cref="IProvider"/> implementations.
	/// </summary>
	public static class ProviderUtilities
	{
		/// <summary>
		/// Finds the farm server after resolving the provider chain.
		/// </summary>
		/// <param name="sourceChain">The source chain to inspect</param>
		/// <returns>The farm servers if found. Otherwise an empty list.</returns>
		public static List<string> FindFarmServers(this IProvider sourceChain)
		{
			// Exactly one ISource is required. Zero or several throw a
			// ConfigurationErrorsException, and the message lists the sources found.
			var sources = FindProvidersByType<ISource>(sourceChain);
			
			if (sources.Count != 1)
			{
				var message = String.Format(Properties.ConfigResources.MultipleSourceChainMessage,
                    sources.ToArrayString(","));
				throw new ConfigurationErrorsException(message);
			}

            // A single source that is not an IMpsSource yields an empty list, not an exception.
            var source = sources.FirstOrDefault() as IMpsSource;

            if (source == null)
            {
                return new List<string>();
            }

            return source.GetServers();
		}

        /// <summary>
        /// Finds the farm after resolving the provider chain.
        /// </summary>
        /// <param name="sourceChain">The source chain to inspect</param>
        /// <returns>The farm name.</returns>
        public static string GetFarmNameFromChain(this IProvider sourceChain)
        {
            // Same single-source rule as FindFarmServers, but any ISource type is accepted here.
            var sources = FindProvidersByType<ISource>(sourceChain);

            if (sources.Count != 1)
            {
                var message = String.Format(Properties.ConfigResources.MultipleSourceChainMessage,
                    sources.ToArrayString(","));
                throw new ConfigurationErrorsException(message);
            }
            // Count is known to be 1 at this point, so First cannot throw.
            return sources.First().Name;
        }

        /// <summary>
        /// Finds all instances of a given type in the provider tree.
        /// </summary>
        /// <typeparam name="T">The type to look for.</typeparam>
        /// <param name="provider">The provider tree to inspect.</param>
        /// <returns>Collection of found providers.</returns>
        public static List<T> FindProvidersByType<T>(this IProvider provider) 
        {
            var found = new List<T>();

            // Results come back in depth-first pre-order: a provider appears before anything
            // beneath it.
            VisitProviderTree(provider, prov => CollectIfCorrectType(prov,found));

            return found;
        }

        /// <summary>
        /// Finds all providers in the chain that match a given filter.
        /// </summary>
        /// <param name="provider">The root of the provider tree.</param>
        /// <param name="filter">The predicate that determines whether a provider matches the criteria.</param>
        /// <returns>Collection of found providers.</returns>
        public static List<IProvider> FindProvidersWhere(IProvider provider, Predicate<IProvider> filter)
        {
            var found = new List<IProvider>();

            VisitProviderTree(provider, prov => CollectIf(prov, filter, found));

            return found;
        }

        /// <summary>
        /// Walks the tree with an explicit stack, so deep chains do not grow the call stack. A null
        /// root visits nothing.
        /// </summary>
        public static void VisitProviderTree(IProvider root, Action<IProvider> visitorAction)
        {
            if (root == null)
            {
                return;
            }

            var stack = new Stack<IProvider>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var provider = stack.Pop();
                visitorAction(provider);

                if (provider is ITransformer transformer)
                {
                    // A null Source is pushed as well, and is then passed to the visitor action as
                    // null.
                    stack.Push(transformer.Source);
                }
                else if (provider is IAggregator aggregator)
                {
                    // Children are pushed in reverse so the first source is popped first. This
                    // keeps visit order equal to declared order.
                    var reversedChildren = Enumerable.Reverse(aggregator.Sources);
                    foreach (var child in reversedChildren)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        private static void CollectIfCorrectType<T>(object candidate, ICollection<T> collected)
        {
            // A null candidate never matches, because "is T" is false for null.
            if (candidate is T)
            {
                collected.Add((T)candidate);
            }
        }

        private static void CollectIf<T>(T candidate, Predicate<T> test, ICollection<T> collected)
        {
            // The predicate can be called with null when a transformer's Source is null.
            if (test(candidate))
            {
                collected.Add(candidate);
            }
        }
    }
}
