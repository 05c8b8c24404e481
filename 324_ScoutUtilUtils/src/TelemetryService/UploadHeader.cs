/*
 * Builds the dictionaries sent with an upload. GetUploadHeader gives metadata that CollectSysInfo
 * copies into the package header. GetUploadParams gives a two-level map: "headers" holds the
 * public key and "params" holds the bundle name and optional details.
 */
using System;
using System.Collections.Generic;
using Telemetry;

namespace ScoutUtil.Utils.TelemetryService
{
    public static class UploadHeader
    {
        public static Dictionary<string, string> GetUploadHeader()
        {
            return new Dictionary<string, string>()
            {
                { "ScoutUI.version", Configuration.Current.TelemetryServiceVersion.ToString() },
                { "ScoutUI.UploadTime", DateTime.UtcNow.ToString("u") },
                {
                    "ScoutUI.UploadCredentialType",
                    ((int) UploadContext.credentialType).ToString()
                }
            };
        }

        public static Dictionary<string, Dictionary<string, string>> GetUploadParams(long size = -1, string uploadName = null, string sr = null, string desc = null)
        {
            var paramHeaders = new Dictionary<string, string>();
            paramHeaders.Add("reason", "scout_manual");
            if (string.IsNullOrEmpty(uploadName))
            {
                paramHeaders.Add("name", DefaultBundleName);
            }
            else
            {
                // Scout UI allows user to specify the file name.
                paramHeaders.Add("name", uploadName);
            }

            // -1 is the default meaning no size, so "size" is added only for other values,
            // including 0.
            if (size != -1)
            {
                paramHeaders.Add("size", Convert.ToString(size));
            }

            // Null and empty strings leave "sr" and "desc" out entirely.
            if (sr != null && sr.Length > 0)
            {
                paramHeaders.Add("sr", sr);
            }

            if (desc != null && desc.Length > 0)
            {
                paramHeaders.Add("desc", desc);
            }

            var hashedPublicKey = new Dictionary<string, string>()
            {
                {"pk", "YOUR_UPLOAD_PUBLIC_KEY"}
            };

            var header = new Dictionary<string, Dictionary<string, string>>()
            {
                {"headers", hashedPublicKey},
                {"params", paramHeaders},
            };

            return header;
        }

        /// <summary>
        /// Built from the session start time and the cached site name. With site "Site1" the
        /// pattern is "Scout3-yyyy-MM-dd-HHmmss-Site1.zip"; a blank site drops the dash and suffix.
        /// </summary>
        public static string DefaultBundleName
        {
            get
            {
                var siteName = EnvironmentDetector.GetSiteName();
                return string.Format("Scout3-{0}{1}.zip",
                    UploadContext.initialTime.ToString("yyyy-MM-dd-HHmmss"),
                    string.IsNullOrWhiteSpace(siteName) ? "" : "-" + siteName);
            }
        }
    }
}
