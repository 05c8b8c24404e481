using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Xml.Modifier;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration
{
    /// <summary>
    /// A step which merges an XML file into a .NET configuration file.
    /// </summary>
    public class MergeConfigurationStep : DeploymentStep
    {
        /// <summary>
        /// Holds a copy of the config file.  Must save off and then load on rollback since no changes are made to the file until complete pkg. has been processed successfully. 
        /// </summary>
        protected MemoryStream ConfigFileContents { get; set; }

        /// <summary>
        /// Stores if the step can be rollbacked
        /// </summary>
        protected bool AllowRollback { get; set; }

        /// <summary>
        /// Stores the name of the configuration file
        /// </summary>
        protected string ConfigurationFile { get; set; }

        /// <summary>
        /// Stores the name of the merge file
        /// </summary>
        protected string MergeFile { get; set; }

        /// <summary>
        /// Store if the step will continue and ignore the missing merge file
        /// </summary>
        protected bool SkipMissingFiles { get; set; }

        /// <summary>
        /// Set only by CheckPrerequisites; Execute does nothing while it is false, so that method
        /// must run first.
        /// </summary>
        protected bool MergeFileExists { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeConfigurationStep"/> class.
        /// </summary>
        /// <param name="fullMergeFilePath">The full merge file path.</param>
        /// <param name="fullConfigFilePath">The full config file path.</param>
        public MergeConfigurationStep(string fullMergeFilePath, string fullConfigFilePath, bool skipMissingMergeFile)
        {
            // Only the merge path is validated here; a missing config file is reported later by
            // CheckPrerequisites.
            if (string.IsNullOrEmpty(fullMergeFilePath))
            {
                throw new ArgumentOutOfRangeException("fullMergeFilePath");
            }
            this.ConfigurationFile = fullConfigFilePath;
            this.MergeFile = fullMergeFilePath;
            // Rollback starts enabled; nothing in this class turns it off.
            this.AllowRollback = true;
            this.SkipMissingFiles = skipMissingMergeFile;
        }

        /// <summary>
        /// Implementation should check for completeness of information before initiating any part of the step in the event of missing or malformed input.
        /// </summary>
        /// <exception cref="ArgumentException"/>
        public override void CheckPrerequisites()
        {
            Trace.WriteLine(String.Format("[MergeConfigurationStep] Check prerequisites: Configuration file: {0} Merge file: {1}", ConfigurationFile, MergeFile));
            if (!File.Exists(ConfigurationFile))
            {
                Trace.WriteLine(String.Format("The configuration file: {0} could not be found", ConfigurationFile));
                throw new FileNotFoundException(ConfigurationFile, ConfigurationFile);
            }
            //This is mainly a issue in server when aliases are deployed using web.config, which is wrongly placed under root.
            //On removing the site or the last alias from a site, we try to merge this configuration wchi is empty, leading to ins failure
            try
            {
                // The load only probes whether the file parses; the document itself is discarded.
                XDocument doc = new XDocument();
                doc = XDocument.Load(ConfigurationFile);
            }
            catch (XmlException)
            {
                Trace.WriteLine(String.Format("Removing invalid configuration file  - {0}.", ConfigurationFile));
                // An unparsable config file is deleted and the method returns before
                // MergeFileExists is set, so Execute then skips the merge.
                File.Delete(ConfigurationFile);
                return;
            }

            // Cached so Execute can skip the merge without checking the disk again.
            this.MergeFileExists = File.Exists(MergeFile);

            if (this.MergeFileExists)
            {
                return;
            }

            // The file could not be found, raise an exception if the file is required, continue otherwise
            Trace.WriteLine(String.Format("The merge file: {0} could not be found", MergeFile));
            // A missing merge file is an error only when skipping was not requested.
            if (!this.SkipMissingFiles)
            {
                throw new FileNotFoundException(MergeFile, MergeFile);
            }
        }

        /// <summary>
        /// Implementation should execute an action that is idempotent.
        /// </summary>
        /// <param name="notUsed">Stores the work which was done in some steps before</param>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("[MergeConfigurationStep] Execute starts");
            // Also false when CheckPrerequisites deleted an invalid config file or was never
            // called.
            if (!MergeFileExists)
            {
                Trace.WriteLine("[MergeConfigurationStep] The merge file does not exist, do nothing...");
                return;
            }

            this.ModifyFile();
            Trace.WriteLine("[MergeConfigurationStep] Execute ends");
        }

        /// <summary>
        /// Reverts the changes made during execution.
        /// </summary>
        public override void RollBack()
        {
            //If rollback is not allowed, do not process. If we allow this case and encounter exception, web site will not open at all.
            if (AllowRollback)
            {
                Trace.WriteLine("MergeConfigurationStep:Rollback starts");
                try
                {
                    // Null when ModifyFile never ran, so a rollback before Execute leaves the file
                    // untouched.
                    if (this.ConfigFileContents != null)
                    {
                        Trace.WriteLine("Restoring copy of config file contents to file " + this.ConfigurationFile);

                        // Recreated so the FileMode.Open below does not throw after the file was
                        // deleted.
                        if (!File.Exists(ConfigurationFile))
                        {
                            Trace.WriteLine("The config file is missing. Creating a new one.");
                            File.Create(ConfigurationFile).Dispose();
                        }

                        // FileMode.Open keeps any existing bytes, so SetLength truncates the file
                        // to the backup's length and no tail of a longer merged file remains.
                        using (FileStream fileStream = new FileStream(this.ConfigurationFile, FileMode.Open, FileAccess.Write))
                        {
                            fileStream.Seek(0, SeekOrigin.Begin);
                            fileStream.SetLength(this.ConfigFileContents.Length);
                            this.ConfigFileContents.WriteTo(fileStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only traced, so rollback never throws to its caller.
                    Trace.WriteLine("MergeConfigurationStep:Rollback encountered exception: " + ex);
                }
                Trace.WriteLine("MergeConfigurationStep:Rollback ends");
            }
        }

        /// <summary>
        /// Modify the xml file according to the update method
        /// </summary>
        private void ModifyFile()
        {
            Trace.WriteLine("[MergeConfigurationStep::ModifyFile] Backup configuration file");
            // Backup the configuration file first of all
            using (Stream fileStream = new FileStream(ConfigurationFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The backup is taken before any change so RollBack can restore the original
                // bytes.
                var bytes = new Byte[fileStream.Length];
                // A single Read call is trusted to fill the buffer; the cast limits the file to
                // int range.
                fileStream.Read(bytes, 0, (int)fileStream.Length);

                this.ConfigFileContents = new MemoryStream(bytes);
            }
            // The choice is made by substring, not extension, so a name such as "a.xslt.bak" also
            // takes the XSLT path.
            if (MergeFile.Contains(".xslt"))
            {
                Trace.WriteLine(string.Format("[MergeConfigurationStep::ModifyFile] Transform configuration file {0} using {1}", ConfigurationFile, MergeFile));
                // Apply XSLT transformation
                XPathDocument xpathDoc = new XPathDocument(ConfigurationFile, XmlSpace.Preserve);
                // The source is read fully into the XPathDocument before the writer below reopens
                // and overwrites the same file.
                XslCompiledTransform compiledTransform = new XslCompiledTransform();
                compiledTransform.Load(MergeFile);

                using (XmlWriter writer = XmlWriter.Create(ConfigurationFile, compiledTransform.OutputSettings))
                {
                    // The transform output replaces the config file in place, using the output
                    // settings declared by the stylesheet.
                    compiledTransform.Transform(xpathDoc, null, writer);
                    writer.Close();
                }
            }
            else if (MergeFile.Contains(".merge") || MergeFile.Contains(".unmerge"))
            {
                // A merge file matching none of the patterns is silently ignored after the backup.
                Trace.WriteLine(string.Format("[MergeConfigurationStep::ModifyFile] Merge configuration file {0} using {1}", ConfigurationFile, MergeFile));
                // Apply MergeConfigFiles.xml tool
                XmlModifier.Process(ConfigurationFile, MergeFile);
            }
        }
    }
}
