using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    /// <summary>
    /// Configuration document for a gateway, exposing its ticketing server entries through
    /// IStaServerData for listing, bulk edits and validation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class NetScalerConfigurationDocument : IStaServerData
    {
        [DataMember(Name = "version")]
        public string Version;

        [DataMember(Name = "time")]
        public string Time;

        [DataMember(Name = "document")]
        public Document Document;

        public List<Sta> GetStaUrls()
        {
            // Ids are upper-cased (null or empty becomes empty) and URLs lower-cased before
            // Distinct, so entries differing only in case collapse to one; a null Url throws here.
            return
                Document.Gateways.SelectMany(gw => gw.Stas)
                   .Select(objVal => new { Id = !string.IsNullOrEmpty(objVal.Id) ? objVal.Id.ToUpper() : string.Empty, Url = objVal.Url.ToLower() })
                   .Distinct().Select(itm => new Sta { Id = itm.Id, Url = itm.Url }).ToList();
        }

        public IEnumerable<StaReplacementResult> ReplaceStaUrls(Dictionary<string, string> replacements)
        {
            // Keys are matched against current URLs ignoring case; any key with no matching URL
            // makes the whole replacement a no-op.
            var missingKeys = (from missingKey in replacements.Keys.Except(Document.Gateways.SelectMany(gw => gw.Stas).Select(sta => sta.Url), 
                                                                          StringComparer.OrdinalIgnoreCase)
                              select missingKey).ToList();

            // Any keys which are not matched in the document are returned first. This is to ensure that when the foreach loop below
            // executes and the key is not found, the iteration for the entire loop has already completed and thus the calling code 
            // knows which keys are missing
            foreach (var missing in missingKeys)
            {
                yield return new StaReplacementResult(missing, false);
            }

            // Nothing is changed when any key is missing, so results are either all failures or
            // all successes, never a mix.
            if (missingKeys.Any()) { yield break; }

            // Iteration is lazy, so URLs are only rewritten as the caller enumerates; stopping
            // early leaves later entries unchanged.
            foreach (var sta in Document.Gateways.SelectMany(gateway => gateway.Stas.Where(sta => replacements.Keys.Contains(sta.Url, StringComparer.OrdinalIgnoreCase))))
            {
                // Update the URL in the containing sta object
                sta.Url = replacements.First(replacement => replacement.Key.Equals(sta.Url, StringComparison.OrdinalIgnoreCase)).Value;
                // The reported URL is the new value, not the key that matched it.
                yield return new StaReplacementResult(sta.Url, true);
            }
        }

        public IEnumerable<StaReplacementResult> ReplaceStaAuthorityIds(Dictionary<string, string> replacements)
        {
            // Keys here are URLs, not ids: the dictionary maps a ticketing server URL to the id it
            // should get.
            var missingKeys = (from missingKey in replacements.Keys.Except(Document.Gateways.SelectMany(gw => gw.Stas).Select(sta => sta.Url), 
                                                                          StringComparer.OrdinalIgnoreCase)
                              select missingKey).ToList();

            // Any keys which are not matched in the document are returned first. This is to ensure that when the foreach loop below
            // executes and the key is not found, the iteration for the entire loop has already completed and thus the calling code 
            // knows which keys are missing
            foreach (var missing in missingKeys)
            {
                yield return new StaReplacementResult(missing, false);
            }

            if (missingKeys.Any()) { yield break; }

            foreach (var sta in Document.Gateways.SelectMany(gateway => gateway.Stas.Where(sta => replacements.Keys.Contains(sta.Url, StringComparer.OrdinalIgnoreCase))))
            {
                // Update the authority id in the containing sta object
                sta.Id = replacements.First(replacement => replacement.Key.Equals(sta.Url, StringComparison.OrdinalIgnoreCase)).Value;
                // Reports the unchanged URL, since only the id was replaced.
                yield return new StaReplacementResult(sta.Url, true);
            }
        }

        public string[] Themes { get; set; }

        public X509Certificate2[] Certificates { get; set; }

        /// <summary>
        /// Appends each bad field to invalidFields and returns false if the dictionary holds any
        /// entry, including ones added by earlier callers. Adding a key already present throws.
        /// </summary>
        public bool Validate(Dictionary<string, string> invalidFields)
        {
            if (string.IsNullOrEmpty(Version))
            {
                invalidFields.Add("version", Version);
            }

            if (string.IsNullOrEmpty(Time))
            {
                invalidFields.Add("time", Time);
            }

            // A null Document is not reported as invalid.
            if (Document != null)
            {
                Document.Validate(invalidFields);
            }

            // True if there aren't any validation errors
            return !invalidFields.Any();
        }

        /// <summary>
        /// Document is deep-copied, but Certificates and Themes arrays are shared with the
        /// original.
        /// </summary>
        public NetScalerConfigurationDocument Clone()
        {
            var existingDocument = Document != null ? Document.Clone() : null;
            var clone = new NetScalerConfigurationDocument
            {
                Certificates = Certificates,
                Document = existingDocument,
                Themes = Themes,
                Time = Time,
                Version = Version
            };

            return clone;
        }
    }
}
