using System.Collections.Concurrent;
using System.Collections.Generic;
using com.obrotro.wing.config;

 namespace com.obrotro.wing.core {

	/*
	 * A standardisation of transformer creation.  
	 *
	 * Each transformer created must conain one source which may also be a transformer.
	 * 
	 * @since 1.0.0
	 */
	public interface ITransformerFactory {

		/**
		 * Create a transformer.  The transformer produced by this factory method containes a source give as a paramter.
		 * 
		 * @param staticEnv an StaticEnvironmentAdaptor needed to create the transformer.
		 * @param source an IProvider; the source of all the content of the transformer.
		 * @param configuration the Configuration to aid in creation of the provider and in subsequent calls.
		 * @param transformerParams a HashMap<string, Object> of named parameters.
		 * @return a transformer object containing the given source.
		 * 
		 * @since 1.0.0
		 */
		ITransformer CreateTransformer(
									StaticEnvironmentAdaptor staticEnv, 
									IProvider source, 
									Configuration configuration, 
									Dictionary<string, object> transformerParams);
	}
}
