/*
 * Implements the Add-DSWebApplication cmdlet, which validates a site id, a virtual path and an
 * optional folder and event source, then creates a web application feature instance and writes it
 * to the pipeline. The feature class comes from the framework controller in the registry, and the
 * instance is built by the base class's CreateInstance from a property dictionary. Any failure
 * after the ShouldProcess check, including a failed validation, is traced, reported with a warning
 * and written as a non-terminating error rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.WebApplication.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, "DSWebApplication", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWebApplication : AddFeatureBase
    {
        /// <summary>
        /// Names of the two parameter sets, which make AppPool and UseDeliveryServicesAppPool
        /// mutually exclusive; one of them must be given.
        /// </summary>
        protected const string ParameterSetAppPoolSpecified = "AppPoolSpecified";
        protected const string ParameterSetDefaultAppPoolSpecified = "CreateDefaultAppPool";

        [Parameter(Position = 0, Mandatory = true)]
        public long SiteId { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public string DefaultDocuments { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ParameterSetAppPoolSpecified)]
        [ValidateNotNullOrEmpty]
        public string AppPool { get; set; }

        /// <summary>
        /// ProcessRecord never reads this switch. When this set is chosen, AppPool stays null and
        /// the ApplicationPool property is stored as null.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ParameterSetDefaultAppPoolSpecified)]
        public SwitchParameter UseDeliveryServicesAppPool { get; set; }

        [Parameter(Mandatory = false)]
        public string EventSource { get; set; }

        protected override void ProcessRecord()
        {
            // Slashes are replaced, so site 1 with path "/app/api" gives the description "1
            // _app_api".
            var logDescription = string.Format("{0} {1}", SiteId, VirtualPath).Replace("/", "_");

            using (CreateCmdletTracer(logDescription))
            {
                DSCmdletBase.TraceLine("AddDSWebApplication::ProcessRecord");

                // Under -WhatIf, or when confirmation is declined, the cmdlet returns before
                // validating or creating anything.
                if (!ShouldProcess(string.Format(FrameworkStepsResources.ShouldProcessAddIISFeature, SiteId, VirtualPath)))
                {
                    return;
                }

                try
                {
                    // Validation happens inside the try, so a bad argument is reported through the
                    // catch block as an error record and is not thrown to the caller.
                    if (!VirtualPath.IsWellFormedVirtualPath())
                    {
                        throw new PSArgumentOutOfRangeException("VirtualPath", VirtualPath, string.Empty);
                    }

                    string folder = null;
                    if (Folder != null)
                    {
                        // GetFullPath normalises the path, so "C:\sites\..\app" becomes "C:\app".
                        // A relative Folder such as "app" is still rejected, because the raw value
                        // must also be rooted. Invalid path characters make GetFullPath throw, and
                        // that exception reaches the catch below.
                        folder = Path.GetFullPath(Folder);
                        if (!Path.IsPathRooted(Folder) || !folder.IsFullLocalPath())
                        {
                            throw new PSArgumentOutOfRangeException("Folder", Folder, string.Empty);
                        }
                    }

                    // EventSource has no ValidateNotNullOrEmpty attribute, so an explicit empty
                    // string is rejected here. Omitting the parameter falls back to
                    // "WebApplication".
                    if ((EventSource != null) && String.Empty.Equals(EventSource))
                    {
                        throw new PSArgumentOutOfRangeException("EventSource");
                    }

                    var eventSource = EventSource ?? "WebApplication";

                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    var webApplicationClass = frameworkController.GetClass(WebApplicationConstants.WebApplicationClassID);
                    if (webApplicationClass == null)
                    {
                        throw new FeatureClassNotFoundException(WebApplicationConstants.WebApplicationClassID);
                    }

                    // When Folder is omitted, Directory is null. DefaultDocuments is stored as an
                    // empty string instead of null, and SiteId is formatted with the invariant
                    // culture so the digits do not depend on locale.
                    var properties = new Dictionary<string, string>
                        {
                            // EventSource property should be the first, so it is written in INI file first. Usismng Configuration API will
                            // change the order of properties. INI file is parsed by install steps without Configuration parser. 
                            {"EventSource", eventSource},
                            {"SiteID", SiteId.ToString(CultureInfo.InvariantCulture)},
                            {"VirtualPath", VirtualPath},
                            {"Directory", folder},
                            {"ApplicationPool", AppPool},
                            {"DefaultDocuments", DefaultDocuments ?? string.Empty}
                        };

                    DSCmdletBase.TraceLine("AddDSWebApplication::ProcessRecord calling CreateInstance");
                    // The cast throws if a different type comes back, and that exception is caught
                    // below. A null result passes the cast and is handled by the next check.
                    var webApplicationInstance = (WebApplicationInstance)CreateInstance(webApplicationClass, null, properties);

                    if (webApplicationInstance == null)
                    {
                        DSCmdletBase.TraceLine("WebApplicationInstance could not be created.");
                        throw new Exception("WebApplicationInstance could not be created.");
                    }

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(webApplicationInstance);
                    DSCmdletBase.TraceLine("AddDSWebApplication::Completed okay");
                }
                catch (Exception ex)
                {
                    // The full exception, including its stack trace, goes to the trace log, while
                    // the user gets a resource warning followed by an error record.
                    DSCmdletBase.TraceLine("AddDSWebApplication::Caught exception: " + ex);
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    GiveExtraErrorMessageDetails(ex);

                    // The error id is the exception's full type name, for example
                    // System.Management.Automation.PSArgumentOutOfRangeException for a bad
                    // VirtualPath.
                    var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }

        protected void GiveExtraErrorMessageDetails(Exception ex)
        {
            return;
        }
    }
}
