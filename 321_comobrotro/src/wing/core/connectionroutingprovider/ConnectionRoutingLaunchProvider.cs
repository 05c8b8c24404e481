using System;
using Obrotro.DeliveryServices;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using InternalAPI.MPSSourceApi;

namespace com.obrotro.wing.core.connectionroutingprovider
{
    /// <summary>
    /// This transformer modifies the launch behaviour for all of the MPS resources.
    /// It requires that the launch is a MPSLaunchBehavior and modifies the address
    /// of the MPSLaunch to a decorated or wrapped MPSLaunch instance.
    /// 
    /// Note that this wrapped instance calls to the original instance and then
    /// makes adjustments to the return state and so gets the chance to modify the
    /// latest AppLaunchInfo result or error.
    /// </summary>
    public class ConnectionRoutingLaunchProvider : BaseTransformer
    {
        /// <summary>
        /// Wraps each resource's launch in either a customizer-driven or a policy-driven routing
        /// launch.
        /// </summary>
        private static readonly Tracer LaunchTracer = WingTraceHelper.LaunchTracer;

        private readonly GlobalConfiguration globalConfiguration;
        private readonly com.obrotro.wing.config.ConnectionRoutingPolicy crPolicy;
        private readonly Lazy<Func<MPSLaunch, MPSLaunch>> lazyLaunchCreator;

        public ConnectionRoutingLaunchProvider(IProvider provider,
            GlobalConfiguration globalConfiguration,
            com.obrotro.wing.config.ConnectionRoutingPolicy crPolicy)
            : base(provider)
        {
            if (globalConfiguration == null)
            {
                throw new ArgumentNullException("globalConfiguration");
            }
            if (crPolicy == null)
            {
                throw new ArgumentNullException("crPolicy");
            }
            this.globalConfiguration = globalConfiguration;
            this.crPolicy = crPolicy;
            // Lazy so the service lookup runs once, on first wrap, and every later launch reuses
            // the same choice.
            this.lazyLaunchCreator = new Lazy<Func<MPSLaunch, MPSLaunch>>(this.GetLaunchCreator);
        }

        protected override void TransformResource(Resource resource)
        {
            // Resources without a launch are left untouched.
            var launch = resource.GetLaunch();
            if (launch != null)
            {
                resource.SetLaunch(this.GetWrappedLaunch(launch));
            }
        }

        private Func<MPSLaunch, MPSLaunch> GetLaunchCreator()
        {
            // A missing customizer or the null customizer selects policy-based routing with
            // CRPLaunch instead.
            var customizer = ServiceLocation.GetInstanceOrDefault<IICARoutingCustomizer>();
            if ((customizer != null) && !(customizer is NullICARoutingCustomizer))
            {
                LaunchTracer.WriteVerbose("Using routing customization");
                return launch => new CustomizedRoutingLaunch(launch, this.globalConfiguration, customizer);
            }
            LaunchTracer.WriteVerbose("No routing customization");
            return launch => new CRPLaunch(launch, this.crPolicy, this.globalConfiguration);
        }

        public MPSLaunch GetWrappedLaunch(MPSLaunch launchToWrap)
        {
            return this.lazyLaunchCreator.Value(launchToWrap);
        }
    }
}
