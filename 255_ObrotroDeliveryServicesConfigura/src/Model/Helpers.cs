/*
 * Holds the path and feature-lookup rules shared by the provider and the item tree. Paths use the
 * platform's volume and directory separators, so on Windows a drive path looks like
 * DS:\DeliveryServices\x. MakePath, GetParentPath and GetChildName build and take apart such
 * paths, and SplitPath turns one into the segments FeatureConfiguration.GetObject walks. The
 * validation helpers check New-PSDrive arguments, and the two feature helpers pick top-level
 * configurable feature instances that carry a Name entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public static class Helpers
    {
        private static readonly string DriveSeparator = new string(new[] { Path.VolumeSeparatorChar });
        private static readonly char PathSeparator = Path.DirectorySeparatorChar;
        private static readonly char[] PathSeparators = new[] { PathSeparator };

        /// <summary>
        /// Example: parent DS:\ and leaf DeliveryServices/ give DS:\DeliveryServices, because
        /// forward slashes are converted and outer separators trimmed. A leaf that is only a drive,
        /// such as DS:, is dropped and the parent is returned.
        /// </summary>
        public static string MakePath(string parent, string leaf)
        {
            leaf = leaf.Replace('/', PathSeparator).Trim(PathSeparator);

            // A parent or leaf may be non-empty, but unspecified, if on drive root itself
            if (leaf.EndsWith(DriveSeparator))
            {
                leaf = string.Empty;
            }

            return Path.Combine(parent, leaf);
        }

        /// <summary>
        /// When the path does not begin with root (a case-sensitive comparison), its own drive
        /// prefix is swapped for root. With root DS:\, the path X:\DeliveryServices\a becomes
        /// DS:\DeliveryServices\a, whose parent is DS:\DeliveryServices. The parent of
        /// DS:\DeliveryServices is DS:\, and a path that is only the root has no parent, so root is
        /// returned.
        /// </summary>
        public static string GetParentPath(string path, string root)
        {
            if (!string.IsNullOrEmpty(root))
            {
                if (!path.StartsWith(root))
                {
                    var relativePath = RemoveDrivePrefix(path).TrimStart(PathSeparator);
                    path = Path.Combine(root, relativePath);
                }
            }

            string parentPath = GetDirectoryName(path);

            if (parentPath == null || parentPath.EndsWith(DriveSeparator))
            {
                parentPath = root;
            }

            return parentPath;
        }

        /// <summary>
        /// Keeps the trailing separator only when the parent is the drive root: DS:\a gives DS:\,
        /// while DS:\a\b gives DS:\a. Returns null for a path no longer than its root.
        /// </summary>
        private static string GetDirectoryName(string path)
        {
            int rootLength = GetRootLength(path);
            if (path.Length > rootLength)
            {
                int i = path.LastIndexOf(PathSeparator);
                if (i == (rootLength - 1))
                {
                    return path.Substring(0, rootLength);
                }

                return path.Substring(0, i);
            }

            return null;
        }

        /// <summary>
        /// Length up to and including the first colon-separator pair, for example 4 for DS:\. A
        /// path without that pair, or one starting with it, throws ArgumentException.
        /// </summary>
        private static int GetRootLength(string path)
        {
            string str = string.Format("{0}{1}", DriveSeparator, PathSeparator);
            int firstIndex = path.IndexOf(str, StringComparison.Ordinal);

            if (firstIndex <= 0)
            {
                throw new ArgumentException("The path is not of a legal form", "path");
            }

            return firstIndex + str.Length;
        }      

        public static string GetChildName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Letters only, then a colon and a backslash, matched against the whole root with case
        /// ignored.
        /// </summary>
        private const string DriveRootRegexPattern = @"^[a-z]+:\\$";

        public static bool IsValidRoot(string root)
        {
            return Regex.IsMatch(root, DriveRootRegexPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        public static bool IsValidDriveNameAndRoot(string driveName, string driveRoot)
        {
            // The drive name must equal the root text before the first colon. The index < 1 check
            // also rejects a root with no colon or one starting with a colon.
            int index = driveRoot.IndexOf(DriveSeparator);
            if (index < 1)
            {
                return false;
            }

            string name = driveRoot.Substring(0, index);
            return  driveName.Equals(name, StringComparison.OrdinalIgnoreCase);
        }

        public static string NormalizePath(string path)
        {
            return path.Replace('/', PathSeparator);
        }

        /// <summary>
        /// Example: DS:\DeliveryServices\x gives DeliveryServices and x. Empty segments from
        /// doubled or trailing separators are dropped.
        /// </summary>
        public static string[] SplitPath(string path)
        {
            path = RemoveDrivePrefix(path);

            return path.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Strips the drive only when splitting on colons leaves exactly two non-empty pieces; for
        /// example, DS:\a gives \a. A path with no colon, a bare DS:, or several colons comes back
        /// unchanged.
        /// </summary>
        public static string RemoveDrivePrefix(string path)
        {
            var segments = path.Split(DriveSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 2)
            {
                return segments[1];
            }
            return path;
        }

        private const string FeatureInstanceNameProperty = "Name";

        /// <summary>
        /// A feature qualifies when its ParentInstance equals Guid.Empty, it implements
        /// IConfigurableFeatureInstance and its Data has a Name entry. Qualifying features with an
        /// empty Name are left out, and null input gives an empty list.
        /// </summary>
        public static IList<string> GetConfigurableFeatureNames(IList<IFeatureInstance> instances)
        {
            var names = new List<string>();
            if (instances != null)
            {
                names.AddRange(instances
                    .Where(i =>
                       Guid.Empty.Equals(i.ParentInstance) &&
                            i is IConfigurableFeatureInstance &&
                                i.Data.ContainsKey(FeatureInstanceNameProperty))
                    .Select(i =>
                        i.Data[FeatureInstanceNameProperty])
                    .Where(n => !string.IsNullOrEmpty(n)));
            }
            return names;
        }

        /// <summary>
        /// Applies the same filter as GetConfigurableFeatureNames and returns the first instance
        /// whose Name equals featureName ignoring case. Returns null for null instances, an empty
        /// featureName or no match.
        /// </summary>
        public static IFeatureInstance GetNamedConfigurableFeature(string featureName, IList<IFeatureInstance> instances)
        {
            if (instances != null && !string.IsNullOrEmpty(featureName))
            {
                foreach (var featureInstance in instances)
                {
                    if (Guid.Empty.Equals(featureInstance.ParentInstance) &&
                            featureInstance is IConfigurableFeatureInstance &&
                                featureInstance.Data.ContainsKey(FeatureInstanceNameProperty))
                    {
                        var name = featureInstance.Data[FeatureInstanceNameProperty];

                        if (featureName.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            return featureInstance;
                        }
                    }
                }
            }
            return null;
        }
    }
}
