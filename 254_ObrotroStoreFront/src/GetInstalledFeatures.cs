/*
 * Implements Get-STFInstalledFeatures, which writes each feature class held by
 * FrameworkManagement.FrameworkController.FeatureClasses to the pipeline, one object per entry.
 * The cmdlet takes no parameters and does no filtering or sorting, so the output is that
 * collection in its own order. Trace lines bracket the work, and any exception is logged and
 * reported as a non-terminating error instead of stopping the pipeline.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    // These attributes carry help text only; the sample output shows the property layout of a
    // written object. The Cmdlet attribute turns ShouldProcess support off and sets ConfirmImpact
    // to None, so -WhatIf and -Confirm are not offered for this read-only command.
    [CmdletDescription("Get the details of the Storefront features on the system",
        "Get the details of the Storefront features on the system.")]
    [CmdletExample(ExampleName = "Get all features installed", ExampleCommand = "Get-STFInstalledFeatures",
        ExampleRemarks = "Get all the features that are installed.", ExampleOutput =
            "Path                           : C:\\Program Files\\Obrotro\\Receiver StoreFront\\ClusterManagement\r\nConfigLocation                 : C:\\Program Files\\Obrotro\\Receiver StoreFront\\ClusterManagement\\feature.config\r\nConfigTypeName                 : Executable\r\nId                             : 82545fc5-2809-4d69-941f-21163d8bca30\r\nClassType                      : 4a9f261e-db72-4980-a8ca-09e81927a766\r\nFrameworkController            : Obrotro.DeliveryServices.Framework.FileBased.FrameworkController\r\nParentInstance                 : 00000000-0000-0000-0000-000000000000\r\nRootInstance                   : 82545fc5-2809-4d69-941f-21163d8bca30\r\nTenantId                       : 860e9401-39c8-4f2c-928d-34251102b840\r\nData                           : {[DeployFolder, C:\\Program Files\\Obrotro\\Receiver StoreFront\\ClusterManagement],\r\n                                 [EventSource, ], [Name, ClusterManagement], [ConfigLocation, C:\\Program\r\n                                 Files\\Obrotro\\Receiver StoreFront\\ClusterManagement\\feature.config]...}\r\nReadOnlyData                   : {[Name, ClusterManagement], [Cmdlet, Add-DSBasicFeature], [Snapin,\r\n                                 Obrotro.DeliveryServices.Framework.Commands], [Tenant,\r\n                                 860e9401-39c8-4f2c-928d-34251102b840]}\r\nParameterData                  : {[Folder, C:\\Program Files\\Obrotro\\Receiver StoreFront\\ClusterManagement],\r\n                                 [RequiredInstanceId, 82545fc5-2809-4d69-941f-21163d8bca30], [FeatureClassId,\r\n                                 4a9f261e-db72-4980-a8ca-09e81927a766]}\r\nAdditionalInstanceDependencies : {}\r\nIsDeployed                     : True\r\nFeatureClass                   : Obrotro.DeliveryServices.Framework.Feature.FeatureClass\r\n\r\nPath                           : C:\\Program Files\\Obrotro\\Receiver StoreFront\\Services\\ConfigurationReplication\r\nConfigLocation                 : C:\\Program Files\\Obrotro\\Receiver StoreFront\\Services\\ConfigurationReplication\\Obrotro.D\r\n                                 eliveryServices.ConfigurationReplicationService.ServiceHost.exe.config\r\nConfigTypeName                 : Executable\r\nId                             : a56e0a1b-661b-4cd9-8802-89e34c0e989f\r\nClassType                      : e6bb3590-d9bd-4e76-8d4d-a340a8635413\r\nFrameworkController            : Obrotro.DeliveryServices.Framework.FileBased.FrameworkController\r\nParentInstance                 : 00000000-0000-0000-0000-000000000000\r\nRootInstance                   : a56e0a1b-661b-4cd9-8802-89e34c0e989f\r\nTenantId                       : 860e9401-39c8-4f2c-928d-34251102b840\r\nData                           : {[DeployFolder, C:\\Program Files\\Obrotro\\Receiver\r\n                                 StoreFront\\Services\\ConfigurationReplication], [EventSource, ], [StartService, True],\r\n                                 [WindowsServiceName, ObrotroConfigurationReplication]...}\r\nReadOnlyData                   : {[WindowsServiceName, ObrotroConfigurationReplication], [Name,\r\n                                 ConfigurationReplication], [Cmdlet, Add-DSConfigurationReplication], [Snapin,\r\n                                 Obrotro.DeliveryServices.ConfigurationReplication.Commands]...}\r\nParameterData                  : {[Folder, C:\\Program Files\\Obrotro\\Receiver\r\n                                 StoreFront\\Services\\ConfigurationReplication], [StartService, ]}\r\nAdditionalInstanceDependencies : {}\r\nIsDeployed                     : True\r\nFeatureClass                   : Obrotro.DeliveryServices.Framework.Feature.FeatureClass\r\n...")]
    [Cmdlet(VerbsCommon.Get, "STFInstalledFeatures",
        SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(FeatureClass))]
    public class GetInstalledFeatures : SDKCmdletBase
    {
        private const string Noun = "InstalledFeatures";

        protected override void ProcessRecord()
        {
            try
            {
                // The entry trace uses the base class's CmdletName. The matching completion trace
                // below is reached only when the whole collection has been written without an
                // exception.
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));

                // The WriteObject method group is passed as the per-item action, so each
                // FeatureClass goes out as a separate pipeline object rather than as one
                // collection. If an exception occurs partway, objects already written stay in the
                // pipeline, the remaining ones are not written, and control moves to the catch.
                FrameworkManagement.FrameworkController.FeatureClasses.ForEach(WriteObject);
                
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                // This follows the same logging and wrapping pattern as the other cmdlets, with a
                // different first logger argument and the FeaturesError resource text formatted
                // around the exception message. The original exception stays attached as
                // InnerException, and its type's full name becomes the error id.
                LogException(e, 5, 2852, false);
                WriteError(new ErrorRecord(
                        new Exception(String.Format(Properties.Resources.FeaturesError, e.Message), e),
                        e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
