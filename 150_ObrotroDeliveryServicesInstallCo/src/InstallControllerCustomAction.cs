/*
 * Provides Windows Installer custom actions that pass the product version to deferred actions,
 * drive one shared configuration controller through pre-install, post-install, snapshot, removal
 * and configuration steps, and forward its progress to the installer's progress bar. Before
 * pre-install configuration, selected registry values are read through the controller, serialized
 * and saved to a file by PersistentCustomActionData. After post-install configuration they are
 * read back, the file is deleted and the values are written again. The controller and the
 * persisted store are static and created lazily, so the actions in one loaded class share them.
 * The actions that read a version depend on the Version entry that PopulateCustomActionData places
 * in their data properties.
 */
namespace Obrotro.DeliveryServices.InstallControllerCustomAction
{
    using Obrotro.DeliveryServices.InstallController;
    using Obrotro.DeliveryServices.InstallController.Configuration;
    using Microsoft.Deployment.WindowsInstaller;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// I've made this class non-localizable as the resource strings are never exposed to the user, but the resx file adds a
    /// 'hidden' dependency to the built dll
    /// </summary>
    [Localizable(false)]
    public class CustomActions
    {
        /// <summary>
        /// Seed entry for every preserved-value lookup: the registry key path and value name whose
        /// configured value is captured before pre-install configuration and restored after
        /// post-install configuration.
        /// </summary>
        static readonly PreserveRegistryLookupEntry preserveOneTimeEnabled = new PreserveRegistryLookupEntry(@"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration", "IsEnabled");

        private const string VersionKey = "Version";
        private const string RegDataKey = "RegistryData";

        /// <summary>
        /// The store lives in a file under the controller's backup root, so the preserved values
        /// survive between the pre-install and post-install calls instead of living only in memory.
        /// </summary>
        private static readonly string dictionaryDataPath = Path.Combine(ConfigurationController.BackupLocationRoot, "CustomActionData.dict");

        private static PersistentCustomActionData persitentDictionary;

        private static PersistentCustomActionData PersistedData
        {
            // Created on first use; the constructor loads any items already saved at
            // dictionaryDataPath, so a later action sees what an earlier one stored.
            get { return persitentDictionary ?? (persitentDictionary = new PersistentCustomActionData(dictionaryDataPath)); }
        }

        private static ConfigurationController installConfiguration;

        private static ConfigurationController GetConfigurationController(Session session)
        {
            // The controller is built from the first session passed in and then reused by later
            // calls, even when they pass a different session.
            return installConfiguration ?? (installConfiguration = new ConfigurationController(session));
        }

