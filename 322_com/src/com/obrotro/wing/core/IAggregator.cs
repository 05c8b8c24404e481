using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core {

	/**
	 * An Aggregator is a combination of several Providers that provides one contiguous list of resources.
	 *
	 * An Aggregator is responsible for ensuring the visibility flags are honoured in resources.  i.e. that the responsibility to hide and reveal resources
	 * lies with the aggregator.
	 * 
	 * @since 1.0.0
	 */
	public interface IAggregator: IProvider, IDisposable {
  
		/**
         * An unmodifiable list of the primary sources of the aggregator.
		 * 
		 * This should be a non-transformed list of the direct sources that the aggregator was built with.
		 * 
		 * @return an unmodifiable list of source providers.
		 */
		List<IProvider> Sources {get;}

	    /// Get the multi farm authentication mode of the aggregator.
		MultiFarmAuthMode MultiFarmAuthenticationMode {get;set;}

	}
}
