using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.Xml.Modifier;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration
{
    /// <summary>
    /// A deployment step class for Applying XSLT transformations and _winsetup merge files to configuration files.
    /// 
    /// There are three possible use cases in which transforms are to be applied:
    /// 
    /// Feature Activate: Apply transforms defined in the instances file class to the instances target file.
    /// Feature Deactivate: Restore the target file to its original state from before the activation step.
    /// Upgrade: Similar to the activation step, but only apply transforms from versions higher than the previously installed version.
    /// </summary>
    public class TransformConfigurationStep : DeploymentStep
    {
        /// <summary>
        /// Taken from the feature class version at construction. It selects which backup folder the
        /// original configuration is restored from.
        /// </summary>
        private string backupVersionNumber;

        private readonly IFeatureInstance instanceToTransform;
        private readonly Version transformFromVersion;

        /// <summary>
        ///  Initializes a new instance of the <see cref="TransformConfigurationStep"/> with the specified instance description.
        /// </summary>
        /// 
        /// <param name="featureInstance">The feature instance to be activated.</param>
        /// <param name="fromVersion">Version to upgrade from.</param>        
        /// <exception cref="ArgumentNullException">Thrown if @param featureInstance is null</exception>
        public TransformConfigurationStep(IFeatureInstance featureInstance, Version fromVersion)
        {
            Trace.WriteLine(String.Format("TransformConfigurationStep:Transforming '{0}' configuration from version {1}.", featureInstance.Id, fromVersion));
            
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            if (fromVersion == null)
            {
                throw new ArgumentNullException("fromVersion");
            }

            instanceToTransform = featureInstance;
            transformFromVersion = fromVersion;

            backupVersionNumber = instanceToTransform.FeatureClass.Version.ToString();
        }

        public override void CheckPrerequisites()
        {
           
        }

        /// <summary>
        /// Execute configuration tranformation, root instance configuration paths are used as reference.
        /// </summary>        
        public override void Execute(IDictionary<string, object> notUsed)
        {
            // Target paths are resolved against the root instance's DeployFolder, for child
            // instances as well.
            var deployFolder = GetRootInstance(instanceToTransform).Data["DeployFolder"];
            //  Get all the unique file targets, we don't want to apply featureClasses transforms multiple times.
            var targetFilesToTransform = instanceToTransform.FeatureClass.TransformationDefinitions.Select(feat => feat.TargetFile).Distinct().ToList();

            //  Always restore the original file, if there are multiple feature instances we want to be able to revert back.
            //  This will also guarantee consistent upgrade transforms are applied.
            RestorePreviousConfigurationFile();

            // Each distinct target file is transformed in place, one transform after another, each
            // reading the previous result.
            foreach (string file in targetFilesToTransform)
            {
                Trace.WriteLine(String.Format("TransformConfigurationStep:Execute: Processing transforms to apply to file '{0}'", file));

                string fileToTransform = Path.Combine(deployFolder, file);
                //  Framework defined transformations, sort in ascending order. This guarantees transforms are applied in sequential order in the case of an upgrade.                
                var transformationsToApply = instanceToTransform.FeatureClass.TransformationDefinitions
                                                .Where(tran => tran.TargetFile == file)                                
                                                .Where(ver => new Version(ver.ToVersion) > transformFromVersion)
                                                .OrderBy(ver => new Version(ver.ToVersion)).ToList();

                // Only transforms whose ToVersion is strictly greater than the from-version run,
                // lowest first. Example: from 2.0, with transforms to 1.5, 2.0, 2.1 and 3.0, only
                // 2.1 and then 3.0 are applied. A malformed ToVersion makes new Version throw.
                foreach (var tran in transformationsToApply)
                {
                    var transformationFile = Path.Combine(instanceToTransform.FeatureClass.DirectoryPath, tran.TransformFile);
                    Trace.WriteLine(String.Format("TransformConfigurationStep:Execute: Executing transform file '{0}'", transformationFile));
                    TransformFile(fileToTransform, transformationFile);
                }
                
            }
        }

        // Selects the correct transformation path depending on the file extension
        private static void TransformFile(string fileToTransform, string transformationFile)
        {
            // The choice is by substring of the whole path: ".xslt" is tried first, then ".merge".
            // Any other file is skipped without error.
            if (transformationFile.Contains(".xslt"))
            {
                // The source is read completely into an XPathDocument before the writer recreates
                // the same file, so input and output can share one path. Whitespace is preserved.
                var myXPathDoc = new XPathDocument(fileToTransform, XmlSpace.Preserve);
                var myXslTransform = new XslCompiledTransform();                
                myXslTransform.Load(transformationFile);

                // The writer uses the stylesheet's own output settings.
                using (XmlWriter writer = XmlWriter.Create(fileToTransform, myXslTransform.OutputSettings))
                {
                    myXslTransform.Transform(myXPathDoc, null, writer);
                    writer.Close();
                }
            }
            else if (transformationFile.Contains(".merge"))
            {
                XmlModifier.Process(fileToTransform, transformationFile);
            }
        }
        
        public override void RollBack()
        {
            // Transformation steps do not leave actual changes to the environment directly.
            // Rollbacks are performed as the last installation step.
        }

        /// <summary>
        /// Retrieves the root feature instance for any provided feature instance.
        /// </summary>
        /// <param name="featureInstance">Any feature instance.</param>
        /// <returns>Root instance.</returns>
        private static IFeatureInstance GetRootInstance(IFeatureInstance featureInstance)
        {
            var rootInstance = featureInstance.FrameworkController.GetInstance(featureInstance.RootInstance);
            return rootInstance;
        }

        /// <summary>
        /// Copies the original configuration file back its provided location from the backup folder.
        /// </summary>
        private void RestorePreviousConfigurationFile()
        {
            //  Only root instances have a saved "_winsetup" location to copy back from backup.
            //  Child instances cannot be restored individually in this fashion.
            if (instanceToTransform.ParentInstance != Guid.Empty)
                return;

            string configLocation = GetRootInstance(instanceToTransform).Data["ConfigLocation"];            

            Trace.WriteLine(String.Format("TransformConfigurationStep:RestorePreviousConfigurationFile: '{0}'", configLocation));
            var fileInfo = new FileInfo(configLocation);
            var instanceBackupPath = instanceToTransform.GetInstanceBackupPath(backupVersionNumber);            
            var validConfigurationBackupFile = Path.Combine(instanceBackupPath, fileInfo.Name);

            // Overwrites the live configuration with the same-named file from the backup folder
            // for backupVersionNumber. File.Copy throws if that backup does not exist.
            File.Copy(validConfigurationBackupFile, configLocation, true);
        }        
    }
}
