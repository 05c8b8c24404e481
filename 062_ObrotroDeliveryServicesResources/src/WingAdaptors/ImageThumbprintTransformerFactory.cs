/*
 * Builds a new ImageThumbprintTransformer over the given source provider on each call, ignoring
 * the environment, configuration and parameters.
 */
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.config;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class ImageThumbprintTransformerFactory : ITransformerFactory
    {
        #region ITransformerFactory Members

        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> parameters)
        {
            return new ImageThumbprintTransformer(source);
        }

        #endregion
    }
}
