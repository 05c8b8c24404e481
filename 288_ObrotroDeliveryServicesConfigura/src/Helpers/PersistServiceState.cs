using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Win32;
using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;
using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    /// <summary>
    /// The PersistServiceState class
    /// </summary>
    public class PersistServiceState : IPersistServiceState
    {
        /// <summary>
        /// The configuration replication base key.
        /// </summary>
        private static readonly string ConfigurationReplicationBaseKey = string.Format("{0}\\ConfigurationReplication", StoreFrontRegistry.PlatformRegistryKeyPath);

        /// <summary>
        /// The configuration servers base key.
        /// </summary>
        private static readonly string ConfigurationServersBaseKey = string.Format("{0}\\{1}", ConfigurationReplicationBaseKey, RegistryServersKey);

        /// <summary>
        /// The configuration file hash code base key.
        /// </summary>
        private static readonly string ConfigurationFileHashCodeBaseKey =
            string.Format("{0}\\{1}", ConfigurationReplicationBaseKey, RegistryFeaturesConfigVersionKey);

        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// The last source server value name.
        /// </summary>
        private const string LastSourceServerValueName = "LastSourceServer";

        /// <summary>
        /// The last start time value name.
        /// </summary>
        private const string LastStartTimeValueName = "LastStartTime";

        /// <summary>
        /// The last notfication time value name.
        /// </summary>
        private const string LastNotficationTimeValueName = "LastNotifyTime";

        /// <summary>
        /// The last end time value name.
        /// </summary>
        private const string LastEndTimeValueName = "LastEndTime";

        /// <summary>
        /// The last error value name.
        /// </summary>
        private const string LastErrorValueName = "LastErrorMessage";

        /// <summary>
        /// The last status value name.
        /// </summary>
        private const string LastUpdateStatusValueName = "LastUpdateStatus";

        /// <summary>
        /// The last update progress value name.
        /// </summary>
        private const string LastUpdateProgressValueName = "LastUpdateProgress";

        /// <summary> The format of the configuration replication base key. </summary>
        private const string RegistryBaseKeyFormat = "{0}\\ConfigurationReplication";

        /// <summary> The name of the keyset entitled "Servers". </summary>
        private const string RegistryServersKey = "\\Servers";

        /// <summary> The name of the keyset entitled "Features\ConfigurationVersion". </summary>
        private const string RegistryFeaturesConfigVersionKey = "\\Features\\ConfigurationVersion";
        
        /// <summary>
        /// Gets the cluster member server names.
        /// </summary>
        /// <returns>A list of cluster server names.</returns>
        public IList<string> GetServerNames()
        {
            // Returned as a new list, so callers may change it without touching the registry. It
            // is empty, not null, when no server has been recorded.
            var serverList = new List<string>();

            // Opened read-only. A missing Servers key gives null rather than an exception.
            using(RegistryKey parentKey = Registry.LocalMachine.OpenSubKey(ConfigurationServersBaseKey, false))
            { 
                if(parentKey != null)
                {
                    // Every subkey under Servers is taken as a server name. Any per-server setter
                    // creates such a subkey, because WriteSetting creates a missing key, so the
                    // first write for a new name adds it to this list.
                    serverList.AddRange(parentKey.GetSubKeyNames());
                }
            }

            return serverList;
        }

        /// <summary>
        /// Sets the last synchronisation source server.
        /// </summary>
        /// <param name="lastSourceServer">The last source server.</param>
        public void SetLastSyncSourceServer(string lastSourceServer)
        {
            // Values for this machine sit directly under ConfigurationReplicationBaseKey.
            // Per-server copies use the same value names under Servers\<server>.
            WriteSetting(LastSourceServerValueName, lastSourceServer, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Sets the last sync source server.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastSourceServer">The last source server.</param>
        public void SetServerLastSyncSourceServer(string server, string lastSourceServer)
        {
            WriteSetting(LastSourceServerValueName, lastSourceServer, GetServerBaseKey(server));
        }

        /// <summary>
        /// Returns the source server from the last synchronisation.
        /// </summary>
        /// <returns>The source server from the last synchronisation.</returns>
        public string GetLastSyncSourceServer()
        {
            return ReadSetting(LastSourceServerValueName, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Gets the last sync source server.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>A String.</returns>
        public string GetServerLastSyncSourceServer(string server)
        {
            return ReadSetting(LastSourceServerValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Sets the last synchronisation start time.
        /// </summary>
        /// <param name="lastStart">The last start time.</param>
        public void SetLastSyncStartTime(DateTime lastStart)
        {
            // The "o" format keeps fractional seconds and the DateTimeKind or offset.
            // ReadDateTimeSetting parses with RoundtripKind, so a UTC time reads back as UTC and a
            // local one as local.
            WriteSetting(LastStartTimeValueName, lastStart.ToString("o"), ConfigurationReplicationBaseKey); 
        }

        /// <summary>
        /// Sets the last sync start time of a server.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastStart">The last start time.</param>
        public void SetServerLastSyncStartTime(string server, DateTime lastStart)
        {
            WriteSetting(LastStartTimeValueName, lastStart.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the last sync start time.
        /// </summary>
        /// <returns>The last sync start time.</returns>
        public DateTime GetLastSyncStartTime()
        {          
            // A missing, empty or unparsable value comes back as DateTime.MinValue.
            return ReadDateTimeSetting(LastStartTimeValueName, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Gets the sync start time.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The last sync time.</returns>
        public DateTime GetServerLastSyncStartTime(string server)
        {
            return ReadDateTimeSetting(LastStartTimeValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Sets the last synchronisation end time.
        /// </summary>
        /// <param name="lastEnd">The last end time.</param>
        public void SetLastSyncEndTime(DateTime lastEnd)
        {
            WriteSetting(LastEndTimeValueName, lastEnd.ToString("o"), ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Sets the last time the notification was received.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastNotify">The last notify.</param>
        public void SetLastNotificationTime(string server, DateTime lastNotify)
        {
            WriteSetting(LastNotficationTimeValueName, lastNotify.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the last notification time.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The last notification time.</returns>
        public DateTime GetLastNotificationTime(string server)
        {
            // Unlike the other time getters, a missing or unparsable notification time reads as
            // the current time. A server with no record therefore looks as if it had just been
            // notified.
            return ReadDateTimeSetting(LastNotficationTimeValueName, GetServerBaseKey(server), SystemTime.Now);
        }

        /// <summary>
        /// Sets the last sync end time.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastEnd">The last end time.</param>
        public void SetServerLastSyncEndTime(string server, DateTime lastEnd)
        {
            WriteSetting(LastEndTimeValueName, lastEnd.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the last synchronisation end time.
        /// </summary>
        /// <returns>The last update end time.</returns>
        public DateTime GetLastSyncEndTime()
        {
            return ReadDateTimeSetting(LastEndTimeValueName, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Gets the server last sync end time.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The last sync end time.</returns>
        public DateTime GetServerLastSyncEndTime(string server)
        {
            return ReadDateTimeSetting(LastEndTimeValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Sets the last sync error.
        /// </summary>
        /// <param name="errorMsg">The message.</param>
        public void SetLastSyncError(string errorMsg)
        {
            // RegistryKey.SetValue throws on a null value, so a null message ends in an
            // ArgumentNullException that WriteSetting traces and rethrows. To clear the error,
            // store string.Empty, which GetLastSyncError turns back into null.
            WriteSetting(LastErrorValueName, errorMsg, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Sets the last sync error.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="errorMsg">The message.</param>
        public void SetServerLastSyncError(string server, string errorMsg)
        {
            WriteSetting(LastErrorValueName, errorMsg, GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the last sync error msg.
        /// </summary>
        /// <returns>The last sync error message.</returns>
        public string GetLastSyncError()
        {
            string lastError = ReadSetting(LastErrorValueName, ConfigurationReplicationBaseKey);
            // ReadSetting returns string.Empty both for a missing value and for one stored empty,
            // so both read as null here.
            return lastError != string.Empty
                       ? lastError
                       : null;
        }

        /// <summary>
        /// Gets the server sync error message.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The last sync error message.</returns>
        public string GetServerLastSyncError(string server)
        {
            string error = ReadSetting(LastErrorValueName, GetServerBaseKey(server));
            // Same rule as GetLastSyncError: a missing or empty value becomes null.
            return error != string.Empty
                ? error
                : null;
        }
        /// <summary>
        /// Sets the last update status.
        /// </summary>
        /// <param name="lastStatus">The last status.</param>
        public void SetLastUpdateStatus(ServiceStatus.UpdateStatus lastStatus)
        {
            // Stored as the enum member name. If a member is renamed, values stored under the old
            // name no longer parse and read back as None.
            WriteSetting(LastUpdateStatusValueName, lastStatus.ToString(), ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Sets the last update status.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastStatus">The last status.</param>
        public void SetServerLastUpdateStatus(string server, ServiceStatus.UpdateStatus lastStatus)
        {
            WriteSetting(LastUpdateStatusValueName, lastStatus.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Sets the last update progress.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="progress">The progress.</param>
        public void SetServerLastUpdateProgress(string server, int progress)
        {
            WriteSetting(LastUpdateProgressValueName, progress.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the server last update progress.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The progress.</returns>
        public int GetServerLastUpdateProgress(string server)
        {
            // Missing or unparsable text gives 0, so 0 also stands for no recorded progress.
            return ReadIntegerSetting(LastUpdateProgressValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the last update status.
        /// </summary>
        /// <returns>
        /// The last status.
        /// </returns>
        public ServiceStatus.UpdateStatus GetLastUpdateStatus()
        {
            // None is returned when the value is missing or Enum.Parse rejects it.
            return ReadEnumSetting(LastUpdateStatusValueName, ConfigurationReplicationBaseKey, ServiceStatus.UpdateStatus.Unknown);
        }

        /// <summary>
        /// Gets the server last update status.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The update status.</returns>
        public ServiceStatus.UpdateStatus GetServerLastUpdateStatus(string server)
        {
            return ReadEnumSetting(LastUpdateStatusValueName, GetServerBaseKey(server), ServiceStatus.UpdateStatus.Unknown);
        }

        /// <summary>
        /// Sets the synchronisation level.
        /// </summary>
        /// <param name="lastSyncLevel">The last synchronised configuration level Id.</param>
        public void SetSynchronisationLevel(Guid lastSyncLevel)
        {
            // The level for this machine is held by Framework.Settings.ConfigurationLevel, not
            // under ConfigurationReplicationBaseKey. This class writes only per-server levels,
            // reusing that type's value name.
            Framework.Settings.ConfigurationLevel.Level = lastSyncLevel;
        }

        /// <summary>
        /// Sets the server synchronisation level.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="lastSyncLevel">The last synchronised configuration level Id.</param>
        public void SetServerSynchronisationLevel(string server, Guid lastSyncLevel)
        {
            WriteSetting(Framework.Settings.ConfigurationLevel.ConfigurationLevelValueName, lastSyncLevel.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Gets the synchronisation level.
        /// </summary>
        /// <returns>Returns the last synchronised configuration level Id.</returns>
        public Guid GetSynchronisationLevel()
        {
            return Framework.Settings.ConfigurationLevel.Level;
        }

        /// <summary>
        /// Gets the server synchronisation level.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The level.</returns>
        public Guid GetServerSynchronisationLevel(string server)
        {
            // Missing or malformed values read as Guid.Empty, so Guid.Empty cannot be told apart
            // from no recorded level.
            return ReadGuidSetting(Framework.Settings.ConfigurationLevel.ConfigurationLevelValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Builds the server specific base key.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>A string with the key for a server.</returns>
        private static string GetServerBaseKey(string server)
        {
            // The server name is used verbatim as a subkey name under Servers. A name holding a
            // backslash therefore addresses a nested key.
            return string.Format("{0}\\{1}", ConfigurationServersBaseKey, server);
        }

        /// <summary>
        /// Writes the key/value pair.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="baseKey">The base key</param>
        private static void WriteSetting(string key, string value, string baseKey)
        {
            // Empty names are refused as well as null. The error is traced before it is thrown.
            if (string.IsNullOrEmpty(key))
            {
                var exception = new ArgumentNullException("key", Resources.PersistServiceState_KeyValueNullMessage);
                Tracer.WriteError("ConfigurationSyncController: Exception with UpdateHostConfiguration method. {0}", new object[] { exception });
                throw exception;
            }

            // Checked first so the argument array is not built when verbose tracing is off.
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("UpdateConfiguration: WriteServiceRegistrySetting, {0} with {1}", new object[] { key, value });
            }


            // Opened writable. Null means the key does not exist yet.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(baseKey, true);

            try
            {
                if (registryKey == null)
                {
                    // CreateSubKey also builds any missing parent keys on the path, so a first
                    // write on a machine without these keys needs no setup.
                    registryKey = Registry.LocalMachine.CreateSubKey(baseKey);
                }

                // If CreateSubKey returns null, the write is skipped without an error.
                if (registryKey != null)
                {
                    // Every value is written as REG_SZ. Callers convert numbers, dates, GUIDs and
                    // enums to text, and the Read helpers parse them back.
                    registryKey.SetValue(key, value, RegistryValueKind.String);
                }
            }
            catch (Exception exception)
            {
                // Failures such as denied registry access are traced, then rethrown unchanged to
                // the caller.
                Tracer.WriteError("PersistServiceState: Exception occurred with the WriteSetting method. {0}", new object[] { exception });
                throw;
            }
            finally
            {
                // Closes the key whether it was opened or created.
                if(registryKey != null)
                    registryKey.Close();
            }
        }

        /// <summary>
        /// Reads a registry key as a DateTime.
        /// </summary>
        /// <param name="settingValueName">Name of the setting value.</param>
        /// <param name="baseKey">The base key.</param>
        /// <returns></returns>
        private static DateTime ReadDateTimeSetting(string settingValueName, string baseKey)
        {
            return ReadDateTimeSetting(settingValueName, baseKey, DateTime.MinValue);
        }

        /// <summary>
        /// Reads a registry key as a DateTime.
        /// </summary>
        /// <param name="settingValueName">Name of the setting value.</param>
        /// <param name="baseKey">The base key.</param>
        /// <param name="defaultDate">The date to return if the value cannot be parsed</param>
        /// <returns></returns>
        private static DateTime ReadDateTimeSetting(string settingValueName, string baseKey, DateTime defaultDate)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);
            DateTime date;
            // RoundtripKind restores the Kind encoded by the "o" format: a trailing Z gives Utc,
            // and an offset gives Local.
            if (!string.IsNullOrEmpty(settingValue) && DateTime.TryParse(settingValue, null, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return defaultDate; 
        }

        /// <summary>
        /// Reads a registry key as a GUID.
        /// </summary>
        /// <param name="settingValueName">Name of the setting value.</param>
        /// <param name="baseKey">The base key.</param>
        /// <returns></returns>
        private static Guid ReadGuidSetting(string settingValueName, string baseKey)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);
            Guid guid;
            if (!string.IsNullOrEmpty(settingValue))
            {
                try
                {
                    // new Guid throws on text it cannot read. Any exception here is swallowed and
                    // mapped to Guid.Empty.
                    guid = new Guid(settingValue);
                }
                catch
                {
                    guid = Guid.Empty;
                }
            }
            else
            {
                return Guid.Empty;
            }
            return guid; 
        }

        /// <summary>
        /// Reads a registry key as an int.
        /// </summary>
        /// <param name="settingValueName">Name of the setting value.</param>
        /// <param name="baseKey">The base key.</param>
        /// <returns>The integer value.</returns>
        private static int ReadIntegerSetting(string settingValueName, string baseKey)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);
            int integer = 0;
            if (!string.IsNullOrEmpty(settingValue))
            {
                // On failure TryParse sets the out value to 0, so both bad text and an overflow
                // such as "99999999999" give 0.
                int.TryParse(settingValue, out integer);
            }
            return integer;
        }

        /// <summary>
        /// Reads a registry key as an enum of a given type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingValueName">Name of the setting value.</param>
        /// <param name="baseKey">The base key.</param>
        /// <param name="defaultValue">The value to return if the enum is not defined.</param>
        /// <returns></returns>
        private static T ReadEnumSetting<T>(string settingValueName, string baseKey, T defaultValue)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);
            T enumValue;
            if (!string.IsNullOrEmpty(settingValue))
            {
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts numeric text, so "3"
                    // parses even when no member has that value. If T is not an enum type, Parse
                    // throws and the catch returns the default every time.
                    enumValue = (T)Enum.Parse(typeof(T), settingValue);
                }
                catch
                {
                    enumValue = defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
            return enumValue;
        }

        /// <summary>
        /// Reads the value associated with the registry key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="baseKey">The base key</param>
        /// <returns></returns>
        private static string ReadSetting(string key, string baseKey)
        {
            // Same key check as in WriteSetting.
            if (string.IsNullOrEmpty(key))
            {
                var exception = new ArgumentNullException("key", Resources.PersistServiceState_KeyValueNullMessage);
                Tracer.WriteError("ConfigurationSyncController: Exception with UpdateHostConfiguration method. {0}", new object[] { exception });
                throw exception;
            }

            // string.Empty, never null, is returned when the key or the value is missing. Callers
            // treat empty as absent.
            var value = string.Empty;

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("UpdateConfiguration: ReadServiceRegistrySetting, {0}", new object[] { key });
            }

            using (var registryKey = Registry.LocalMachine.OpenSubKey(baseKey, false))
            {
                if (registryKey != null)
                {
                    // The name match is ordinal and case-sensitive, while registry value names are
                    // not. A value stored under different casing therefore reads as missing.
                    int count = registryKey.GetValueNames().Count(c => c == key);
                    if (count > 0)
                    {
                        // Any value kind is rendered with ToString, so a DWORD written by other
                        // tools reads as its decimal text.
                        value = registryKey.GetValue(key).ToString();
                    }
                }
            }

            return value;
        }
    }
}
