using com.obrotro.wing;
using com.obrotro.wing.core;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Provides interface to generate template ICA files
    /// </summary>
    public interface ITemplateIcaFileGenerator
    {
        /// <summary>
        /// Provides a method to generate an ICA file with minimal parameters
        /// </summary>
        /// <param name="parameters">A set of ICA parameters to embed in the ICA file</param>
        /// <param name="env">The Context of the request</param>
        /// <param name="launchParameters">The launch parameters read from the the request</param>
        /// <returns>An ICA file</returns>
        ICAFile CreateIcaTemplate(Dictionary<object, object> parameters, Context env, AppLaunchParams launchParameters);
    }
}
