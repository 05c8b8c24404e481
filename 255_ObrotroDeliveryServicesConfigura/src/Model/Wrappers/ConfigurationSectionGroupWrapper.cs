/*
 * Wraps a ConfigurationSectionGroup whose children are its nested section groups followed by its
 * sections. Groups are named by Name and sections by SectionInformation.Name, and each is wrapped
 * through ItemWrapperFactory. Lookups compare names case-insensitively and search groups before
 * sections, so a group hides a section of the same name. Every mutation, including setting and
 * clearing PS properties, throws NotSupportedException.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationSectionGroupWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationSectionGroupWrapper(ConfigurationSectionGroup configurationSectionGroup, string name)
            : base(name)
        {
            ConfigurationSectionGroup = configurationSectionGroup;
        }

        public ConfigurationSectionGroup ConfigurationSectionGroup
        {
            get;
            private set;
        }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            throw new NotSupportedException("Can not remove from Configuration Element Collection");
        }

        public bool HasChildItems()
        {
            // True when the group holds at least one nested group or at least one section.
            return ConfigurationSectionGroup.SectionGroups.Count > 0 ||
            ConfigurationSectionGroup.Sections.Count > 0;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddNewItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        public IItemWrapper GetChildObject(string name)
        {
            // Groups are searched before sections, and the first case-insensitive match is
            // returned.
            var coll1 = ConfigurationSectionGroup.SectionGroups;
            foreach (ConfigurationSectionGroup section in coll1)
            {
                if (section.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return ItemWrapperFactory.Create(section, section.Name);
                }
            }
            var coll2 = ConfigurationSectionGroup.Sections;
            //add sections.
            foreach (ConfigurationSection section in coll2)
            {
                if (section.SectionInformation.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return ItemWrapperFactory.Create(section, section.SectionInformation.Name);
                }
            }

            return null;
        }

        public override object GetItem()
        {
            return ConfigurationSectionGroup;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        #endregion
        /// <summary>
        /// Accepts section-group and section types. GetChildren is overridden below, so this rule
        /// matters only for the base class's PS property filtering.
        /// </summary>
        protected override bool IsChildItem(System.Reflection.PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationSectionGroup)))
            {
                return true;
            }
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationSection)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Replaces the base reflection walk, so children come from the group's own collections and
        /// need no ConfigurationPropertyAttribute. Groups are listed before sections.
        /// </summary>
        public override List<IItemWrapper> GetChildren()
        {
            List<IItemWrapper> ret = new List<IItemWrapper>();
            var coll1 = ConfigurationSectionGroup.SectionGroups;
            foreach (ConfigurationSectionGroup section in coll1)
            {
                ret.Add(ItemWrapperFactory.Create(section, section.Name));
            }
            var coll2 = ConfigurationSectionGroup.Sections;
            //add sections.
            foreach (ConfigurationSection section in coll2)
            {
                ret.Add(ItemWrapperFactory.Create(section, section.SectionInformation.Name));
            }
            return ret;
        }

        /// <summary>
        /// Blocks the base reflective write, so no property of the group can be set through this
        /// wrapper. Reading through GetPSProperty still works.
        /// </summary>
        public override void SetPSProperty(string propertyName, object propertyValue)
        {
            throw new NotSupportedException();
        }
        public override void ClearPSProperty(string propertyName)
        {
            throw new NotSupportedException();
        }
    }
}
