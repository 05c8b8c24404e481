/*
 * Holds the data-masking options: which bundle to process, where output goes, whether event logs
 * are parsed and merged, and the replacement text for each kind of sensitive value. Options come
 * either from a positional command line through Parse or from a JSON settings file through
 * GetArguments. GetArguments first writes a default settings file through SaveDefalutArguments
 * when none exists. SaveSettings serializes an instance to that same file, and IsDefaultArguments
 * tells whether the nine mask values still equal the ones from GetDefaultArguments. Methods that
 * write files report failure as a message string, with an empty string meaning success.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScoutUtil.Utils.Common;
using System;
using System.IO;
using System.Reflection;

namespace ScoutUtil.Utils.DataMasking.Business
{
    public class Arguments
    {
        public string ZipFilePath { get; set; }
        public string OutputDirectory { get; set; }
        public bool ParseEventLogs { get; set; }
        public bool MergeToSuperFile { get; set; }
        /// <summary>
        /// Has no setter and is left out of JSON serialization; setArguments also skips it because
        /// it only writes properties with a set method. It is true as soon as ApplicationNameMask
        /// is non-empty.
        /// </summary>
        [JsonIgnore]
        public bool ParseApplicationNames
        {
            get
            {
                return !string.IsNullOrEmpty(ApplicationNameMask);
            }
        }
        public string IPMask { get; set; }
        public string DomainMask { get; set; }
        public string ServerMask { get; set; }
        public string UsernameMask { get; set; }
        public string ServerRoleMask { get; set; }
        public string ApplicationNameMask { get; set; }
        public string HypervisorMask { get; set; }
        public string MachineCatalogMask { get; set; }
        public string DeliverGroupMask { get; set; }
        public string WorkGroupMask { get; set; }
        /// <summary>
        /// Neither Parse nor GetDefaultArguments sets this, so it stays true unless the settings
        /// file holds false.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Compares case-insensitively, so "DataMasking", "datamasking" and "-DATAMASKING" all
        /// match, while "--datamasking" does not.
        /// </summary>
        public static bool IsDataMaskingCommand(string cmd)
        {
            cmd = cmd.ToLower();
            string flag = "DataMasking".ToLower();
            return cmd == flag || cmd == ("-" + flag);
        }

        /// <summary>
        /// Reads positions from index 2 onward: 2 is the zip path, 3 the output directory, 4 and 5
        /// the two flags, and 6 to 14 the masks in the order assigned below; indexes 0 and 1 are
        /// not read. Fewer than three entries yields null. Example: {"x","y","C:\in\b.zip"} gives
        /// ZipFilePath "C:\in\b.zip", no masks, and OutputDirectory "C:\in" from the fallback at
        /// the end.
        /// </summary>
        public static Arguments Parse(string[] args)
        {
            if (args.Length < 3)
            {
                return null;
            }

            Arguments arguments = new Arguments();
            arguments.ZipFilePath = args[2];
            if (args.Length > 3)
            {
                arguments.OutputDirectory = args[3];
            }
            if (args.Length > 4)
            {
                // Only the text "true", in any case, sets the flag; any other text such as "1" or
                // "yes" leaves it false.
                arguments.ParseEventLogs = args[4].ToLower() == "true";
            }
            if (args.Length > 5)
            {
                arguments.MergeToSuperFile = args[5].ToLower() == "true";
            }
            if (args.Length > 6)
            {
                arguments.IPMask = args[6];
            }
            if (args.Length > 7)
            {
                arguments.DomainMask = args[7];
            }
            if (args.Length > 8)
            {
                arguments.ServerMask = args[8];
            }
            if (args.Length > 9)
            {
                arguments.UsernameMask = args[9];
            }
            if (args.Length > 10)
            {
                arguments.ApplicationNameMask = args[10];
            }
            if (args.Length > 11)
            {
                arguments.HypervisorMask = args[11];
            }
            if (args.Length > 12)
            {
                arguments.MachineCatalogMask = args[12];
            }
            if (args.Length > 13)
            {
                arguments.DeliverGroupMask = args[13];
            }
            if (args.Length > 14)
            {
                arguments.WorkGroupMask = args[14];
            }
            // Runs after every position is read, so an empty string passed at index 3 falls back
            // to the zip's folder just like a missing one.
            if (string.IsNullOrEmpty(arguments.OutputDirectory))
            {
                arguments.OutputDirectory = Path.GetDirectoryName(arguments.ZipFilePath);
            }
            return arguments;
        }
        /// <summary>
        /// Copies each top-level JSON property onto a fresh instance. If reading or parsing fails,
        /// the error is logged and the instance is returned with whatever values were set before
        /// the failure, so callers always get a non-null object.
        /// </summary>
        public static Arguments GetArguments()
        {
            SaveDefalutArguments();
            var arguments = new Arguments();

            try
            {
                var settings = File.ReadAllText(Global.SettingTablePath);
                var properties = typeof(Arguments).GetProperties();
                dynamic jsonProperties = JsonConvert.DeserializeObject(settings);

                foreach (dynamic item in jsonProperties)
                {
                    setArguments(item, arguments, properties);
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Failed to read setting rules with exception:" + ex.Message);
            }
            return arguments;
        }
        /// <summary>
        /// Matches JSON names to property names exactly, including case, and ignores unknown JSON
        /// names. Bool properties take a cast of the JSON value, so a non-boolean there throws and
        /// ends the loop in GetArguments, leaving later properties at their defaults. Every other
        /// settable property receives the value's text.
        /// </summary>
        private static void setArguments(JProperty item, Arguments arguments, PropertyInfo[] properties)
        {
            foreach (var property in properties)
            {
                if (property.Name == item.Name)
                {
                    PropertyInfo propertyInfo = typeof(Arguments).GetProperty(property.Name);
                    if (propertyInfo.SetMethod != null)
                    {
                        if (propertyInfo.PropertyType == typeof(bool))
                        {
                            propertyInfo.SetValue(arguments, (bool)item.Value, null);
                        }
                        else
                        {
                            propertyInfo.SetValue(arguments, item.Value.ToString(), null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns an empty string and leaves the file untouched when the settings file already
        /// exists; otherwise writes the defaults and returns SaveSettings' result.
        /// </summary>
        public static string SaveDefalutArguments()
        {
            if (File.Exists(Global.SettingTablePath))
            {
                return string.Empty;
            }
            return SaveSettings(GetDefaultArguments());
        }
        /// <summary>
        /// ServerRoleMask, the two paths and both flags keep their type defaults here, and
        /// IsEnabled is true.
        /// </summary>
        public static Arguments GetDefaultArguments()
        {
            return new Arguments
            {
                IPMask = "192",
                DomainMask = "domain",
                ServerMask = "machine",
                UsernameMask = "user",
                ApplicationNameMask = "application",
                HypervisorMask = "hypervisor",
                MachineCatalogMask = "catalog",
                DeliverGroupMask = "deliverygroup",
                WorkGroupMask = "OU"
            };
        }
        /// <summary>
        /// Checks only the nine masks set in GetDefaultArguments; paths, flags and ServerRoleMask
        /// do not affect the result.
        /// </summary>
        public static bool IsDefaultArguments(Arguments args)
        {
            return args.IPMask == "192" && args.DomainMask == "domain" && args.ServerMask == "machine"
                && args.UsernameMask == "user" && args.ApplicationNameMask == "application" && args.HypervisorMask == "hypervisor"
                && args.MachineCatalogMask == "catalog" && args.DeliverGroupMask == "deliverygroup" && args.WorkGroupMask == "OU";
        }
        /// <summary>
        /// Creates Global.DataMaskingDataPath when missing, then overwrites Global.SettingTablePath
        /// with the JSON of the instance.
        /// </summary>
        public static string SaveSettings(Arguments arguments)
        {
            try
            {
                if (!Directory.Exists(Global.DataMaskingDataPath))
                {
                    Directory.CreateDirectory(Global.DataMaskingDataPath);
                }
                string settings = JsonConvert.SerializeObject(arguments);
                File.WriteAllText(Global.SettingTablePath, settings);
            }
            catch (System.Exception ex)
            {
                Logging.Error("Failed to save DataMasking settings with exception: " + ex.Message);
                return ex.Message;
            }
            return string.Empty;
        }
    }
}
