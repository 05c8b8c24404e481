namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using CoreUtilities;
    using Framework.Deployment;
    using Xml.Modifier;

    /// <summary>
    /// This step adds an XML fragment to a configuration file
    /// </summary>
    public class AddConfigurationStep : DeploymentStep
    {
        /// <summary>
        /// The path to the config file to edit
        /// </summary>
        protected string ConfigFilePath { get; set; }

        /// <summary>
        /// The XPath of the element to add an Add element into
        /// </summary>
        protected string ElementXPath { get; set; }

        /// <summary>
        /// The fragment of XML to add to the config file
        /// </summary>
        protected string XmlFragment { get; set; } 

        /// <summary>
        /// Initializes a new isntance of this class
        /// </summary>
        /// <param name="configFilePath"> THe path to a config file</param>
        public AddConfigurationStep(string configFilePath, string elementXPath, string xmlFragment)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }

            if (string.IsNullOrEmpty(elementXPath))
            {
                throw new ArgumentNullException("elementXPath");
            }

            if( string.IsNullOrEmpty(xmlFragment) )
            {
                throw new ArgumentNullException("xmlFragment");
            }

            ConfigFilePath = configFilePath;
            ElementXPath = elementXPath;
            XmlFragment = xmlFragment; 
        }

        /// <summary>
        /// Not idempotent: running it twice appends the fragment twice. The file must exist and
        /// contain the target element, or the step throws before anything is written.
        /// </summary>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("AddConfigurationStep:Execute starts");

            if (!System.IO.File.Exists(ConfigFilePath))
            {
                throw new FileNotFoundException(ConfigFilePath, ConfigFilePath);
            }

            var doc = new ConfigXmlDocument();
            doc.Load(ConfigFilePath);

            if (!doc.HasChildNodes)
            {
                throw new Exception(string.Format("Empty document at: {0}", ConfigFilePath));
            }

            var element = doc.SelectSingleNode(ElementXPath);
            if( element == null )
            {
                throw new Exception(string.Format("No element found at: {0} in {1}", ElementXPath, ConfigFilePath));
            }


            var docFrag = doc.CreateDocumentFragment();

            // Malformed fragment XML throws here, before anything is saved, so the file stays
            // unchanged.
            docFrag.InnerXml = XmlFragment;

            element.AppendChild(docFrag);
            
            XmlModifier.SaveWithRetry(doc, ConfigFilePath, 5, 100, 2);
                        

            Trace.WriteLine("AddConfigurationStep:Execute ends");
       }
    }

    public class AppPoolConstants
    {
        public static readonly string DEFAULT_APP_POOL_NAME =
            "Obrotro Delivery Services";
        public static readonly string DEFAULT_APP_POOL_ACCOUNT =
            Framework.Deployment.Utilities.NTAccountExtensions.NetworkService.Value;
        /// <summary>
        /// Null means no password is supplied for the built-in account.
        /// </summary>
        public static readonly string DEFAULT_APP_POOL_ACCOUNT_PASSWORD = null;
    }
}
