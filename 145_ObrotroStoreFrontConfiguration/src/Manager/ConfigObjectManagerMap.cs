namespace Obrotro.StoreFrontConfiguration.Manager
{
    using System.Collections.Generic;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Maps section names to populate and save actions, plus the names and paths
    /// ConfigObjectManager skips. The "" key is the fallback.
    /// </summary>
    public class ConfigObjectManagerMap : Dictionary<string, IConfigObjectManagerMapItem>
    {
        public HashSet<string> IgnoreSectionGroups { get; set; }

        public HashSet<string> IgnoreSections { get; set; }

        /// <summary>
        ///     gets or sets ignore configuration sections/section groups based by their paths.
        ///     this member contains absolute path of section/section group starting from 'configuration' as the root.
        ///     example of absolute path = configuration/connectionstrings/add
        /// </summary>
        public HashSet<string> IgnorePath { get; set; }

        /// <summary>
        ///     This initializes an instance of the ConfigObjectManagerMap
        /// </summary>
        /// <param name="ignoreSectionGroups">sections that are to be ignored by ManageObjects</param>
        /// <param name="ignoreSections">sections that are to be ignored by the ManageObjects based on the section name</param>
        /// <param name="ignorePath">
        ///     path is used to match the path fo the section or section group and we will skip those items
        ///     from manageObjects
        /// </param>
        public ConfigObjectManagerMap(
                HashSet<string> ignoreSectionGroups = null,
                HashSet<string> ignoreSections = null,
                 HashSet<string> ignorePath = null)
        {
            // Supplied sets are stored as given, not copied, so the defaults below are added into
            // the caller's own sets.
            this.IgnoreSectionGroups = ignoreSectionGroups ?? new HashSet<string>();
            this.IgnoreSections = ignoreSections ?? new HashSet<string>();
            this.IgnorePath = ignorePath ?? new HashSet<string>();

            // system.web groups and container sections are always ignored, whatever is passed.
            // HashSet.Add ignores duplicates.
            this.IgnoreSectionGroups.Add("system.web");
            // Framework groups hold no managed sections; Mono cannot load all of system.net's.
            this.IgnoreSectionGroups.Add("system.net");

            this.IgnoreSections.Add("container");
        }
    }
}
