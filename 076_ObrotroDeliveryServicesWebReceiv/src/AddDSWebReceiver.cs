/*
 * Adds a web receiver feature instance under an IIS site and virtual path as a PowerShell cmdlet.
 * Each record opens a trace log named from the site id and virtual path, asks ShouldProcess, then
 * checks the virtual path and the optional folder. It looks up the feature class by a fixed GUID
 * through the framework controller and passes a string property dictionary to the inherited
 * CreateInstance. On success the instance is written to the pipeline; any exception after
 * ShouldProcess is traced and reported as a warning plus a non-terminating error, and is not
 * rethrown.
 */
using Obrotro.DeliveryServices.Features.WebReceiver.Installer;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, InstallerConstants.WebReceiverNoun,
    SupportsShouldProcess = true,
    ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWebReceiver : AddFeatureBase
    {
        [Parameter(
            Position = 0,
            Mandatory = true,
            HelpMessageBaseName = @"Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources",
            HelpMessageResourceId = "SiteIdParameter")]
        public long SiteId { get; set; }

        [Parameter(
            Position = 1,
            Mandatory = true,
            HelpMessageBaseName = @"Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources",
            HelpMessageResourceId = "VirtualPathParameter")]
        [ValidateNotNullOrEmpty]
        public String VirtualPath { get; set; }

        [Parameter(
            Position = 2,
            Mandatory = false,
            HelpMessageBaseName = @"Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources",
            HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public String Folder { get; set; }

        [Parameter(
            Position = 3,
            Mandatory = true,
            HelpMessageBaseName = @"Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources",
            HelpMessageResourceId = "AppPoolParameter")]
        [ValidateNotNullOrEmpty]
        public String AppPool { get; set; }

        protected override void ProcessRecord()
        {
            // Slashes are replaced so the name can be used as a file name, e.g. SiteId 1 and
            // "/Receiver/Store" give "1 _Receiver_Store".
            string traceFileName = string.Format("{0} {1}",SiteId,VirtualPath).Replace('/', '_');

            // The using block disposes the tracer on every exit, including the early return and
            // the caught-exception path.
            using (CmdletTracer ct = new CmdletTracer(
                DSRegistry.GetRegistry().Path.LogPath, this, traceFileName))
            {
                DSCmdletBase.TraceLine("AddDSWebReceiver::ProcessRecord");

                // When ShouldProcess returns false, as with -WhatIf or a declined confirmation,
                // nothing is validated or created and no error is written.
                if(!ShouldProcess(
                    string.Format(FrameworkStepsResources.ShouldProcessAddIISFeature,
                        SiteId,
                        VirtualPath)))
                {
                    return;
                }

                try
                {
                    // Validate VirtualPath...
                    if (!VirtualPath.IsWellFormedVirtualPath())
                    {
                        // ValidateNotNullOrEmpty has already rejected null and empty values, so
                        // this covers only non-empty values that fail the format check.
                        throw new PSArgumentOutOfRangeException("VirtualPath", VirtualPath, "");
                    }

                    // Convert Folder to physical path...
                    string physicalPath = null;
                    // Folder is optional; when it is omitted, physicalPath stays null and
                    // "Directory" is added to the dictionary with a null value.
                    if (Folder != null)
                    {
                        // C# Path.GetFullPath converts relative to absolute path in context of current directory.
                        physicalPath = Path.GetFullPath(Folder);

                        // Check it's absolute, rooted, and local...
                        if (!Path.IsPathRooted(Folder) ||
                            !physicalPath.IsFullLocalPath())
                        {
                            // The rooted check runs on the raw input, so a relative value such as
                            // "web" is rejected even though GetFullPath would have turned it into
                            // an absolute path.
                            throw new PSArgumentOutOfRangeException("Folder", Folder, "");
                        }
                    }

                    // Get *class* for web receiver...
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    FeatureClass waClass = frameworkController.GetClass(
                        InstallerConstants.WebReceiverClassGuid);
                    // A missing class becomes FeatureClassNotFoundException, which the catch below
                    // reports like any other failure.
                    if (null == waClass)
                    {
                        throw new FeatureClassNotFoundException(InstallerConstants.WebReceiverClassGuid);
                    }

                    // Prepare property dictionary expected by CreateInstance...
                    Dictionary<string, string> properties = new Dictionary<string, string>()
                    {
                        { "SiteID", SiteId.ToString() },
                        { "VirtualPath", VirtualPath },
                        { "Directory", physicalPath },
                        { "ApplicationPool", AppPool },
                        { "DefaultDocuments", "Default.htm" },
                    };

                    DSCmdletBase.TraceLine("AddDSWebReceiver::ProcessRecord calling CreateInstance");
                    // No parent instance is passed. If the result is not a WebReceiverInstance,
                    // the cast throws and the catch reports it.
                    WebReceiverInstance instance = (WebReceiverInstance)CreateInstance(waClass, (IFeatureInstance)null, properties);

                    if (null == instance)
                    {
                        DSCmdletBase.TraceLine("WebApplicationInstance could not be created.");
                        throw new Exception("WebApplicationInstance could not be created.");
                    }

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    // The instance reaches the pipeline only after creation succeeded and returned
                    // a non-null result.
                    WriteObject(instance);
                    DSCmdletBase.TraceLine("AddDSWebReceiver::Completed okay");
                }
                catch (Exception exc)
                {
                    DSCmdletBase.TraceLine("AddDSWebReceiver::Caught exception: " + exc);
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The error id is the exception's full type name, e.g.
                    // "System.Management.Automation.PSArgumentOutOfRangeException", with no target
                    // object; WriteError does not stop the cmdlet.
                    ErrorRecord errorRecord =
                        new ErrorRecord(
                            exc,
                            exc.GetType().FullName,
                            ErrorCategory.NotSpecified,
                            null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
