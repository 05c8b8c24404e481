/*
 * Creates transformers on request; every call wraps the given source provider in a new
 * OverrideIcaFileTransformer.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class IcaTemplatesTransformerFactory : ITransformerFactory
    {
        #region ITransformerFactory Members

        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> transformerParams)
        {
            // A fresh instance per call, so each one resolves its own ICA template generator.
            return new OverrideIcaFileTransformer(source);
        }

        #endregion
    }
}
