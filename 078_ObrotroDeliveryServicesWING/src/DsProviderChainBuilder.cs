// Plain stand-in for the WING provider chain builder (not in this code): it builds the source chains of the
// source factories the provider chain description names (one MPS source chain per server farm without one),
// its aggregator factory's aggregator (a simple aggregator without one) and no global transformers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.simpleaggregator;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.WING
{
    /// <summary>
    /// Builds the WING provider chains (sources, aggregator, global transformers) of a WING engine.
    /// </summary>
    public class DsProviderChainBuilder
    {
        private static readonly MpsSourcesFactory SourcesFactory = new MpsSourcesFactory();

        private readonly StaticEnvironmentAdaptor environment;

        private readonly com.obrotro.wing.config.Configuration configuration;

        public DsProviderChainBuilder(string providerChainConfig, StaticEnvironmentAdaptor environment, com.obrotro.wing.config.Configuration configuration)
        {
            this.ProviderChainConfig = providerChainConfig;
            this.environment = environment;
            this.configuration = configuration;
        }

        public DsProviderChainBuilder(string providerChainConfig, StaticEnvironmentAdaptor environment, GlobalConfiguration globalConfig, List<MPSFarmConfig> farmConfigs, ConnectionRoutingPolicy dmzRoutingPolicy, ClientProxyPolicy clientProxyPolicy)
            : this(providerChainConfig, environment, new com.obrotro.wing.config.Configuration { GlobalConfig = globalConfig, MPSFarmConfigs = farmConfigs, DMZRoutingPolicy = dmzRoutingPolicy, ClientProxyPolicy = clientProxyPolicy })
        {
        }

        /// <summary>
        /// Gets the provider chain description given to the builder.
        /// </summary>
        public string ProviderChainConfig { get; private set; }

        /// <summary>
        /// Creates the parameters handed to the chains, starting from a copy of the given ones.
        /// </summary>
        public static Dictionary<string, object> BuildParameters(Dictionary<string, object> parameters = null)
        {
            return parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        }

        /// <summary>
        /// Builds the sources of each source factory the description names (type names), or one source chain per server farm.
        /// </summary>
        public IProvider[] BuildSourceChains(Dictionary<string, object> parameters)
        {
            var factories = FactoryTypes("Source").Select(type => (ISourcesFactory)Activator.CreateInstance(type)).ToList();
            if (factories.Count == 0)
            {
                factories.Add(SourcesFactory);
            }

            return factories.SelectMany(factory => factory.BuildSources(environment, configuration, parameters)).Cast<IProvider>().ToArray();
        }

        /// <summary>
        /// Aggregates the source chains into one provider.
        /// </summary>
        public IProvider BuildAggregatorChain(IProvider[] sourceChains, Dictionary<string, object> parameters)
        {
            var factoryType = FactoryTypes("Aggregator").FirstOrDefault();
            return factoryType == null ? new SimpleAggregator(sourceChains.ToList())
                : ((IAggregatorFactory)Activator.CreateInstance(factoryType)).CreateAggregator(environment, sourceChains, configuration, parameters);
        }

        /// <summary>
        /// Adds the global transformers over the aggregated chain; none are configured here.
        /// </summary>
        public IProvider BuildGlobalTransformerChain(IProvider aggregatorChain, Dictionary<string, object> parameters)
        {
            return aggregatorChain;
        }

        /// <summary>
        /// The types named by the factory attributes of the description's elements of this name.
        /// </summary>
        private IEnumerable<Type> FactoryTypes(string elementName)
        {
            if (string.IsNullOrWhiteSpace(ProviderChainConfig))
            {
                return Enumerable.Empty<Type>();
            }

            return XElement.Parse(ProviderChainConfig).DescendantsAndSelf().Where(element => element.Name.LocalName == elementName)
                .Select(element => (string)element.Attribute("factory")).Where(name => !string.IsNullOrEmpty(name))
                .Select(name => Type.GetType(name, true)).ToList();
        }
    }
}
