/*
 * Parses a comma-separated string of key=value evidence items into LogonEvidence. Each key is
 * URL-decoded and each value is decoded with FromWebsafeBase64. Blank input gives null, and bad
 * items are skipped with a trace warning.
 */
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using System;
using System.Net;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Fas
{
    public static class FasEvidenceConverter
    {
        public static LogonEvidence ToLogonEvidence(this string serializedEvidence)
        {
            if (String.IsNullOrWhiteSpace(serializedEvidence))
            {
                TraceHelper.Tracer.WriteInformation("No FAS evidence was supplied by NetScaler.");
                return null;
            }

            var logonEvidence = new LogonEvidence();

            // Example: "k1=v1,,k2" splits into three items; the empty one and "k2" each have a
            // single part and are skipped.
            var items = serializedEvidence.Split(',');

            foreach (var item in items)
            {
                var parts = item.Split('=');

                // An item containing a second '=' splits into three or more parts and is skipped
                // as well.
                if (parts.Length != 2)
                {
                    TraceHelper.Tracer.WriteWarning("Ignoring FAS evidence as it was not in the correct key=value form.");
                    continue;
                }

                // A decoding failure skips only that item; the remaining items are still parsed.
                try
                {
                    string key = System.Net.WebUtility.UrlDecode(parts[0].Trim());
                    byte[] value = parts[1].Trim().FromWebsafeBase64();

                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        logonEvidence.Add(new System.Collections.Generic.KeyValuePair<string, byte[]>(key, value));
                    }
                    else
                    {
                        TraceHelper.Tracer.WriteWarning("Ignoring FAS evidence as either key or value were empty.");
                    }
                }
                catch (Exception ex)
                {
                    TraceHelper.Tracer.WriteWarning(String.Format("Ignoring FAS evidence as it failed to parse due to error: {0}", ex));
                    continue;
                }
            }

            return logonEvidence;
        }
    }
}
