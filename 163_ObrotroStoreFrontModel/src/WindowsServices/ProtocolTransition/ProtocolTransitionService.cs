/*
 * Represents the protocol transition service's configuration as a StoreFront Windows service. It
 * adds no settings of its own, builds no configuration map, and has no load, save or clone
 * overrides, so all of its behaviour comes from the base class.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.ProtocolTransition
{
    using System;
    using System.Configuration;
    using System.Linq.Expressions;

    using ConfigurationManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManagerMap = StoreFrontConfiguration.Manager.ConfigObjectManagerMap;
    using IConfigBasedFeature = StoreFrontConfiguration.Interfaces.IConfigBasedFeature;
    using IConfigObjectManagerMapItem = StoreFrontConfiguration.Interfaces.IConfigObjectManagerMapItem;
    using PropertyConfigObjectManagerMapItem = StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<ProtocolTransitionService, Common.ServiceHosts>;

    using ConfigBasedFeature = StoreFrontConfiguration.Model.ConfigBasedFeature;

    using ServiceHosts = Common.ServiceHosts;

    public class ProtocolTransitionService : StoreFrontWindowsService
    {
        /// <summary>
        /// Passes configuration, tenant and feature instance straight to the base constructor.
        /// Unlike the other services here, it has no populate flag and reads nothing extra.
        /// </summary>
        public ProtocolTransitionService(Configuration configuration, Guid tenantId, Guid featureInstanceId)
            : base(configuration, tenantId, featureInstanceId)
        {
        }
    }
}
