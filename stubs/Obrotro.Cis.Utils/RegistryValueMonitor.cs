// Stands in for the undelivered Obrotro.Cis.Utils assembly: watches named values of one registry
// key by polling Microsoft.Win32.Registry (the callers pass the key path in WQL form, with doubled
// backslashes).
namespace Obrotro.Cis.Utils.Registry
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Raises the handler once for each watched value whose data changed, was added or was removed
    /// since the last poll. Start fails when the key is missing.
    /// </summary>
    public class RegistryValueMonitor
    {
        private readonly string hive;
        private readonly string keyPath;
        private readonly List<string> valueNames;
        private readonly EventHandler<RegistryValueChangedEventArgs> handler;
        private readonly object pollLock = new object();
        private Dictionary<string, string> lastValues;
        private Timer timer;

        public RegistryValueMonitor(string hive, string keyPath, List<string> valueNames,
            EventHandler<RegistryValueChangedEventArgs> handler)
        {
            this.hive = hive;
            this.keyPath = keyPath.Replace(@"\\", @"\");
            this.valueNames = valueNames;
            this.handler = handler;
        }

        /// <summary>Milliseconds between two reads of the key.</summary>
        public int PollInterval { get; set; } = 1000;

        public void Start()
        {
            lock (pollLock)
            {
                lastValues = ReadValues();
                if (lastValues == null)
                {
                    throw new InvalidOperationException(string.Format("Registry key {0}\\{1} not found.", hive, keyPath));
                }
                if (timer == null)
                {
                    timer = new Timer(Poll, null, PollInterval, PollInterval);
                }
            }
        }

        public void Stop()
        {
            lock (pollLock)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private void Poll(object state)
        {
            var changed = new List<string>();
            lock (pollLock)
            {
                if (timer == null)
                {
                    return;
                }
                var current = ReadValues() ?? new Dictionary<string, string>();
                foreach (var name in valueNames)
                {
                    string before, now;
                    lastValues.TryGetValue(name, out before);
                    current.TryGetValue(name, out now);
                    if (before != now)
                    {
                        changed.Add(name);
                    }
                }
                lastValues = current;
            }
            foreach (var name in changed)
            {
                handler(this, new RegistryValueChangedEventArgs(new RegistryValueChangeData(hive, keyPath, name)));
            }
        }

        private Dictionary<string, string> ReadValues()
        {
            using (var root = RegistryKey.OpenBaseKey(ParseHive(hive), RegistryView.Default))
            using (var key = root.OpenSubKey(keyPath))
            {
                if (key == null)
                {
                    return null;
                }
                return valueNames.ToDictionary(n => n, n => ToText(key.GetValue(n)));
            }
        }

        private static string ToText(object value)
        {
            var array = value as Array;
            return array != null ? string.Join(",", array.Cast<object>()) : value?.ToString();
        }

        private static RegistryHive ParseHive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": return RegistryHive.LocalMachine;
                case "HKEY_CURRENT_USER": return RegistryHive.CurrentUser;
                case "HKEY_USERS": return RegistryHive.Users;
                case "HKEY_CLASSES_ROOT": return RegistryHive.ClassesRoot;
                case "HKEY_CURRENT_CONFIG": return RegistryHive.CurrentConfig;
                default: throw new ArgumentException("Unknown registry hive " + name, "hive");
            }
        }
    }

    /// <summary>Which value of which key changed.</summary>
    public class RegistryValueChangeData
    {
        public RegistryValueChangeData(string hive, string keyPath, string valueName)
        {
            Hive = hive;
            KeyPath = keyPath;
            ValueName = valueName;
        }

        public string Hive { get; private set; }

        public string KeyPath { get; private set; }

        public string ValueName { get; private set; }
    }

    public class RegistryValueChangedEventArgs : EventArgs
    {
        public RegistryValueChangedEventArgs(RegistryValueChangeData data)
        {
            RegistryValueChangeData = data;
        }

        public RegistryValueChangeData RegistryValueChangeData { get; private set; }
    }
}
