/*
 * Reads one named farmset from a configuration section and returns its settings as a string
 * dictionary. The section path and farmset name are fixed at construction, with defaults for both.
 * When the section is missing, or reading the farmset throws, the error is traced, logged and
 * rethrown as a ConfigurationErrorsException with a localised message. Callers therefore only have
 * to handle that one exception type.
 */
namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator.WING
{
    using System;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Configuration.WING.Farms;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.WING.Helpers;
    using System.Collections.Generic;
    using System.Configuration;

    /// <summary>
    /// Parse farmsets.
    /// </summary>
    public class FarmsetParser
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/wing/farmsets";
        private const string DefaultFarmsetName = "Default";

        private readonly string SectionPath;

        private readonly string FarmsetName;

        /// <summary>
        /// Initializes a new instance of the <see cref="FarmsetParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The path to the deliveryservices/Wing section.</param>
        /// <param name="farmsetName">Name of the Farmset.</param>
        public FarmsetParser(string sectionPath = DefaultSectionName, string farmsetName = DefaultFarmsetName)
        {
            this.SectionPath = sectionPath;

            this.FarmsetName = farmsetName;
        }

        /// <summary>
        /// Creates the farmset settings.
        /// </summary>
        /// <returns>A dictionary of farmset settings.</returns>
        /// <exception cref="ConfigurationErrorsException">Configuration error.</exception>
        public IDictionary<string, string> CreateFarmsetSettings()
        {
            // The as-cast means a section of the wrong type is handled the same way as a missing
            // one.
            var section = ConfigurationUtil.GetSection(this.SectionPath) as FarmsetsSectionHandler;
            if (section == null)
            {
                TraceHelper.Tracer.WriteError("Wing parsing error: Farmsets not found at path: {0}", this.SectionPath);
                DSWingLogger.LogWingConfigurationParsingError(this.SectionPath, null);
                // No inner exception exists in this case, so null is passed to the logger and the
                // localiser.
                throw new ConfigurationErrorsException(DSWingLocaliser.WingConfigurationParsingError(this.SectionPath, null));
            }

            try
            {
                // Any exception from looking up the named farmset or converting it lands in the
                // catch below.
                return section.Farmsets[this.FarmsetName].ToDictionary();
            }
            catch (Exception e)
            {
                // Errors raised through reflection arrive wrapped, so the inner exception is
                // logged when there is one; otherwise the wrapper itself is kept.
                if (e is System.Reflection.TargetInvocationException)
                {
                    e = e.InnerException ?? e;
                }

                TraceHelper.Tracer.WriteError("Wing parsing error: {0}", e);
                DSWingLogger.LogWingConfigurationParsingError(this.SectionPath, e);
                // The original exception is not passed on as an inner exception; only its
                // localised description goes into the message.
                throw new ConfigurationErrorsException(DSWingLocaliser.WingConfigurationParsingError(this.SectionPath, e));
            }
        }
    }
}
