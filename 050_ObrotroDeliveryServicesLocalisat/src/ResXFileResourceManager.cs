using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using System.IO;
using System.Security;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Resource manager that searches for ResX resource files in a given directory
    /// and then populates a Resource Manager to provide raw localised strings.
    /// </summary>
    public class ResXFileResourceManager : ILocalisedResourceProvider
    {
        /// <summary>
        /// Format that the default resource file name is derived from the basename.
        /// This can be overridden to allow for step 0 resource lookup to be different.
        /// </summary>
        private const string DefaultResourceFileFormat = "{0}.resx";

        /// <summary>
        /// Format for the regex to match a locale resource. Allows the default culture file name to be overridden without changing
        /// the capture http://en.wikipedia.org/wiki/Common_Locale_Data_Repository relates strings at the start of the match
        /// </summary>
        private const string ResourceFileRegexFormat = @"{0}\.(.*)\.resx";

        /// <summary>
        /// Format for the resource file search
        /// </summary>
        private const string ResourceFilePatternFormat = "{0}*.resx";

        /// <summary>
        /// Tracer for logging messages
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Holds one set per culture parsed from the file names. Lookups need an exact culture
        /// match; parent fallback comes from the caller's ordered culture list.
        /// </summary>
        private readonly Dictionary<CultureInfo, ResourceSet> resourceSets;
        /// <summary>
        /// Loaded from "{baseName}.resx". It may stay null, and then lookups use only the culture
        /// files.
        /// </summary>
        private readonly ResourceSet defaultResourceSet;

        /// <summary>
        /// Returns all the localisations associated with this manager.
        /// </summary>
        public IEnumerable<CultureInfo> AvailableLocales { get; private set; }

        /// <summary>
        /// Prepares resource resource resource managers based on a given directory location
        /// </summary>
        /// <param name="baseName">base of the file pattern to load /name.locale.resx/</param>
        /// <param name="resourceDir">absolute directory path with no trailing slash</param>
        /// <exception cref="ArgumentOutOfRangeException">If baseName is empty of resource directory is empty</exception>
        public ResXFileResourceManager(string baseName, string resourceDir)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                throw new ArgumentOutOfRangeException("baseName");
            }
            if (string.IsNullOrEmpty(resourceDir))
            {
                throw new ArgumentOutOfRangeException("resourceDir");
            }

            DirectoryInfo dirInfo = new DirectoryInfo(resourceDir);
            // All files are read once here, so later edits on disk are not seen by this instance.
            resourceSets = GetResourceSets(dirInfo, baseName, out defaultResourceSet);
            // Only cultures whose file loaded are listed. The default file adds no entry.
            AvailableLocales = resourceSets.Select(set => set.Key).Distinct().ToList();
        }

        /// <summary> Lookup a single key. First look up each key in the culture hierarchy until one returns a result. Take that result.
        /// If no entry is found in the culture hierarchy, take the value in the default resource  returned from the default resource set.</summary>
        /// <param name="desiredCultures">Ordered set of cultures to match.</param>
        /// <param name="key">The key to search for.</param>
        /// <param name="localisedString">out string parameter which is populated with the found string, or null if not found</param>
        /// <returns>true if found; otherwise, false.</returns>
        /// <exception cref="ArgumentOutOfRangeException">.</exception>
        /// <exception cref="ArgumentNullException">.</exception>
        public virtual bool TryGetString(IEnumerable<CultureInfo> desiredCultures, string key, out string localisedString)
        {
            // Cleared first so that a false result always leaves null.
            localisedString = null;

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (desiredCultures == null)
            {
                throw new ArgumentOutOfRangeException("desiredCultures");
            }

            // Process ordered cultures with a match
            foreach (var culture in desiredCultures)
            {
                ResourceSet set;
                // Cultures without a loaded file are skipped, as are sets that lack the key or
                // hold a non-string value for it.
                if (resourceSets.TryGetValue(culture, out set) && TryGetValue(set, key, out localisedString))
                {
                    return true;
                }
            }

            // At the end of the search, need to check the default resource set
            if (this.defaultResourceSet != null && TryGetValue(defaultResourceSet, key, out localisedString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Given a list of search locations find all the resources in these locations, and try and assertain
        /// the locale of each resource file.
        /// </summary>
        /// <param name="resourceFolder">Folder to search</param>
        /// <param name="baseName">base file name of resources e.g. ///#my.exe contains #my.en-US.resx, for /base name/ is '#my'</param>
        /// <param name="defaultResourceSet">Returns the default resource set</param>       
        /// <returns>A dictionary mapping all the resources we were able to ascertain the locale of. Those we were unable to ascertain the locale of are logged and ignored</returns>
        private static Dictionary<CultureInfo, ResourceSet> GetResourceSets(DirectoryInfo resourceFolder, string baseName, out ResourceSet defaultResourceSet)
        {
            defaultResourceSet = null;

            Dictionary<CultureInfo, ResourceSet> resourceManagers = new Dictionary<CultureInfo, ResourceSet>();
            Tracer.WriteInformation("Loading resource files under '{0}' with base '{1}'", resourceFolder.FullName, baseName);

            // For base "Strings" the search pattern is "Strings*.resx", which also returns
            // "StringsExtra.resx". The regex below rejects that file because it needs a '.' after
            // the base name.
            string matchPattern = string.Format(ResourceFilePatternFormat, baseName);
            string defaultFileName = string.Format(DefaultResourceFileFormat, baseName);

            // First, find all the resources in the folder
            FileInfo[] resources = resourceFolder.GetFiles(matchPattern, SearchOption.TopDirectoryOnly);
            // For "Strings.fr-FR.resx" the group captures "fr-FR". The greedy ".*" makes
            // "Strings.a.b.resx" capture "a.b", which GetCulture then rejects because of the '.'.
            Regex pattern = new Regex(string.Format(ResourceFileRegexFormat, baseName), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            foreach (FileInfo resource in resources)
            {
                // The default file is matched by exact name, ignoring case, before the regex,
                // which could not match it because it has no middle segment.
                if (defaultFileName.Equals(resource.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Default Resource
                    Tracer.WriteVerbose("Found default resx file '{0}'", resource.FullName);
                    // A null result means the default counts as absent. A malformed default file
                    // throws instead and aborts the constructor.
                    defaultResourceSet = LoadResourceSet(resource);
                    continue;
                }

                // Match with regex to ascertain it is a valid culture string
                string match = MatchPattern(pattern, resource.Name);

                if (string.IsNullOrEmpty(match))
                {
                    Tracer.WriteVerbose("Unable to determine locale of resx file '{0}'", resource.FullName);
                    continue;
                }

                // Captures with more than two parts are cut to two, and names the framework does
                // not know give null.
                CultureInfo culture = LocaleUtilities.GetCulture(match);

                if (culture == null)
                {
                    Tracer.WriteVerbose("Ignoring unexpected resx file '{0}'", resource.FullName);
                    continue;
                }

                // "Strings.en-US.resx" and "Strings.en-US-x.resx" both map to en-US. The first
                // file returned by GetFiles wins, and that order is not guaranteed.
                if (resourceManagers.ContainsKey(culture))
                {
                    Tracer.WriteWarning("Ignoring duplicate culture '{0}'", culture);
                    continue;
                }

                // Try and load the resource file, if we cannot then ignore it, it means there is an underlying resource problem we cannot
                // describe in any meaningful way, so we should just log it, and ignore the culture, everything else should have been pruned off by now.
                ResXResourceSet resourceSet = LoadResourceSet(resource);

                // Only load failures other than ArgumentException reach here; a malformed file
                // throws instead.
                if (resourceSet == null)
                {
                    Tracer.WriteInformation("Unable to load resources for file: '{0}'", resource.FullName);
                    continue;
                }

                resourceManagers.Add(culture, resourceSet);
            }

            if (defaultResourceSet == null)
            {
                Tracer.WriteInformation("No default resource set found");                
            }

            return resourceManagers;
        }

        /// <summary>
        /// Loads a set of resources
        /// </summary>
        /// <param name="resourceFile">resource file to load</param>
        /// <returns>A resource set if one could be loaded</returns>
        /// <exception cref="ArgumentException">Thrown in scenarios where the resource file cannot be read.</exception>
        private static ResXResourceSet LoadResourceSet(FileInfo resourceFile)
        {
            // An ArgumentException is rethrown with the file name, and any other exception is
            // logged and turned into null.
            try
            {
                // Grant implicit trust subsequently, as this file is based on web configuration.
                new FileIOPermission(PermissionState.Unrestricted).Assert();

                Tracer.WriteVerbose("Loading resource file: '{0}'", resourceFile.FullName);
                return new ResXResourceSet(resourceFile.FullName);
            }
            catch (ArgumentException ae)
            {
                Tracer.WriteError("Resource file read error '{0}' : {1}", resourceFile.FullName, ae);
                // This propagates out of the manager's constructor and with it aborts the whole
                // configuration load.
                throw new ArgumentException(String.Format(Properties.Resources.ResourceFileReadErrorFormat, resourceFile.FullName, ae)); // We cannot avoid the problem
            }
            catch (Exception generic)
            {
                Tracer.WriteError("Error loading resource file '{0}': {1}", resourceFile.FullName, generic);
                return null; // Others could occur but these are bubbly up to the top layer
            }
        }

        /// <summary>
        /// Extract the locale information embedded within the filename as described
        /// in http://en.wikipedia.org/wiki/Common_Locale_Data_Repository
        /// </summary>
        /// <param name="pattern">Regex pattern to check</param>
        /// <param name="value">value being checked</param>
        /// <returns>The localised content or null if it could not be matched</returns>
        private static string MatchPattern(Regex pattern, string value)
        {
            // match regex
            Match m = pattern.Match(value);

            // ignore unmatched input
            if (!m.Success || m.Groups.Count < 2)
            {
                return null;
            }

            // Group 1 is the text between the base name and ".resx".
            return m.Groups[1].Value;

        }

        /// <summary>
        /// Delegate method for lookup strings
        /// </summary>
        /// <param name="resourceSet">Resource set being checked</param>
        /// <param name="key">key to search for</param>
        /// <param name="localisedString">out string param which is populated with the found string, or null if not found</param>
        /// <returns>true if found; otherwise, false.</returns>
        private static bool TryGetValue(ResourceSet resourceSet, string key, out string localisedString)
        {
            // Non-string entries such as images count as missing. The false argument makes the key
            // match case-sensitive.
            localisedString = resourceSet.GetObject(key, false) as string;
            return localisedString != null;
        }
    }
}
