using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// XPath helpers for XmlDocument and XmlElement. The XPath is a format string when arguments are given.
    /// </summary>
    public static class XmlNodeExtensions
    {
        /// <summary>
        /// The first element the XPath selects, or null.
        /// </summary>
        public static XmlElement SelectElement(this XmlNode node, string xpath, params object[] args)
        {
            return node.SelectSingleNode(FormatXPath(xpath, args)) as XmlElement;
        }

        public static IEnumerable<XmlElement> SelectElements(this XmlNode node, string xpath, params object[] args)
        {
            return node.SelectNodes(FormatXPath(xpath, args)).OfType<XmlElement>().ToList();
        }

        public static IEnumerable<XmlAttribute> SelectAttributes(this XmlNode node, string xpath, params object[] args)
        {
            return node.SelectNodes(FormatXPath(xpath, args)).OfType<XmlAttribute>().ToList();
        }

        /// <summary>
        /// The text of the first node the XPath selects (an attribute's value, an element's inner text), or null.
        /// </summary>
        public static string SelectText(this XmlNode node, string xpath, params object[] args)
        {
            XmlNode selected = node.SelectSingleNode(FormatXPath(xpath, args));
            return selected == null ? null : selected.InnerText;
        }

        public static bool HasElement(this XmlNode node, string xpath, params object[] args)
        {
            return node.SelectElement(xpath, args) != null;
        }

        /// <summary>
        /// Creates an element in the parent's namespace and appends it as the parent's last child.
        /// </summary>
        public static XmlElement CreateChildElement(this XmlElement parent, string name)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name, parent.NamespaceURI);
            parent.AppendChild(child);
            return child;
        }

        /// <summary>
        /// Appends deep copies of elements that may belong to another document.
        /// </summary>
        public static void AppendForeignChildren(this XmlElement parent, IEnumerable<XmlElement> children)
        {
            foreach (XmlElement child in children)
            {
                parent.AppendChild(parent.OwnerDocument.ImportNode(child, true));
            }
        }

        /// <summary>
        /// Inserts the child at the index among the parent's child nodes; past the last child it is appended.
        /// </summary>
        public static void InsertChildAt(this XmlNode parent, XmlNode child, int index)
        {
            parent.InsertBefore(child, index < parent.ChildNodes.Count ? parent.ChildNodes[index] : null);
        }

        private static string FormatXPath(string xpath, object[] args)
        {
            return args == null || args.Length == 0 ? xpath : string.Format(CultureInfo.InvariantCulture, xpath, args);
        }
    }
}
