using System;
using System.Diagnostics;

namespace Obrotro.Web.DeliveryServicesProxy
{
    /// <summary>
    /// Reads the version of a client installer the front end offers (its file version); null when the file carries none.
    /// </summary>
    public static class ClientVersionDetector
    {
        public static string GetVersion(string path)
        {
            try
            {
                string version = FileVersionInfo.GetVersionInfo(path).FileVersion;
                return string.IsNullOrEmpty(version) ? null : version;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
