/*
 * Exposes feature configuration as a PowerShell drive. NewDrive checks the drive name and root,
 * reads the mandatory DSName dynamic parameter, finds the matching top-level configurable feature
 * instance and wraps its opened configuration in a ServiceDriveInfo. Each item and property
 * operation after that starts from GetDriveWrapperFromPath, which picks the registered drive whose
 * root prefixes the path. The operation then hands the drive and path to
 * ConfigurationCmdletProviderHelper or to the drive's item wrappers. Path joining and splitting go
 * through Model.Helpers, so the provider and the helper share the same path rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Management.Automation;
using System.Management.Automation.Provider;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.ConfigurationProvider.Model;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider
{
    /// <summary>
    /// Registered under the provider name DeliveryServices, and declares no optional capabilities
    /// such as filters, include/exclude or credentials.
    /// </summary>
    [CmdletProvider("DeliveryServices", ProviderCapabilities.None)]
    [Localizable(false)]
    public class ConfigurationCmdletProvider : NavigationCmdletProvider, IPropertyCmdletProvider
    {
        /// <summary>
        /// Used as the drive description when New-PSDrive is given none.
        /// </summary>
        private const string ProviderDescription = "Obrotro Delivery Services Configuration Provider";
        /// <summary>
        /// Name of the dynamic parameter that NewDriveDynamicParameters adds to New-PSDrive and
        /// NewDrive reads back.
        /// </summary>
        private const string NewDriveDynamicParameterName = "DSName";

        /// <summary>
        /// Example: parent DS:\ and child DeliveryServices give DS:\DeliveryServices;
        /// Helpers.MakePath handles forward slashes and drive-only leaves.
        /// </summary>
        protected override string MakePath(string parent, string child)
        {
            return Model.Helpers.MakePath(parent, child);
        }

        /// <summary>
        /// A path whose parent would lie at or above the drive root yields the root itself, so
        /// navigation never climbs out of the drive.
        /// </summary>
        protected override string GetParentPath(string path, string root)
        {
            return Model.Helpers.GetParentPath(path, root);
        }

        protected override string GetChildName(string path)
        {
            return Model.Helpers.GetChildName(path);
        }

        /// <summary>
        /// Returns false when no drive matches the path or the drive finds no item there, so an
        /// unresolved path never counts as a container.
        /// </summary>
        protected override bool IsItemContainer(string path)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);

            if (drive != null)
            {
                IItemWrapper itemWrapper = drive.GetObject(path);
                if (itemWrapper != null)
                {
                    return itemWrapper.IsItemContainer;
                }
            }
            return false;
        }


        /// <summary>
        /// An empty pick list returns every property of the item. A requested name the item lacks
        /// still appears with a null value and adds one warning, and all warnings are written
        /// before the property object.
        /// </summary>
        public void GetProperty(string path, Collection<string> providerSpecificPickList)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            IList<string> warnings;
            var properties = ConfigurationCmdletProviderHelper.GetProperties(drive, path, providerSpecificPickList, out warnings);
            foreach (var warning in warnings)
            {
                WriteWarning(warning);
            }
            WritePropertyObject(properties, path);
        }

        /// <summary>
        /// None of the property operations offer dynamic parameters.
        /// </summary>
        public object GetPropertyDynamicParameters(string path, Collection<string> providerSpecificPickList)
        {
            return null;
        }

        /// <summary>
        /// Each property on the incoming object is applied to the item in turn. Whatever the item
        /// wrapper throws propagates, such as NotSupportedException from the root
        /// FeatureConfiguration.
        /// </summary>
        public void SetProperty(string path, PSObject propertyValue)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            ConfigurationCmdletProviderHelper.SetProperties(drive, path, propertyValue);
        }

        public object SetPropertyDynamicParameters(string path, PSObject propertyValue)
        {
            return null;
        }

        /// <summary>
        /// Names are cleared one by one on the item at the path itself.
        /// </summary>
        public void ClearProperty(string path, Collection<string> propertyToClear)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            ConfigurationCmdletProviderHelper.ClearProperties(drive, path, propertyToClear);
        }

        public object ClearPropertyDynamicParameters(string path, Collection<string> propertyToClear)
        {
            return null;
        }



        /// <summary>
        /// Each child is written as a PSObject carrying an added Property note that lists its
        /// property names, at the path made by joining this path with the child's name.
        /// </summary>
        protected override void GetChildItems(string path, bool recurse)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            var children = ConfigurationCmdletProviderHelper.GetChildItems(drive, path);
            foreach (var psWriteableObject in children)
            {
                WriteItemObject(psWriteableObject.Object, psWriteableObject.Path, psWriteableObject.IsContainer);
            }
        }

        /// <summary>
        /// Writes each child's name string as the item object at its joined path, and the helper
        /// marks every entry as a non-container.
        /// </summary>
        protected override void GetChildNames(string path, ReturnContainers returnContainers)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            var children = ConfigurationCmdletProviderHelper.GetChildItemNames(drive, path);
            foreach (var psWriteableObject in children)
            {
                WriteItemObject(psWriteableObject.Object, psWriteableObject.Path, psWriteableObject.IsContainer);
            }
        }

        /// <summary>
        /// For the drive root, FeatureConfiguration answers true when at least one configuration
        /// section was loaded.
        /// </summary>
        protected override bool HasChildItems(string path)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            var itemWrapper = (IItemWrapper)drive.GetObject(path);
            return itemWrapper.HasChildItems();
        }

        /// <summary>
        /// The child named by the last path segment is created inside its parent item. When no
        /// drive matches, the error already written by GetDriveWrapperFromPath is the only outcome.
        /// </summary>
        protected override void NewItem(string path, string itemTypeName, object newItemValue)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            if (drive != null)
            {
                ConfigurationCmdletProviderHelper.AddChildItem(drive, path, newItemValue);
            }
        }

        /// <summary>
        /// Every exception from the removal becomes a non-terminating error record.
        /// NotImplementedException maps to NotImplemented; everything else maps to
        /// InvalidOperation, including the NotSupportedException thrown by
        /// FeatureConfiguration.Remove.
        /// </summary>
        protected override void RemoveItem(string path, bool recurse)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            try
            {
                ConfigurationCmdletProviderHelper.RemoveItem(drive, path, recurse);
            }
            catch (NotImplementedException exception)
            {
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotImplemented, path));
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.InvalidOperation, path));
            }           
        }

        protected override void ClearItem(string path)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            ConfigurationCmdletProviderHelper.ClearItem(drive, path);
        }

        /// <summary>
        /// Writes what the wrapper's GetItem returns, which for the drive root is the
        /// FeatureConfiguration wrapper itself.
        /// </summary>
        protected override void GetItem(string path)
        {
            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            var itemWrapper = (IItemWrapper) drive.GetObject(path);
            WriteItemObject(itemWrapper.GetItem(), path, itemWrapper.IsItemContainer);
        }

        /// <summary>
        /// Answers false instead of throwing for any failure: no matching drive, a missing path
        /// segment, or an exception such as a configuration error rethrown by
        /// FeatureConfiguration.GetObject.
        /// </summary>
        protected override bool ItemExists(string path)
        {
            try
            {
                IDriveWrapper drive = GetDriveWrapperFromPath(path);
                if (drive == null)
                {
                    return false;
                }
                var itemWrapper = drive.GetObject(path);
                return itemWrapper != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null value is rejected before any drive lookup. Otherwise the parent item replaces its
        /// child named by the last segment.
        /// </summary>
        protected override void SetItem(string path, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            IDriveWrapper drive = GetDriveWrapperFromPath(path);
            ConfigurationCmdletProviderHelper.SetItem(drive, path, value);
        }


        /// <summary>
        /// Every path is accepted here, and a path that leads nowhere shows up later as a null from
        /// GetObject.
        /// </summary>
        protected override bool IsValidPath(string path)
        {
            return true;
        }

        protected override PSDriveInfo NewDrive(PSDriveInfo drive)
        {
            if (drive == null)
            {
                WriteError(new ErrorRecord(new ArgumentNullException("drive"), "NullDrive", ErrorCategory.InvalidArgument, null));
                return null;
            }

            // A ServiceDriveInfo already carries its configuration, so it is returned as is,
            // without the checks below.
            var d = drive as ServiceDriveInfo;
            if (d != null)
            {
                return drive;
            }

            // The root must be letters followed by a colon and a backslash. For example, DS:\
            // passes, while DS1:\ and DS:\x fail.
            if (!Model.Helpers.IsValidRoot(drive.Root))
            {
                WriteError(new ErrorRecord(new ArgumentOutOfRangeException("drive.Root", "Name or Root Parameters can not have numeric or special characters"), "InvalidRoot", ErrorCategory.InvalidArgument, null));
                return null;
            }

            // The name must equal the root text before the colon, ignoring case. Name ds with root
            // DS:\ passes; name X with root DS:\ fails.
            if (!Model.Helpers.IsValidDriveNameAndRoot(drive.Name, drive.Root))
            {
                WriteError(new ErrorRecord(new ArgumentOutOfRangeException("drive.Root"), "NameAndRootDiffer", ErrorCategory.InvalidArgument, null));
                return null;
            }

            // DynamicParameters holds the dictionary from NewDriveDynamicParameters, filled with
            // the value given for DSName.
            var dynamicParameters = DynamicParameters as RuntimeDefinedParameterDictionary;
            var dsName = dynamicParameters == null ? null : dynamicParameters[NewDriveDynamicParameterName].Value.ToString();

            if (string.IsNullOrEmpty(dsName))
            {
                WriteError(new ErrorRecord(new ArgumentException(NewDriveDynamicParameterName), "EmptyDSName", ErrorCategory.InvalidArgument, null));
                return null;
            }

            // The DSName value must match, ignoring case, a top-level configurable feature
            // instance known to the framework controller.
            IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
            var name = Model.Helpers.GetNamedConfigurableFeature(dsName, controller.FeatureInstances);
            if (name != null)
            {
                var config = Helpers.ConfigurationFactory.OpenConfiguration(name);
                var description = drive.Description;

                if (string.IsNullOrEmpty(description))
                {
                    description = ProviderDescription;
                }
                return CreateDrive(drive.Name, drive.Root, description, config);
            }
            WriteError(new ErrorRecord(new ArgumentException(NewDriveDynamicParameterName), "NoSuchFeatureInstance", ErrorCategory.InvalidArgument, null));

            return null;
        }

        protected override object NewDriveDynamicParameters()
        {
            var parameters = new RuntimeDefinedParameterDictionary();
                
            var dsNameParam = new RuntimeDefinedParameter(NewDriveDynamicParameterName, typeof (string), new Collection<Attribute>()
                {
                    new ParameterAttribute()
                        {
                            Mandatory = true
                        }
                });
            parameters.Add(dsNameParam.Name, dsNameParam);
            return parameters;
        }

        /// <summary>
        /// Builds the base drive with no credential and wraps it with the configuration.
        /// Constructing ServiceDriveInfo loads the configuration's sections, so any failure is
        /// traced, written as a DriveError record and returned as a null drive. Being virtual, this
        /// method can be overridden to supply another drive.
        /// </summary>
        protected virtual PSDriveInfo CreateDrive(string name, string root, string description, IConfiguration configuration)
        {
            try
            {      
                var psdriveInfo = new PSDriveInfo(name, ProviderInfo, root, description, null);
                return new ServiceDriveInfo(psdriveInfo, configuration);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Failed to create Drive for " + name);
                Trace.WriteLine(exception.ToString());

                WriteError(new ErrorRecord(exception, "DriveError", ErrorCategory.InvalidResult, name));
            }
            return null;
        }

        /// <summary>
        /// Returns the first drive of this provider whose root is a case-insensitive prefix of the
        /// path and which implements IDriveWrapper. For example, DS:\DeliveryServices matches a
        /// drive rooted at DS:\. With no match it traces, writes a DriveError record and returns
        /// null.
        /// </summary>
        private IDriveWrapper GetDriveWrapperFromPath(string path)
        {
            foreach (PSDriveInfo drive in ProviderInfo.Drives)
            {
                if (path.StartsWith(drive.Root, StringComparison.OrdinalIgnoreCase) && drive is IDriveWrapper)
                {
                    return (IDriveWrapper)drive;
                }
            }

            var message = string.Format("Cannot extract drive from path '{0}'", path);
            Trace.WriteLine(message);
            WriteError(new ErrorRecord(new ArgumentException(message, "path"), "DriveError", ErrorCategory.InvalidData, path));

            return null;
        }
    }
}
