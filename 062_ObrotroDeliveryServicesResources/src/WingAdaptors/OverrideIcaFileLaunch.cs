/*
 * Decorates an MPSLaunch so a template ICA file can be applied first. Launch asks the generator
 * for a template and, when one comes back, applies it to the launch parameters under the stored
 * app ID. It then passes the same arguments to the wrapped launch and returns its result.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class OverrideIcaFileLaunch : MPSLaunch
    {
        public OverrideIcaFileLaunch(ITemplateIcaFileGenerator overrideIcaFileGenerator, string appId, MPSLaunch wrappedLaunch)
        {
            if (overrideIcaFileGenerator == null)
                throw new System.ArgumentNullException("overrideIcaFileGenerator");

            if (appId == null)
                throw new System.ArgumentNullException("appId");

            if (wrappedLaunch == null)
                throw new System.ArgumentNullException("wrappedLaunch");

            OverrideIcaFileGenerator = overrideIcaFileGenerator;
            AppId = appId;
            WrappedLaunch = wrappedLaunch;
        }

        public string AppId { get; private set; }
        public MPSLaunch WrappedLaunch { get; private set; }
        public ITemplateIcaFileGenerator OverrideIcaFileGenerator { get; private set; }

        public CommonAppLaunchInfo Launch(Dictionary<object, object> launchParams, Context env, AppLaunchParams appLaunchParams)
        {
            var icaFileGenerator = this.OverrideIcaFileGenerator.CreateIcaTemplate(launchParams, env, appLaunchParams);
            // A null template, as the null generator returns, skips the override and launches
            // unchanged.
            if (icaFileGenerator != null)
                appLaunchParams.ApplyIcaOverride(icaFileGenerator, AppId);

            // The override is applied first, so the wrapped launch receives parameters that
            // already carry it.
            var launchResult = WrappedLaunch.Launch(launchParams, env, appLaunchParams);
            return launchResult;
        }
    }
}
