namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using CoreUtilities;
    using Framework.Deployment;
    using Xml.Modifier;

    /// <summary>
    /// This step configures the performance settings for a Web application. 
    /// </summary>
    public class ConfigurePerformanceSettingsStep : DeploymentStep
    {
        /// <summary>
        /// The XPath for the node to modify 
        /// </summary>
        private const string HttpRuntimePath = "/configuration/system.web/httpRuntime";

        /// <summary>
        /// The name of the attribute on HttpRuntimePath to modify
        /// </summary>
        private const string MinFreeThreadsAttributeName = "minFreeThreads";

        private const string MinLocalRequestFreeThreadsAttrbiuteName = "minLocalRequestFreeThreads";

        /// <summary>
        /// The number of minimum free threads per logical core
        /// </summary>
        private const int HowmuchMinFreeThreadsPerLogicalCore = 88;

        /// <summary>
        /// The number of minimum local request free threads per logical core
        /// </summary>
        private const int HowmuchMinLocalRequestFreeThreadsPerLogicalCore = 76;

        /// <summary>
        /// The path to the config file to edit
        /// </summary>
        protected string ConfigFilePath { get; set; }

        /// <summary>
        /// Initializes a new isntance of this class
        /// </summary>
        /// <param name="configFilePath"> THe path to a config file</param>
        public ConfigurePerformanceSettingsStep(string configFilePath)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }

            ConfigFilePath = configFilePath;
        }


        /// <summary>
        /// Scales both httpRuntime thread limits with the logical core count. For example, with 8
        /// cores minFreeThreads is 704 and minLocalRequestFreeThreads is 608. Existing values are
        /// overwritten, so a rerun gives the same result on the same machine.
        /// </summary>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("ConfigurePerformanceSettingsStep:Install starts");

            if (!File.Exists(ConfigFilePath))
            {
                throw new FileNotFoundException(ConfigFilePath, ConfigFilePath);
            }

            var doc = new ConfigXmlDocument();
            doc.Load(ConfigFilePath);

            if (!doc.HasChildNodes)
            {
                throw new Exception(string.Format("Empty document at: {0}", ConfigFilePath));
            }

            // The httpRuntime element must already exist, because this step only sets attributes
            // on it and does not create it.
            var httpRuntimeElement = doc.SelectSingleNode(HttpRuntimePath) as XmlElement;

            if (httpRuntimeElement == null)
            {
                throw new Exception(string.Format("No element found at: {0} in {1}", HttpRuntimePath, ConfigFilePath));
            }

            var processorCount = Environment.ProcessorCount;
            // Invariant culture keeps the numbers free of group separators whatever the machine
            // locale.
            var minFreeThreads = (HowmuchMinFreeThreadsPerLogicalCore * processorCount).ToString(CultureInfo.InvariantCulture);
            var minLocalRequestFreeThreads = (HowmuchMinLocalRequestFreeThreadsPerLogicalCore * processorCount).ToString(CultureInfo.InvariantCulture);

            httpRuntimeElement.SetAttribute(MinFreeThreadsAttributeName, minFreeThreads);
            httpRuntimeElement.SetAttribute(MinLocalRequestFreeThreadsAttrbiuteName, minLocalRequestFreeThreads);
            
            XmlModifier.SaveWithRetry(doc, ConfigFilePath, 5, 100, 2);


            Trace.WriteLine("ConfigurePerformanceSettingsStep:Install ends");
        }
    }
}
