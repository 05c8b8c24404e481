/*
 * Walks a Configuration's section groups and sections recursively. For each section implementing
 * IConfigManagementSection, it runs the populate or save action that the map gives for that
 * section's SectionName. PopulateObjects and SaveObjects share one traversal, which differs only
 * in the flag that chooses Populator or Saver. The map's ignore sets prune groups and sections by
 * name or by path. A section with no entry of its own falls back to the map's empty-string entry,
 * and a section matching neither is left alone.
 */
namespace Obrotro.StoreFrontConfiguration.Manager
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class ConfigObjectManager
    {
        private readonly ConfigObjectManagerMap sectionMap;

        public ConfigObjectManager(ConfigObjectManagerMap map)
        {
            if (map == null)
            {
                throw new ArgumentNullException("map");
            }

            this.sectionMap = map;
        }

        public void PopulateObjects(Configuration config, object objectToManage)
        {
            this.ManageObjects(config, objectToManage, false);
        }

        public void SaveObjects(Configuration config, object objectToManage)
        {
            this.ManageObjects(config, objectToManage, true);
        }

        private void ManageObjects(Configuration config, object objectToManage, bool isSaveOperation)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            if (objectToManage == null)
            {
                throw new ArgumentNullException("objectToManage");
            }

            // Groups are walked before top-level sections, so actions for sections nested in
            // groups run first. The starting path is empty, so a top-level group's path is just
            // its name.
            this.ManageObjects(config.SectionGroups, string.Empty, objectToManage, isSaveOperation);
            this.ManageObjects(config.Sections, string.Empty, objectToManage, isSaveOperation);
        }
        
        private void ManageObjects(ConfigurationSectionGroupCollection groups, string parentPath, object objectToManage, bool isSaveOperation)
        {
            // Walked by name, with the path built here: Mono enumerates a group collection's names
            // and gives groups and sections no full names.
            foreach (string groupName in groups.Keys)
            {
                // Paths are names joined by slashes. For example, group "a" inside top-level group
                // "b" has the path "b/a", and a section "s" in it has "b/a/s".
                string groupPath = parentPath + groupName;
                // A group is skipped by its name or by its path. Skipping it also skips
                // everything nested under it.
                if (this.sectionMap.IgnoreSectionGroups.Contains(groupName) || sectionMap.IgnorePath.Contains(groupPath))
                {
                    continue;
                }
                ConfigurationSectionGroup group = groups[groupName];
                this.ManageObjects(group.SectionGroups, groupPath + "/", objectToManage, isSaveOperation);
                this.ManageObjects(group.Sections, groupPath + "/", objectToManage, isSaveOperation);
            }
        }

        private void ManageObjects(ConfigurationSectionCollection sections, string parentPath, object objectToManage, bool isSaveOperation)
        {
            // Sections of any other ConfigurationSection type are passed over without error.
            foreach (var section in sections.OfType<IConfigManagementSection>())
            {
                // A section is skipped by SectionName or by its path.
                if (this.sectionMap.IgnoreSections.Contains(section.SectionName) || sectionMap.IgnorePath.Contains(parentPath + ((ConfigurationSection)section).SectionInformation.Name))
                {
                    continue;
                }

                IConfigObjectManagerMapItem mapItem;
                // An entry for the specific SectionName wins over the empty-string catch-all
                // entry.
                if (this.sectionMap.TryGetValue(section.SectionName, out mapItem) || this.sectionMap.TryGetValue(String.Empty, out mapItem))
                {
                    if (isSaveOperation)
                    {
                        // Every action receives the same objectToManage, so each map item must
                        // cast it to the type it expects.
                        mapItem.Saver(objectToManage, section);
                    }
                    else
                    {
                        mapItem.Populator(objectToManage, section);
                    }
                }
            }
        }
    }
}
