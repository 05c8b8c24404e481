namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Sets an attribute of the element that an XPath selects in a configuration file. Rollback
    /// puts back the value it had, or removes the attribute if it had none.
    /// </summary>
    public class SetConfigurationAttributeStep : DeploymentStep
    {
        protected string ConfigurationFile { get; set; }

        protected string XPath { get; set; }

        protected string AttributeName { get; set; }

        protected string Value { get; set; }

        private bool changedHere;
        private string previousValue;

        public SetConfigurationAttributeStep(string configFilePath, string xpath, string attributeName, string value)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }

            if (string.IsNullOrEmpty(xpath))
            {
                throw new ArgumentNullException("xpath");
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException("attributeName");
            }

            ConfigurationFile = configFilePath;
            XPath = xpath;
            AttributeName = attributeName;
            Value = value;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("[SetConfigurationAttributeStep] {0}: {1}/@{2} = {3}", ConfigurationFile, XPath, AttributeName, Value));
            var document = Load();
            var element = SelectElement(document);
            previousValue = element.HasAttribute(AttributeName) ? element.GetAttribute(AttributeName) : null;
            element.SetAttribute(AttributeName, Value);
            document.Save(ConfigurationFile);
            changedHere = true;
        }

        public override void RollBack()
        {
            if (!changedHere)
            {
                return;
            }

            Trace.WriteLine(string.Format("[SetConfigurationAttributeStep] Rollback {0}: {1}/@{2}", ConfigurationFile, XPath, AttributeName));
            var document = Load();
            var element = SelectElement(document);
            if (previousValue == null)
            {
                element.RemoveAttribute(AttributeName);
            }
            else
            {
                element.SetAttribute(AttributeName, previousValue);
            }

            document.Save(ConfigurationFile);
            changedHere = false;
        }

        private XmlDocument Load()
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(ConfigurationFile);
            return document;
        }

        private XmlElement SelectElement(XmlDocument document)
        {
            var element = document.SelectSingleNode(XPath) as XmlElement;
            if (element == null)
            {
                throw new InvalidOperationException(string.Format("No element at {0} in {1}", XPath, ConfigurationFile));
            }

            return element;
        }
    }
}