        [CustomAction]
        public static ActionResult PopulateCustomActionData(Session session)
        {
            CustomActionHideCancel(session);
            // Deferred custom actions read their data from a property named after the action, so
            // each property set below gives that action the Version entry. For example, a
            // ProductVersion of 2.1.0 is serialized once and copied into all six properties.
            var data = new CustomActionData { { VersionKey, session["ProductVersion"] } };
            session["ConfigurePreInstallConfiguration"] = data.ToString();
            session["ConfigurePostInstallConfiguration"] = data.ToString();
            session["SnapshotConfiguration"] = data.ToString();
            session["RemoveConfiguredFeatures"] = data.ToString();
            session["ConfigureInstallation"] = data.ToString();
            session["UpgradeCertificateGeneration"] = data.ToString();
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RollbackConfigurationCleanUp(Session session)
        {
            session.Log("Begin RollbackConfigurationCleanUp");
            // Emptying the store also deletes its file, so a later install does not restore values
            // captured by a run that was rolled back.
            PersistedData.Clear();

            session.Log("End RollbackConfigurationCleanUp");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigurePreInstallConfiguration(Session session)
        {
            session.Log("Begin ConfigurePreInstallConfiguration");

            try
            {
                var controller = GetConfigurationController(session);

                controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);

                // The version parsed from the action data decides which configuration steps the
                // controller applies.
                controller.ConfigurePreInstallConfiguration(GetVersionFromData(session.CustomActionData));

                // if later on we replace our own install, we want to keep some items the same, therefore
                // before removing everything, grab the configured values of the items we don't want changing
                var configuredRegistryValues = GetPreservedRegistryValues(controller);

                if (!string.IsNullOrEmpty(configuredRegistryValues))
                {
                    // Nothing is saved when the controller returns no serialized values;
                    // post-install then finds an empty string and skips the restore.
                    PersistedData.Add(RegDataKey, configuredRegistryValues);
                }
            }
            catch (Exception e)
            {
                session.Log($"ConfigurePreInstallConfiguration: {e}");
                // The exception is logged and rethrown, so the action fails instead of reporting
                // Success.
                throw;
            }

            session.Log("End ConfigurePreInstallConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigurePostInstallConfiguration(Session session)
        {
            session.Log("Begin ConfigurePostInstallConfiguration");

            try
            {
                var controller = GetConfigurationController(session);

                controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);

                controller.ConfigurePostInstallConfiguration(GetVersionFromData(session.CustomActionData));

                // Reset any values in the new registry config to those grabbed in configurePreInstallConfiguration
                var preservedValues = PersistedData[RegDataKey];

                if (!string.IsNullOrEmpty(preservedValues))
                {
                    var preservedValuesCopy = preservedValues;
                    // The file is deleted before the values are written back, so a second run of
                    // this action finds no preserved values and skips the write.
                    PersistedData.Clear();
                    WritePreservedRegistryValues(controller, preservedValuesCopy);
                }
            }
            catch (Exception e)
            {
                session.Log($"ConfigurePostInstallConfiguration: {e}");
                throw;
            }

            session.Log("End ConfigurePostInstallConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SnapshotConfiguration(Session session)
        {
            session.Log("Begin SnapshotConfiguration");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.CreateVersionSnapshot(GetVersionFromData(session.CustomActionData));

            session.Log("End SnapshotConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveRfWApp_DataFolder(Session session)
        {
            session.Log("Begin RemoveRfWApp_DataFolder");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.RemoveRfWApp_Data();

            session.Log("End RemoveRfWApp_DataFolder");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveConfiguredFeatures(Session session)
        {
            session.Log("Begin RemoveConfiguredFeatures");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.RemoveConfiguredFeatures(false);

            session.Log("End RemoveConfiguredFeatures");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveInstalledClasses(Session session)
        {
            session.Log("Begin RemoveInstalledClasses");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.RemoveInstalledClasses(false);

            session.Log("End RemoveInstalledClasses");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigureInstallation(Session session)
        {
            session.Log("Begin ConfigureInstallation");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.ConfigureInstallation(GetVersionFromData(session.CustomActionData));

            session.Log("End ConfigureInstallation");
            return ActionResult.Success;
        }

        private static Version GetVersionFromData(CustomActionData data)
        {
            // The entry must parse as a Version: "2.1.0" gives Major 2, Minor 1, Build 0. A
            // missing or malformed value throws, and the calling action fails.
            return new Version(data[VersionKey]);
        }

        private static string GetPreservedRegistryValues(ConfigurationController controller)
        {
            // The lookup starts with the one seed entry; the controller fills in the current
            // values before the lookup is serialized to a string.
            var lookup = new PreserveRegistryLookup { preserveOneTimeEnabled };
            controller.PopulateRegistryValuesToPreserve(lookup);
            return lookup.GetSerializedList();
        }

        private static void WritePreservedRegistryValues(ConfigurationController controller, string serialisedValues)
        {
            if (!string.IsNullOrEmpty(serialisedValues))
            {
                // The string from GetSerializedList is turned back into a PreserveRegistryLookup
                // so the controller can write each value again.
                var xmlSerializer = new XmlSerializer(typeof(PreserveRegistryLookup));
                var reader = new StringReader(serialisedValues);
                var preservedList = (PreserveRegistryLookup)xmlSerializer.Deserialize(reader);
                controller.WriteRegistryValuesToPreserve(preservedList);
            }
        }

        [CustomAction]
        public static ActionResult CustomActionHideCancel(Session session)
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/aa368244(v=vs.85).aspx
            // Adjusting control attributes in CustomAction QueryCancel
            //record(field[0]) has two fields:
            // field 1: [2]: Control Mode
            // field 2: [0]: to hide the cancel button, [1]: to show it.
            var record = new Record(2);
            record.SetInteger(1, (int)ControlAttributes.bitCancel);
            record.SetInteger(2, (int)ControlMode.Hide);
            // PopulateCustomActionData also calls this, so the Cancel button is hidden before the
            // deferred actions run.
            session.Message(InstallMessage.CommonData, record);
            return ActionResult.Success;
        }

        private static void HandleProgressNotification(ProgressArgs progressArgs)
        {
            // A notification with zero completed work starts a new progress range. Every other
            // notification moves the bar forward one tick. For example, with MaximumProgress 5,
            // the first call resets the bar to 5 ticks and advances one, and each later call
            // advances one more.
            if (progressArgs.CompletedProgress == 0)
            {
                ResetProgress(progressArgs.Session, progressArgs.MaximumProgress);
            }
            else
            {
                NumberOfTicksPerActionData(progressArgs.Session, 1);
            }
        }

        private static void ResetProgress(Session session, int maximumTicks)
        {
            // In a Windows Installer progress message, field 1 set to 0 resets the bar and field 2
            // gives the total number of ticks.
            var record = new Record(4);
            record[1] = 0.ToString(CultureInfo.InvariantCulture);
            record[2] = maximumTicks.ToString(CultureInfo.InvariantCulture);
            record[3] = 0.ToString(CultureInfo.InvariantCulture);
            record[4] = "0";
            session.Message(InstallMessage.Progress, record);
            // The reset is followed by one tick, so the first notification also advances the bar.
            NumberOfTicksPerActionData(session, 1);
        }

        private static void NumberOfTicksPerActionData(Session session, int ticks)
        {
            var record = new Record(3);
            // A progress message of type 2 moves the bar forward by the tick count in field 2.
            record[1] = "2";
            record[2] = ticks.ToString(CultureInfo.InvariantCulture);
            record[3] = "1";
            session.Message(InstallMessage.Progress, record);
        }
    }

    /// <summary>
    /// A list of key/value items mirrored to an XML file. Changes made through the saving members
    /// rewrite the whole file, and Clear deletes it. XmlSerializer treats the class as a
    /// collection: it writes the enumerated items and rebuilds them through the parameterless
    /// constructor and Add.
    /// </summary>
    public class PersistentCustomActionData : IList<PersistentCustomActionDataItem>
    {
        /// <summary>
        /// Stays null for instances built by the parameterless constructor, including the copy
        /// XmlSerializer creates while loading, so their saves write nothing.
        /// </summary>
        private readonly string customActionDataLocation;

        private System.Collections.Generic.List<PersistentCustomActionDataItem> PersistentData { get; set; }

        public PersistentCustomActionData()
        {
            PersistentData = new System.Collections.Generic.List<PersistentCustomActionDataItem>();
        }

        public PersistentCustomActionData(string cachePath)
            : this()
        {
            customActionDataLocation = cachePath;
            LoadBackingStore(cachePath);
        }

        public IEnumerator<PersistentCustomActionDataItem> GetEnumerator()
        {
            return PersistentData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return PersistentData.GetEnumerator();
        }

        public void Add(PersistentCustomActionDataItem item)
        {
            // Works as an upsert: an item whose Key matches replaces the stored Value, so adding
            // ("Version", "2") over ("Version", "1") leaves one item holding "2".
            var existingItem = PersistentData.FirstOrDefault(cda => cda.Key.Equals(item.Key));
            if (existingItem != null)
            {
                existingItem.Value = item.Value;
            }
            else
            {
                PersistentData.Add(item);
            }

            SaveBackingStore();
        }

        public void Add(string key, string value)
        {
            // Appends a new item without looking for an existing key; string-key reads then return
            // the first item with that key.
            PersistentData.Add(new PersistentCustomActionDataItem(key, value));
            SaveBackingStore();
        }

        public void Clear()
        {
            PersistentData.Clear();
            // File.Exists returns false for a null path, so an instance with no file only empties
            // its list.
            if (File.Exists(customActionDataLocation))
            {
                File.Delete(customActionDataLocation);
            }
        }

        public bool Contains(PersistentCustomActionDataItem item)
        {
            return PersistentData.Contains(item);
        }

        public void CopyTo(PersistentCustomActionDataItem[] array, int arrayIndex)
        {
            PersistentData.CopyTo(array, arrayIndex);
            SaveBackingStore();
        }

        public bool Remove(PersistentCustomActionDataItem item)
        {
            var result = PersistentData.Remove(item);
            SaveBackingStore();
            return result;
        }

        public int Count
        {
            get { return PersistentData.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(PersistentCustomActionDataItem item)
        {
            return PersistentData.IndexOf(item);
        }

        public void Insert(int index, PersistentCustomActionDataItem item)
        {
            // Insert and RemoveAt change only the in-memory list; the file is updated at the next
            // saving call.
            PersistentData.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            PersistentData.RemoveAt(index);
        }

        public PersistentCustomActionDataItem this[int index]
        {
            get { return PersistentData[index]; }
            set
            {
                PersistentData[index] = value;
                SaveBackingStore();
            }
        }

        /// <summary>
        /// Excluded from XML serialization; the int indexer is the one XmlSerializer relies on for
        /// collection types.
        /// </summary>
        [XmlIgnore]
        public string this[string key]
        {
            get { return GetDataValue(key); }
            set
            {
                // Sets the value of the first matching key, or appends a new item when none
                // matches, then saves.
                var existingItem = PersistentData.FirstOrDefault(cda => cda.Key.Equals(key));
                if (existingItem != null)
                {
                    existingItem.Value = value;
                }
                else
                {
                    var newItem = new PersistentCustomActionDataItem(key, value);
                    PersistentData.Add(newItem);
                }

                SaveBackingStore();
            }
        }

        private string GetDataValue(string key)
        {
            var found = PersistentData.FirstOrDefault(cda => cda.Key.Equals(key));
            // A missing key gives string.Empty rather than null, so callers can check with
            // string.IsNullOrEmpty.
            return found != null ? found.Value : string.Empty;
        }

        private void SaveBackingStore()
        {
            if (!string.IsNullOrEmpty(customActionDataLocation))
            {
                var file = new FileInfo(customActionDataLocation);
                // Creates the backup folder on the first save so that WriteAllText does not fail
                // on a missing directory.
                if (file.Directory != null && !file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                var xmlSerializer = new XmlSerializer(typeof(PersistentCustomActionData));
                var writer = new StringWriter();

                // Create new namespace to avoid xsi & xsd elements - which will not match lookup types
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);

                xmlSerializer.Serialize(writer, this, ns);

                // The whole list is written each time, replacing the earlier file.
                File.WriteAllText(customActionDataLocation, writer.ToString());
            }
        }

        private void LoadBackingStore(string cachePath)
        {
            if (File.Exists(cachePath))
            {
                var cacheData = File.ReadAllText(cachePath);
                var xmlSerializer = new XmlSerializer(typeof(PersistentCustomActionData));
                var reader = new StringReader(cacheData);
                // The deserialized copy has no file path, so the Add calls made while building it
                // do not write back to the file being read.
                var dataItems = (PersistentCustomActionData)xmlSerializer.Deserialize(reader);
                foreach (var item in dataItems)
                {
                    // Items go straight into the list rather than through Add, so loading triggers
                    // no save.
                    PersistentData.Add(item);
                }
            }
        }
    }

    public class PersistentCustomActionDataItem
    {
        public string Key { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild items from the file.
        /// </summary>
        public PersistentCustomActionDataItem()
        {
        }

        public PersistentCustomActionDataItem(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
