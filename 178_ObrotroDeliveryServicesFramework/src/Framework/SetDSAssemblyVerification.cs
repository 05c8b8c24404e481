/*
 * Sets the enabled attribute of the generatePublisherEvidence runtime setting in the config file
 * of each configurable feature instance. ProcessRecord walks the controller's feature instances
 * and keeps those that are IConfigurableFeatureInstance. It hands each ConfigLocation to
 * UpdateEnabledFlag, which loads the file as a ConfigXmlDocument, creates the runtime and
 * generatePublisherEvidence elements under /configuration when they are missing, writes true or
 * false from Enabled, and saves back to the same path. Missing files, empty documents and files
 * without a configuration root are skipped with a trace line. An exception ends the loop, leaving
 * later instances unchanged, and is written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Xml;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Set, "DSAssemblyVerification", SupportsShouldProcess = true)]
    public class SetDSAssemblyVerification : DSCmdletBase
    {
        private const string AssemblyVerificationNoun = "DSAssemblyVerification";

        [Parameter(Position = 1, Mandatory = true)]
        public bool Enabled { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // OfType drops instances that are not configurable, so every instance reaching
                    // the loop body has a ConfigLocation.
                    foreach (var instance in controller.FeatureInstances.OfType<IConfigurableFeatureInstance>())
                    {
                        Trace.WriteLine(string.Format("Attempting to update Feature Instance: {0}", instance));
                        this.UpdateEnabledFlag(instance.ConfigLocation);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }

        /// <summary>
        /// Rewrites the file at configPath in place; it returns without writing when the file or
        /// its configuration root is absent.
        /// </summary>
        private void UpdateEnabledFlag(string configPath)
        {
            if (!File.Exists(configPath))
            {
                Trace.WriteLine(string.Format("File: {0} was not found, not updating configuration", configPath));
                return;
            }
            // Enabled is turned into the lowercase text true or false for the attribute.
            var newValue = this.Enabled ? "true" : "false";
            Trace.WriteLine(string.Format("Setting generatePublisherEvidence enabled = {0} in: {1}", newValue, configPath));

            var document = new ConfigXmlDocument();
            document.Load(configPath);
            // A document with no child nodes has no configuration root to attach elements to.
            if (!document.HasChildNodes)
            {
                Trace.WriteLine("\\tEmpty document.. do nothing");
                return;
            }

            // When the element already exists at this path, only its enabled attribute changes,
            // and its other attributes and siblings stay as they are.
            var genEvidenceElement = document.SelectSingleNode("/configuration/runtime/generatePublisherEvidence") as XmlElement;
            if (genEvidenceElement == null)
            {
                var configNode = document.SelectSingleNode("/configuration");
                if (configNode == null)
                {
                    Trace.WriteLine("\\tNo configuration element found...do nothing");
                    return;
                }

                // An existing runtime element is reused; one is created only when none exists. For
                // example, with Enabled true, <configuration/> becomes
                // <configuration><runtime><generatePublisherEvidence enabled="true"
                // /></runtime></configuration>.
                var runtimeNode = document.SelectSingleNode("/configuration/runtime");
                if (runtimeNode == null)
                {
                    runtimeNode = document.CreateElement("runtime");
                    configNode.AppendChild(runtimeNode);
                }
                genEvidenceElement = document.CreateElement("generatePublisherEvidence");
                runtimeNode.AppendChild(genEvidenceElement);
            }
            // SetAttribute overwrites any earlier value, so running twice with the same flag
            // produces the same content.
            genEvidenceElement.SetAttribute("enabled", newValue);
            document.Save(configPath);
            Trace.WriteLine("\\tenabled attribute set and file saved.");
        }
    }
}
