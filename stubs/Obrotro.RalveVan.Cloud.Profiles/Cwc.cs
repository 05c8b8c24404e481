// Stand-in for the CWC credentials and profiles of Obrotro.RalveVan.Cloud.Profiles (not in the
// repository). A profile is a JSON file <name>.json holding the CWCCredentials fields, read from
// the folder Obrotro/CwcProfiles under the user's application data folder.
namespace Obrotro.RalveVan.Cloud.Profiles.Cwc
{
    using System;
    using System.IO;
    using Newtonsoft.Json;

    /// <summary>
    /// Credentials that a client presents to the CWC services.
    /// </summary>
    public class CWCCredentials
    {
        public string CustomerId { get; set; }

        public string InstanceId { get; set; }

        public string ServiceName { get; set; }

        public string ServiceKey { get; set; }

        public string BearerToken { get; set; }
    }

    /// <summary>
    /// Looks up named credential profiles.
    /// </summary>
    public sealed class CWCProfileManager
    {
        private static readonly CWCProfileManager instance = new CWCProfileManager();

        private CWCProfileManager()
        {
        }

        public static CWCProfileManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the named profile, or null when no such profile is stored.
        /// </summary>
        public CWCCredentials GetProfile(string profileName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obrotro", "CwcProfiles");
            string path = Path.Combine(folder, profileName + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<CWCCredentials>(File.ReadAllText(path)) : null;
        }
    }
}
