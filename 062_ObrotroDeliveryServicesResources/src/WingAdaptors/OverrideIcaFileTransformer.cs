/*
 * Transformer that wraps each resource's existing launch in an OverrideIcaFileLaunch, routing
 * launches through the template ICA generator. The generator comes from the service locator, with
 * the null generator as fallback. Resources without a launch are left as they are, and no resource
 * is filtered out.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class OverrideIcaFileTransformer : BaseTransformer
    {
        #region Private Members

        private readonly ITemplateIcaFileGenerator overrideIcaFileGenerator;

        #endregion

        #region Constructors and Destructors

        public OverrideIcaFileTransformer(IProvider source) : base(source)
        {
            // Resolved once per transformer; with the fallback, the field is never null after
            // construction.
            overrideIcaFileGenerator = ServiceLocation.GetInstanceOrDefault<ITemplateIcaFileGenerator>();
            if (overrideIcaFileGenerator == null)
            {
                TraceHelper.Tracer.WriteWarning("No template ICA file generator found");
                overrideIcaFileGenerator = new NullTemplateIcaFileGenerator();
            }
        }

        #endregion

        #region Protected methods

        protected override Boolean TransformAndFilterResource(Resource resource)
        {
            if (overrideIcaFileGenerator != null)
            {
                var existingLaunch = resource.GetLaunch();
                if (existingLaunch != null)
                    resource.SetLaunch(GetWrappedLaunch(existingLaunch, resource));
            }

            return true;
        }

        public MPSLaunch GetWrappedLaunch(MPSLaunch launchToWrap, Resource resource)
        {
            var initialResourceId = resource.GetInitialAppResourceId();
            // The initial app resource ID, when set, takes precedence over the resource's own ID.
            var appId = !string.IsNullOrEmpty(initialResourceId) ? initialResourceId : resource.GetId();
            // Only the part after the last dot is kept: "Farm1.Notepad" gives "Notepad", and an ID
            // with no dot is used whole.
            var appIdShortName = appId.Split('.').Last();

            return new OverrideIcaFileLaunch(overrideIcaFileGenerator, appIdShortName, launchToWrap);
        }

        #endregion
    }
}
