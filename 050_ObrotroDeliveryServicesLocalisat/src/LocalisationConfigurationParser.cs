using System;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Reads the localisation configuration section and builds a prefixed resource provider with
    /// one ResX file manager for each configured resource set.
    /// </summary>
    public class LocalisationConfigurationParser
    {
        /// <summary>
        /// Tracer for logging messages
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private const string DefaultSectionName = "obrotro.deliveryservices/localisation";
        /// <summary>
        /// Name of the section read on each CreateLocalisedResourceProvider call; a section that is
        /// not a LocalisationConfigSection fails there, not here.
        /// </summary>
        private readonly string sectionName;

        /// <summary>
        /// Default constructor, assumes there is a ConfigSection called obrotro.deliveryservices/localisation
        /// </summary>
        public LocalisationConfigurationParser() : this(DefaultSectionName)
        {            
        }

        /// <summary>
        /// Constructor for testing etc
        /// </summary>
        /// <param name="sectionName"> The name of the section to find the configuration</param>
        public LocalisationConfigurationParser(string sectionName)
        {
            this.sectionName = sectionName;
        }

        /// <summary>
        /// Initialize the factory from the configuation file for default localisation
        /// </summary>
        /// <returns></returns>
        public ILocaliserFactory CreateLocaliserFactory()
        {
            // Each call parses the configuration again and reads every resource file, so a factory
            // is meant to be kept rather than rebuilt for each lookup.
            return new DefaultLocaliserFactory(CreateLocalisedResourceProvider());
        }

        /// <summary>
        /// Create a ResourceProvider from the Configuration datastore at this.SectionName
        /// </summary>
        /// <returns></returns>
        public ILocalisedResourceProvider CreateLocalisedResourceProvider()
        {
            LocalisationConfigSection localisationConfig = GetLocalisationConfig(sectionName);
            return CreateLocalisedResourceProvider(localisationConfig);
        }

        /// <summary>
        /// Create a ResourceProvider from an explicity provided resource provider config structure
        /// </summary>
        /// <param name="localisationConfig"></param>
        /// <returns></returns>
        private static PrefixedLocalisedResourceProvider CreateLocalisedResourceProvider(LocalisationConfigSection localisationConfig)
        {
            if (localisationConfig == null)
            {
                throw new ArgumentNullException("localisationConfig");
            }

            Tracer.WriteVerbose("Initialising localisation for localisation config SectionName: '{0}'", localisationConfig.SectionInformation.SectionName);
            PrefixedLocalisedResourceProvider resourceProvider = new PrefixedLocalisedResourceProvider();
            // Resource paths are resolved against the folder holding the application's
            // configuration file, not the process working directory.
            string configDir = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            Tracer.WriteVerbose("The localisation configuration folder is '{0}'", configDir);

            foreach (LocalisedResxConfig resource in localisationConfig.ResxConfigCollection)
            {
                // Normalise the resource path relative to the containing folder for the web.config, then break it down
                // into a full path and filename
                string resourceAbsolutePath = Path.Combine(configDir, resource.ResourcePath);

                // For "Resources/Strings" the base name is "Strings", which gives file names such
                // as Strings.resx and Strings.fr-FR.resx. The folder part is the directory that is
                // searched.
                string basename = Path.GetFileName(resourceAbsolutePath);
                string dirname = Path.GetDirectoryName(resourceAbsolutePath);
                // DirectoryInfo resolves ".." segments, so the containment check below compares
                // the real folder and not the raw text.
                dirname = new DirectoryInfo(dirname).FullName;
                Tracer.WriteVerbose("Processing resource path '{0}' normalised to '{1}'", resourceAbsolutePath, dirname);

                // Make sure the requested path is under the root we want
                if (!dirname.StartsWith(configDir))
                {
                    // A path that leaves the configuration folder stops initialisation entirely;
                    // it is not merely skipped.
                    Tracer.WriteError("The resource path '{0}' does not start with the expected base folder '{1}'", resourceAbsolutePath, configDir);
                    throw new Exception(String.Format(Properties.Resources.InvalidResourceFilenameFormat, resource.ResourcePath));
                }

                Tracer.WriteVerbose("Adding resource set from folder '{0}' with base prefix '{1}'", dirname, basename);
                // Prefixes must be unique across entries. A repeated prefix throws from
                // AddResourceSet and aborts the whole load.
                resourceProvider.AddResourceSet(resource.Prefix, new ResXFileResourceManager(basename, dirname));
            }

            return resourceProvider;
        }

        /// <summary>
        /// Only a LocalisationConfigSection is accepted. Any other section type, or a null result,
        /// throws ConfigurationErrorsException.
        /// </summary>
        private static LocalisationConfigSection GetLocalisationConfig(string sectionName)
        {
            ConfigurationSection configurationSection = ConfigurationUtil.GetSection(sectionName);
            LocalisationConfigSection localisationConfig = configurationSection as LocalisationConfigSection;
            if (localisationConfig == null)
            {
                throw new ConfigurationErrorsException(
                        string.Format(Properties.Resources.ConfigurationSectionWrongTypeFormat,
                                      typeof(LocalisationConfigSection).FullName));
            }

            return localisationConfig;
        }
    }
}
