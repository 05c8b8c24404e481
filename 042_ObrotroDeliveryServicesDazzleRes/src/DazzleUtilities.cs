/*
 * Rewrites the ICA launch text of "Obrotro.MPS.Desktop" resources so it carries the subscription
 * URL, plus any saved preferred window state, bounds and monitors taken from the resource's
 * subscription data. The ICA text is parsed, the values are set in its application section, and
 * the result is serialized back into the same launch result object. Other resource types get the
 * launch result back untouched, and so does any call that fails, because the new text is written
 * back only at the very end.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    using System;
    using System.IO;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

    /// <summary>
    /// Dazzle utilities class.
    /// </summary>
    public static class DazzleUtilities
    {
        /// <summary>
        /// Tracer for service communication.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Adds SubscriptionUrl to the ICA file for Mps Desktop.
        /// </summary>
        /// <param name="resourceDto">
        /// The resource dto.
        /// </param>
        /// <param name="dto">
        /// The dto.
        /// </param>
        /// <returns>
        /// The returns LaunchResultDto.
        /// </returns>
        public static LaunchResultDto AddDesktopMappingICAProperties(ResourceDto resourceDto, LaunchResultDto dto)
        {
            // Every failure is traced and swallowed, so a launch still proceeds with the ICA text
            // it had before.
            try
            {
                // The null-conditional means missing subscription actions leave subscriptionUrl
                // null, and that null value is still passed to setValue below.
                var subscriptionUrl = resourceDto.GetSubscriptionActions()?.Url;
                // This is an exact, case-sensitive string comparison; any other resource type
                // skips all rewriting.
                if (resourceDto.GetResourceType() == "Obrotro.MPS.Desktop")
                {
                    // A null ResultDetail throws here and goes to the catch, which returns dto
                    // unchanged.
                    using (var reader = new StringReader(dto.ResultDetail.Ica))
                    {
                        var ica = com.obrotro.wing.ICAFile.fromReader(reader, false);

                        // Add SubscriptionUrl
                        ica.setValue(com.obrotro.wing.ICAConstants.SECTION_APPLICATION, DazzleResourcesWebConstants.SUBSCRIPTION_URL, subscriptionUrl);

                        // Add preferred window status, bounds and monitors
                        var properties = resourceDto.GetSubscriptionData();
                        // With no subscription data, only the subscription URL is added.
                        if (properties != null)
                        {
                            // Exists is checked first, but Single throws if two properties share
                            // the key and First throws if Values is empty; either one skips the
                            // write-back, so even the URL set above is lost.
                            if (properties.Properties.Exists(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_WINDOW_STATE))
                            {
                                ica.setValue(
                                    com.obrotro.wing.ICAConstants.SECTION_APPLICATION,
                                    DazzleResourcesWebConstants.PREFERRED_WINDOW_STATE,
                                    properties.Properties.Single(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_WINDOW_STATE).Values.First());
                            }
                            // Same lookup as for the window state, applied to the bounds key, with
                            // the same failure cases.
                            if (properties.Properties.Exists(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_WINDOWS_BOUNDS))
                            {
                                ica.setValue(
                                    com.obrotro.wing.ICAConstants.SECTION_APPLICATION,
                                    DazzleResourcesWebConstants.PREFERRED_WINDOWS_BOUNDS,
                                    properties.Properties.Single(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_WINDOWS_BOUNDS).Values.First());
                            }
                            // Same lookup again, for the monitors key.
                            if (properties.Properties.Exists(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_MONITORS))
                            {
                                ica.setValue(
                                    com.obrotro.wing.ICAConstants.SECTION_APPLICATION,
                                    DazzleResourcesWebConstants.PREFERRED_MONITORS,
                                    properties.Properties.Single(x => x.PropertyKey == DazzleResourcesWebConstants.PREFERRED_MONITORS).Values.First());
                            }
                        }

                        // Only this assignment changes dto, so no partial edit is left behind if
                        // an earlier step throws.
                        dto.ResultDetail.Ica = ica.ToString();
                    }
                }
                // For non-desktop resources this is the same instance that was passed in.
                return dto;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("Failed to add DesktopMappingICAProperties: {0}", exception);
                // The caller cannot tell this case from success, except through the traced error.
                return dto;
            }
        }
    }
}
