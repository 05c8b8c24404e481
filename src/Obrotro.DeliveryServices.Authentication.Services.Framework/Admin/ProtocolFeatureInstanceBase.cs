using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Admin
{
    /// <summary>
    ///     The instance of an authentication protocol feature. Protocols are web features: deploying one
    ///     runs the standard web feature steps (template files, IIS authentication, web.config merge) in the
    ///     web application that holds the authentication service.
    /// </summary>
    public abstract class ProtocolFeatureInstanceBase : WebFeatureInstance
    {
        protected ProtocolFeatureInstanceBase(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }
    }
}
