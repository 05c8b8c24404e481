/*
 * Keyword name constants used on resources, and SingleResourceId, which builds ids of the form
 * source.name and splits them back into their two parts.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core
{
    public static class ResourceKeywords
    {
        // Keywords for resource handling
        public const string TreatAsAppKeyword = "TreatAsApp"; // Treat all resources in this feed as apps?

        // Deprecated access control keywords
        public const string MandatoryResourceKeyword = "mandatory";
        public const string AutoProvisionKeyword = "auto";


        // Workflow keywords
        public const string WorkflowEnabledKeyword = "wfs";
        public const string WorkflowWorkflowWithoutClientInteractionKeyword = "wfi";

        public const string AccessOneTimeTicketKeyword = "sso";
        /// <summary>
        /// ResourceFiltering rejects any filter configuration that names one of these keywords.
        /// </summary>
        public static readonly string[] RemovedKeywords = new[] { MandatoryResourceKeyword, AutoProvisionKeyword };

        public static readonly string[] FeaturedKeywords = new[] { "featured", "recommended" };

        /// <summary>
        /// Follow-me data access keyword.
        /// </summary>
        public const string FollowMeDataAccessKeyword = "FMD";

        public const string SecondaryResourceKeyword = "Secondary";
        public const string PrimaryResourceKeyword = "Primary";
    }

    public class SingleResourceId
    {
        // The format used when writing out IDs
        private const string idFormat = "{0}.{1}";
        // The regexp we use when reading IDs back in.
        private const string idPattern = @"(?'Source'[^\.]+)\.(?'InName'.+)$";

        /// <summary>
        /// These must match the named groups in idPattern.
        /// </summary>
        private const string SourceGroupName = "Source";
        private const string InNameGroupName = "InName";

        // This is the regexp that is used to parse IDs
        private static readonly System.Text.RegularExpressions.Regex idRegex = new System.Text.RegularExpressions.Regex(idPattern);

        public static bool TryParse(string id, out SingleResourceId result)
        {
            result = TryParse(id);
            return result != null;
        }

        public static SingleResourceId TryParse(string id)
        {
            // The source part is everything before the first dot and the name part everything
            // after it, so "store.App1.x" gives source "store" and name "App1.x"; text with no dot
            // does not match and gives null.
            var match = idRegex.Match(id);
            if (!match.Success)
            {
                return null;
            }
            return new SingleResourceId
            {
                SourceName = match.GetGroupValue(SourceGroupName),
                InName = match.GetGroupValue(InNameGroupName)
            };
        }

        public static string Format(string sourceName, string inName)
        {

            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (String.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentNullException("sourceName");
            }
            if (String.IsNullOrEmpty(inName))
            {
                throw new ArgumentNullException("inName");
            }

            // A source name holding a dot does not round-trip: Format("a.b", "c") gives "a.b.c",
            // which parses as source "a" and name "b.c".
            return String.Format(idFormat, sourceName, inName);
        }

        public String GetId()
        {
            // Both parts must be set first, and Format then also rejects empty parts.
            if (InName == null || SourceName == null)
            {
                throw new InvalidOperationException("Instance not initialized");
            }
            return Format(SourceName, InName);
        }

        public String InName { get; set; }

        public String SourceName { get; set; }
    }
}
