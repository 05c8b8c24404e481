/*
 * Masks .xml files by their structure: the document is loaded, attribute values and the text of
 * leaf elements are passed through the context's Replace at every depth, and the tree is saved to
 * the target. Element and attribute names are left unchanged. TagManifest separately marks a file
 * by appending a DeIdentified element.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ScoutUtil.Utils.DataMasking.Parsers
{
    public class XmlParser : ParserBase
    {
        protected override bool acceptFile(string path)
        {
            return path.ToLower().EndsWith(".xml");
        }

        protected override string parse(string sourcePath, string targetPath, DataContext context)
        {
            try
            {
                var xmlObj = XElement.Load(sourcePath);
                ParserXmlElement(xmlObj, context);

                // The tree is already in memory, so deleting first does no harm even when target
                // and source are the same file.
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }
                xmlObj.Save(targetPath);
            }
            catch (System.Exception exception)
            {
                return exception.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Walks the children of the given element recursively: an element with child elements is
        /// descended into, while a leaf has its whole text value replaced.
        /// </summary>
        public static void ParserXmlElement(XElement xmlParesr, DataContext context)
        {
            var xmlEles = xmlParesr.Elements().Select(el => el);
            foreach (var element in xmlEles)
            {
                if (element.HasAttributes)
                {
                    ParseAttribute(element, context);
                }

                if (element.HasElements)
                {
                    ParserXmlElement(element, context);
                }
                else
                {
                    element.SetValue(context.Replace(element.Value));
                }
            }
        }

        public static void ParseAttribute(XElement el, DataContext context)
        {
            var atts = el.Attributes();
            foreach (var att in atts)
            {
                string newValue = context.Replace(att.Value);
                att.SetValue(newValue);
            }
        }

        public static void TagManifest(string sourceFile)
        {
            var xmlObj = XElement.Load(sourceFile);
            // Only the last child is checked, so a repeat call adds no second marker. Last throws
            // when the root has no child elements.
            var endElement = xmlObj.Elements().Last();
            if (endElement.Name != "DeIdentified")
            {
                var iPElement = new XElement("DeIdentified", "True");
                xmlObj.Add(iPElement);
                xmlObj.Save(sourceFile);
            }
        }
    }
}
