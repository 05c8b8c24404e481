using System;
using System.Collections.Generic;
using System.Xml;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    /// <summary>
    /// Container class for the coordinates of an XML node
    /// </summary>
    [Serializable]
    public class NodeLocation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeLocation"/> class.
        /// </summary>
        public NodeLocation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeLocation"/> class.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="position">The position.</param>
        public NodeLocation(int line, int position)
        {
            Line = line;
            Position = position;
        }

        /// <summary>
        /// Gets or sets the line.
        /// </summary>
        /// <value>
        /// The line.
        /// </value>
        public int Line { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int Position { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format(@"NodeLocation: Line: {0}, Position: {1}", Line, Position);
        }
    }

    /// <summary>
    /// Extends the <see cref="XmlDocument"/> to track the line/position of each element added into the document.
    /// Entries are not removed when the nodes are removed from the XML doc.
    /// </summary>
    public class XmlDocumentWithLineInfo : XmlDocument
    {
        /// <summary>
        /// Map for the nodes and their respective line/positions in the XML file.
        /// </summary>
        private readonly Dictionary<XmlNode, NodeLocation> nodeLines;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Xml.XmlDocument"/> class.
        /// </summary>
        public XmlDocumentWithLineInfo()
        {
            nodeLines = new Dictionary<XmlNode, NodeLocation>();
        }

        /// <summary>
        /// Loads the XML document from the specified <see cref="T:System.Xml.XmlReader"/>.
        /// </summary>
        /// <param name="xmlReader">The XmlReader used to feed the XML data into the document.</param>
        public override void Load(XmlReader xmlReader)
        {
            // Line numbers are recorded only for an XmlTextReader that has line info. With any
            // other reader, GetNodeLocation returns null for every node.
            var xmlTextReader = xmlReader as XmlTextReader;
            if (xmlTextReader != null && xmlTextReader.HasLineInfo())
            {
                // On every node insertion on the document, capture the current line and position in the reader, and associate
                // it with the node being added. Later while processing for the XmlElements, the line information for the
                // corresponding XmlElement can be obtained from this map.
                XmlNodeChangedEventHandler nodeInsertHandler = (sender, evt) => nodeLines.Add(evt.Node, new NodeLocation(xmlTextReader.LineNumber, xmlTextReader.LinePosition));

                // The handler is attached only for the duration of the load. Nodes added later by
                // the modifier get no entry, and their lookup returns null.
                NodeInserted += nodeInsertHandler;
                try
                {
                    base.Load(xmlTextReader);
                }
                finally
                {
                    // Without this detach, later edits would keep adding entries to the map, and
                    // re-inserting a node would make Dictionary.Add throw.
                    NodeInserted -= nodeInsertHandler;
                }
            }
            else
            {
                base.Load(xmlReader);
            }
        }

        /// <summary>
        /// Checks whether the line info storage map contains the specified XmlNode and gives its location.
        /// If not found, then return a <code>null</code>.
        /// </summary>
        /// <param name="xmlNode">The XmlNode whose location is needed.</param>
        /// <returns>The location of the specified XmlNode in the document, if it exists, else <code>null</code>.</returns>
        public NodeLocation GetNodeLocation(XmlNode xmlNode)
        {
            NodeLocation location;
            // Entries are keyed by node reference. A node moved or removed keeps its original
            // location, and a clone has none.
            return this.nodeLines.TryGetValue(xmlNode, out location) ? location : null;
        }
    }

    /// <summary>
    /// <see cref="XmlNode"/> extension to access the line information object.
    /// </summary>
    public static class XmlDocumentWithLineInfoExtensions
    {
        /// <summary>
        /// Returns the location of the specified xml node in the XmlDocument.
        /// </summary>
        /// <param name="xmlNode">The xml node whose location is needed.</param>
        /// <returns>
        /// The location of the specified xml node in the XmlDocument, if present, otherwise <code>null</code>.
        /// </returns>
        public static NodeLocation GetNodeLocation(this XmlNode xmlNode)
        {
            var xmlDoc = xmlNode.OwnerDocument as XmlDocumentWithLineInfo;
            // Works on any XmlNode. Nodes in a plain XmlDocument, or with no owner, yield null, so
            // callers must tolerate a missing location.
            return xmlDoc == null ? null : xmlDoc.GetNodeLocation(xmlNode);
        }
    }
}
