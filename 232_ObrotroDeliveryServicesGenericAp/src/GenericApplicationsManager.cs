/*
 * Loads the generic-applications configuration section and checks its type. The parameterless
 * overload reads the default path. The other overload turns each failure into a trace entry, a
 * warning log and a thrown configuration exception: a read error, a missing section, or a section
 * of another type. Callers therefore get a GenericApplicationsSection or an exception, never null.
 */
using System;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public static class GenericApplicationsManager
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public static readonly string DefaultSectionName = "obrotro.deliveryservices/genericApplications";

        public static GenericApplicationsSection GetConfiguration()
        {
            return GetConfiguration(DefaultSectionName);
        }

        /// <summary>
        /// Get a configuration for a specific section name.
        /// </summary>
        /// <param name="sectionName">The path to the section from the root configuration file (normally web.config).</param>
        /// <returns>The section found at the specified path; an exception is thrown if it is missing or invalid.</returns>
        public static GenericApplicationsSection GetConfiguration(string sectionName)
        {
            // Only null is rejected here; an empty path still goes to the lookup and fails there
            // as missing or invalid.
            if (sectionName == null) throw new ArgumentNullException("sectionName");

            System.Configuration.ConfigurationElement element;
            try
            {
                element = ConfigurationUtil.GetSection(sectionName);
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                Tracer.WriteError("Reading failed for section '{0}' : {1}", sectionName, ex);
                GenericApplicationsLogger.LogInvalidConfigurationError(sectionName, ex);
                // The caught exception goes only to the trace and the log; the thrown exception is
                // built without it and with no element, since none was read.
                throw ConfigurationExceptionFactory.ExceptionForInvalidElement(null, sectionName);
            }

            if (element == null)
            {
                Tracer.WriteError("Create, no section found with path '{0}'", sectionName);
                GenericApplicationsLogger.LogMissingConfigurationError(sectionName);
                throw ConfigurationExceptionFactory.ExceptionForMissingElement(sectionName);
            }

            // The cast yields null when something exists at the path but is a different section
            // type, which is reported as invalid rather than missing.
            var config = element as GenericApplicationsSection;
            if (config == null)
            {
                // The description is used only in the trace message, to show which type was
                // actually found.
                var elementDescription = ElementTraceUtil.ElementDescription(element);
                Tracer.WriteError("Create, wrong type of section found with path '{0}': {1}", sectionName, elementDescription);
                GenericApplicationsLogger.LogInvalidConfigurationError(sectionName);
                throw ConfigurationExceptionFactory.ExceptionForInvalidElement(element, sectionName);
            }

            return config;
        }
    }
}
