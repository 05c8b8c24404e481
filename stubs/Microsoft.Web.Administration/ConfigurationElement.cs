// Stand-in for Microsoft.Web.Administration's configuration API (IIS): elements, sections and
// collections of applicationHost.config or a web.config, read and written as plain XML attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        // Finds the XML element; with create true it adds the missing element and its parents first.
        private readonly Func<bool, XElement> locate;

        internal ConfigurationElement(XElement element) : this(create => element)
        {
        }

        internal ConfigurationElement(Func<bool, XElement> locate)
        {
            this.locate = locate;
        }

        internal XElement Element => locate(true);

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        /// <summary>
        /// The attribute's text, or null where it is not set (no schema defaults here).
        /// </summary>
        public object GetAttributeValue(string attributeName)
        {
            return (string)locate(false)?.Attribute(attributeName);
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            string text;
            if (value is bool)
            {
                text = (bool)value ? "true" : "false";
            }
            else
            {
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            locate(true).SetAttributeValue(attributeName, text);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(create => Child(locate(create), collectionName, create));
        }

        internal ConfigurationElement GetChild(string name)
        {
            return new ConfigurationElement(create => Child(locate(create), name, create));
        }

        internal T Get<T>(string attributeName, T defaultValue, Func<string, T> parse)
        {
            var text = (string)GetAttributeValue(attributeName);
            return text == null ? defaultValue : parse(text);
        }

        internal static TEnum ParseEnum<TEnum>(string text)
        {
            return (TEnum)Enum.Parse(typeof(TEnum), text, true);
        }

        internal static XElement Child(XElement parent, string name, bool create)
        {
            var child = parent?.Element(name);
            if (child == null && create)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        private readonly Func<bool, XElement> locate;

        internal ConfigurationSection(Func<bool, XElement> locate) : base(locate)
        {
            this.locate = locate;
        }

        /// <summary>
        /// Drops what this level sets, so the parent level's values apply.
        /// </summary>
        public void RevertToParent()
        {
            locate(false)?.Remove();
        }
    }

    /// <summary>
    /// An add/remove/clear list such as defaultDocument/files; enumerates the "add" entries.
    /// </summary>
    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        private readonly Func<bool, XElement> locate;

        internal ConfigurationElementCollection(Func<bool, XElement> locate) : base(locate)
        {
            this.locate = locate;
        }

        public int Count => this.Count();

        /// <summary>
        /// Removes the entries of this level and writes a clear, which hides inherited entries too.
        /// </summary>
        public void Clear()
        {
            var element = locate(true);
            element.RemoveNodes();
            element.Add(new XElement("clear"));
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(new XElement(elementTagName));
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            locate(true).Add(element.Element);
            return element;
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            var element = locate(false);
            var entries = element == null ? Enumerable.Empty<XElement>() : element.Elements().Where(e => e.Name != "clear" && e.Name != "remove");
            return entries.Select(e => new ConfigurationElement(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One configuration file: sections at its root or in a location element ("Site/App").
    /// </summary>
    public class Configuration
    {
        private readonly XElement root;

        internal Configuration(XElement root)
        {
            this.root = root;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, null);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            return new ConfigurationSection(create =>
            {
                var element = string.IsNullOrEmpty(locationPath) ? root : Location(locationPath, create);
                foreach (var name in sectionPath.Split('/'))
                {
                    element = ConfigurationElement.Child(element, name, create);
                }
                return element;
            });
        }

        public string[] GetLocationPaths()
        {
            return root.Elements("location").Select(location => (string)location.Attribute("path"))
                .Where(path => path != null).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public void RemoveLocationPath(string locationPath)
        {
            Locations(locationPath).Remove();
        }

        private IEnumerable<XElement> Locations(string locationPath)
        {
            return root.Elements("location").Where(location =>
                string.Equals((string)location.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private XElement Location(string locationPath, bool create)
        {
            var location = Locations(locationPath).FirstOrDefault();
            if (location == null && create)
            {
                location = new XElement("location", new XAttribute("path", locationPath));
                root.Add(location);
            }
            return location;
        }
    }
}
