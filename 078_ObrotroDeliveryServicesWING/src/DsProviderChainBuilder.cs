// Plain stand-in for the WING provider chain builder (not in this code): it builds one MPS source chain
// per server farm of the configuration, a simple aggregator over several chains and no global
// transformers; the provider chain description it is given is kept but not read.
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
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
        /// Builds one source chain per server farm.
        /// </summary>
        public IProvider[] BuildSourceChains(Dictionary<string, object> parameters)
        {
            return SourcesFactory.BuildSources(environment, configuration, parameters).Cast<IProvider>().ToArray();
        }

        /// <summary>
        /// Aggregates the source chains into one provider.
        /// </summary>
        public IProvider BuildAggregatorChain(IProvider[] sourceChains, Dictionary<string, object> parameters)
        {
            return new SimpleAggregator(sourceChains.ToList());
        }

        /// <summary>
        /// Adds the global transformers over the aggregated chain; none are configured here.
        /// </summary>
        public IProvider BuildGlobalTransformerChain(IProvider aggregatorChain, Dictionary<string, object> parameters)
        {
            return aggregatorChain;
        }
    }
}
