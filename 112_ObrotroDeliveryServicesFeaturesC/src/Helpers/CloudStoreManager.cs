using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Features.CloudStore.Configuration;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Properties;
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers
{
    /// <summary>
    /// Class for modification of the CloudStore config.
    /// </summary>
    public static class CloudStoreManager
    {
        /// <summary>
        /// default section name
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/cloudStore";

        private static readonly Diagnostics.Tracer Tracer = CloudStoreTracer.Tracer;

        /// <summary>
        /// Retrieves the CloudStore configuration section from the config file of the website.
        /// </summary>
        ///
        /// <returns>
        /// The Store configuration section.
        /// </returns>
        ///
        /// <exception cref="System.Configuration.ConfigurationErrorsException"> thrown if the
        ///  section is missing or empty.</exception>
        public static CloudStoreConfigSection GetConfiguration()
        {
            // Uses "obrotro.deliveryservices/cloudStore", the group/section path expected in
            // web.config.
            return GetConfiguration(DefaultSectionName);
        }

        /// <summary>
        /// Retrieves the CloudStoreconfiguration section.
        /// </summary>
        /// <param name="sectionName">
        /// Name of the section to retrieve.
        /// </param>
        ///
        /// <returns>
        /// The section object corresponding to the section name.
        /// </returns>
        ///
        /// <exception cref="System.ArgumentException"> thrown when the Section Name is incorrect.
        ///  </exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException"> thrown when there
        ///  is an error in the configuration read.</exception>
        public static CloudStoreConfigSection GetConfiguration(string sectionName)
        {
            // Null is rejected explicitly; an empty or unknown name instead falls through to the
            // missing-section error below.
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            ConfigurationElement retVal = ConfigurationUtil.GetSection(sectionName);

            // A missing section and a section of the wrong type both end in
            // ConfigurationErrorsException with the same message; only the trace line tells them
            // apart.
            if (retVal == null)
            {
                Tracer.WriteError("CloudStoreConfigSection.GetConfiguration: no section found with path '{0}'", sectionName);
                throw new ConfigurationErrorsException(string.Format(Resources.MissingCloudStoreConfig, sectionName));
            }

            CloudStoreConfigSection section = retVal as CloudStoreConfigSection;

            if (section == null)
            {
                // The actual element description is traced to help diagnose a section registered
                // with the wrong type in the config file.
                string desc = ElementTraceUtil.ElementDescription(retVal);
                Tracer.WriteError("CloudStoreConfigSection.GetConfiguration wrong type of section found with path '{0}': {1}", sectionName, desc);
                throw new ConfigurationErrorsException(string.Format(Resources.MissingCloudStoreConfig, sectionName));
            }

            return section;
        }
    }
}
