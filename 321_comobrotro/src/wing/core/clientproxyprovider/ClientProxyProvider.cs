/*
 * Transformer that gives each resource with a launcher a CPPLaunch wrapper carrying the shared
 * proxy policy and global configuration, so the proxy is chosen at launch time.
 */
using System;
using com.obrotro.wing.config;
using InternalAPI.MPSSourceApi;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.clientproxyprovider
{
    public class ClientProxyProvider : BaseTransformer
    {
        private readonly ClientProxyPolicy policy;
        private readonly GlobalConfiguration globalConf;

        public ClientProxyProvider(IProvider provider, ClientProxyPolicy policy, GlobalConfiguration globalConf)
            : base(provider)
        {
            // Both are checked here because CPPLaunch would otherwise throw later, during
            // transformation, for a null policy or configuration.
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }
            if (globalConf == null)
            {
                throw new ArgumentNullException("globalConf");
            }
            this.policy = policy;
            this.globalConf = globalConf;
        }

        // Transforms network proxy resource
        protected override void TransformResource(Resource resource)
        {
            var launch = resource.GetLaunch();
            if (launch != null)
            {
                resource.SetLaunch(new CPPLaunch(launch, policy, globalConf));
            }
        }
    }
}
