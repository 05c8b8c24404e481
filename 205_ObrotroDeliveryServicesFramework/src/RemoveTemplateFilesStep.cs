namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Install.Metadata;

    /// <summary>
    /// Removes from a folder the files and folders that the feature class's template lists (what
    /// <see cref="CopyTemplateFilesStep"/> copied there); other content, and folders holding it, stay.
    /// </summary>
    public class RemoveTemplateFilesStep : DeploymentStep
    {
        protected FolderDTO TemplateFiles { get; set; }

        protected string TargetFolder { get; set; }

        public RemoveTemplateFilesStep(FolderDTO templateFiles, string targetFolder)
        {
            if (templateFiles == null)
            {
                throw new ArgumentNullException("templateFiles");
            }

            if (string.IsNullOrEmpty(targetFolder))
            {
                throw new ArgumentNullException("targetFolder");
            }

            TemplateFiles = templateFiles;
            TargetFolder = targetFolder;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("RemoveTemplateFilesStep:Execute starts");
            TemplateFiles.RemoveFeatureFiles(TargetFolder, true);
            Trace.WriteLine("RemoveTemplateFilesStep:Execute ends");
        }
    }
}
