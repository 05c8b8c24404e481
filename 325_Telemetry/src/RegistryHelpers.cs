/*
 * Reads, writes and deletes registry values addressed by one string of the form
 * HIVE:subkey[valueName], which the nested RegistryPathParser splits apart. Each helper parses the
 * path, opens the subkey under HKLM or HKCU and acts on the named value. Binary writes and HKLM
 * deletes go through replaceable delegate properties.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace Telemetry
{
    public static class RegistryHelpers
    {
        public static Action<RegistryKey, String, Byte[]> RegistryKeySetBinaryValueAction { get; set; } = (key, valueName, value) => { key.SetValue(valueName, value, RegistryValueKind.Binary); };

        public static Action<RegistryKey, String> RegistryKeyDeleteValueAction { get; set; } = (key, valueName) => { key.DeleteValue(valueName); };

        private class RegistryPathParser
        {
            private static Dictionary<string, RegistryKey> _hiveMap;
            private static Regex _parser;

            private readonly Match _match;
            static RegistryPathParser() {
                _hiveMap = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase);
                // For example, HKLM:Software\Foo[Bar] gives hive HKLM, path Software\Foo and name
                // Bar, and without brackets the name is empty. The hive must be uppercase letters,
                // and because the pattern is unanchored it matches the first such substring.
                _parser = new Regex("(?<hive>[A-Z]+)\\:(?<path>[^\\[]+)(\\[(?<name>.*)\\])?");

                _hiveMap.Add("HKLM", Registry.LocalMachine);
                _hiveMap.Add("HKCU", Registry.CurrentUser);
            }

            internal RegistryPathParser(string path) {
                _match = _parser.Match(path);
            }

            internal RegistryKey Hive {
                // Throws KeyNotFoundException for any hive other than HKLM or HKCU, including an
                // empty group left when the pattern did not match.
                get { return _hiveMap[_match.Groups["hive"].Value]; }
            }

            internal String Path {
                get { return _match.Groups["path"].Value; }
            }

            internal String ValueName {
                get { return _match.Groups["name"].Value; }

            }
        }

        public static T Get<T>(string path, T @default) {
            RegistryPathParser parser = new RegistryPathParser(path);
            using (RegistryKey key = parser.Hive.OpenSubKey(parser.Path)) {
                if (key == null) return @default;

                // A missing subkey or value returns the default, and a stored value of a different
                // type makes the cast throw InvalidCastException.
                return (T)key.GetValue(parser.ValueName, @default);
            }
        }

        public static void Set<T>(string path, T value) {
            RegistryPathParser parser = new RegistryPathParser(path);
            using (var key = parser.Hive.OpenSubKey(parser.Path, true)) {
                // The subkey must already exist, because otherwise key is null and SetValue
                // throws; ForceSet creates the subkey instead.
                key.SetValue(parser.ValueName, value);
            }
        }

        public static void ForceSet<T>(string path, T value) {
            RegistryPathParser parser = new RegistryPathParser(path);

            using (var key = parser.Hive.OpenSubKey(parser.Path, true)) {
                (key ?? parser.Hive.CreateSubKey(parser.Path)).SetValue(parser.ValueName, value);
            }
        }

        public static T Get<T>(string path) {
            return Get<T>(path, default(T));
        }

        public static String GetString(string path) {
            try {
                return Get<string>(path);
            }
            catch (Exception) {
                return null;
            }
        }

        public static String GetString(string path, string @default) {
            return Get<string>(path, @default);
        }

        public static void SetString(string path, String value) {
            Set(path, value);
        }

        public static bool ForceSetString(string path, string value) {
            try {
                ForceSet(path, value);
                return true;
            }
            catch {
                return false;
            }
        }

        internal static String GetStringIndirect(String path) {
            // The first value is itself a registry path, and the value at that path is returned.
            // If the first value is missing, GetString(null) fails inside the parser and null is
            // returned.
            return GetString(GetString(path));
        }

        public static int GetInt(String path) {
            return Get<int>(path);
        }

        public static void SetBinArray(string path, byte[] value) {
            var parser = new RegistryPathParser(path);
            using (var key = parser.Hive.OpenSubKey(parser.Path, true)) {
                // The write goes through RegistryKeySetBinaryValueAction, so assigning that
                // property changes how the bytes are stored.
                RegistryKeySetBinaryValueAction(key, parser.ValueName, value);
            }
        }



        public static byte[] GetBinArray(string path, byte[] @default = null) {
            RegistryPathParser parser = new RegistryPathParser(path);
            using (RegistryKey key = parser.Hive.OpenSubKey(parser.Path)) {
                if (key == null) return @default;

                return (byte[])key.GetValue(parser.ValueName, @default);
            }
        }

        public static void DeleteValue(string path, Boolean throwOnMissingValue) {
            RegistryPathParser parser = new RegistryPathParser(path);
            using (RegistryKey key = parser.Hive.OpenSubKey(parser.Path, true)) {
                // A missing subkey is ignored, and a missing value throws only when
                // throwOnMissingValue is true.
                if (key == null) return;

                key.DeleteValue(parser.ValueName, throwOnMissingValue);
            }
        }

        /// <summary>
        /// Takes a plain HKLM subkey path and a separate value name instead of the bracketed
        /// format, and deletes the value only if it exists.
        /// </summary>
        public static void DeleteHKLMValue(string path, string valueName) {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true);

            if (key != null && key.GetValue(valueName) != null) {
                RegistryKeyDeleteValueAction(key, valueName);
            }
        }
    }
}
