/*
 * ITemplateIcaFileGenerator that never builds a template. CreateIcaTemplate always returns null,
 * so launches using it go ahead with no ICA override.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class NullTemplateIcaFileGenerator : ITemplateIcaFileGenerator
    {
        public ICAFile CreateIcaTemplate(Dictionary<object, object> parameters, Context env, AppLaunchParams launchParameters)
        {
            return null;
        }
    }
}
