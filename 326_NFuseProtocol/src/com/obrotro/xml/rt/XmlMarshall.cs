/*
 * Generic runtime that turns protocol XML into XmlMessage objects and back; a subclass supplies
 * only the root name, the DTD name and the accepted tags. On parse, the bytes are loaded into an
 * XmlDocument, and MessageDispatch picks out elements named in the tag list. GetObjectFromDom then
 * creates the matching "T" class from a static type cache, and UnmarshallMessage and setField copy
 * attributes, text and child elements into it, recursing for nested structures. Marshalling is
 * handed to XmlBuilder. Each instance keeps the parsed message, the document and the last
 * exception between calls, while all instances share the type cache. Any text passed to a tracer
 * is first masked by SanitizeXmlProtocolMessage.
 */
namespace com.obrotro.xml.rt
{	
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Threading.Tasks;
	using System.Reflection;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Obrotro.DeliveryServices.Diagnostics;
	using Obrotro.DeliveryServices.WingImpl.Adaptors;

    public abstract class XmlMarshall
    {
        private static readonly Tracer wingTracer = WingTraceHelper.Tracer;
        private static readonly Tracer wingNetworkTracer = WingTraceHelper.NetworkTracer;

        /// <summary>
        /// Maps a namespace prefix plus a simple type name, such as "AdminProtocol.TDomain", to the
        /// type; the constructor fills it and GetTypeFromCache reads it.
        /// </summary>
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        /// <summary>
        /// Namespace prefixes already scanned, so each prefix's assembly is walked once per
        /// process.
        /// </summary>
        private static readonly HashSet<string> assembliesParsed = new HashSet<string>();
        private static readonly object assemblyLock = new object();

        /// <summary>
        /// Result of the latest dispatch; MessageDataReceived returns this field but does not clear
        /// it before parsing.
        /// </summary>
        private XmlMessage message;
        private bool returnmessage;
        private XmlDocument document;
        /// <summary>
        /// Set when loading or dispatch throws; the parse methods swallow the error, and callers
        /// read it through GetLastParserException.
        /// </summary>
        private Exception lastParserException;
        private readonly string thisPackage;

        /// <summary>
        /// Applied only to text sent to a tracer. Without RegexOptions.Singleline the dot stops at
        /// line breaks, and the greedy .* spans from the first opening tag to the last closing tag
        /// on a line. In the IconData pattern, $1 keeps the opening tag with its attributes, so
        /// &lt;IconData size="32"&gt;AAAA&lt;/IconData&gt; becomes &lt;IconData
        /// size="32"&gt;...&lt;/IconData&gt;.
        /// </summary>
        private static readonly Dictionary<Regex, string> XmlMessageSanitizationReplacements  = 
            new Dictionary<Regex, string>
            {
                { new Regex("<Password(.*)</Password>"), "<Password>******</Password>" },
                { new Regex("<Icon>.*</Icon>"), "<Icon>...</Icon>" },
                { new Regex("<FullIconData>.*</FullIconData>"), "<FullIconData>...</FullIconData>" },
                { new Regex("(<IconData[^>]*>).*</IconData>"), "$1...</IconData>" }
            };

        public int sendVersionMajor;
        public int sendVersionMinor;
        public int receivedVersionMajor;
        public int receivedVersionMinor;

        public abstract string getDTDName();

        public abstract string getDocumentName();

        public abstract string[] getXmlTags();

        /// <summary>
        /// Derives thisPackage from the concrete class, keeping the trailing dot:
        /// AdminProtocol.AdminProtocolMarshaller gives "AdminProtocol.". Every type in the same
        /// assembly whose full name starts with that prefix is cached under the prefix plus its
        /// simple name.
        /// </summary>
        protected XmlMarshall()
        {
            string fullName = GetType().FullName;
            thisPackage = fullName.Substring(0, fullName.LastIndexOf('.') + 1);

            // Ensure all Xml Protocol assemblies have been scanned, and all classes added to cache
            if (assembliesParsed.Contains(thisPackage))
            {
                return;
            }

            // The check is repeated inside the lock so that two threads constructing the first
            // instance scan the assembly only once.
            lock (assemblyLock)
            {
                if (assembliesParsed.Contains(thisPackage))
                {
                    return;
                }

                assembliesParsed.Add(thisPackage);
                Assembly assembly = GetType().Assembly;

                foreach (Type type in assembly.GetTypes())
                {
                    // Types in deeper namespaces and nested classes also match the prefix but are
                    // keyed by simple name alone, so a later type with the same simple name
                    // replaces an earlier one.
                    if (type.FullName.StartsWith(thisPackage))
                    {
                        typeCache[thisPackage + type.Name] = type;
                    }
                }
            }
        }

        /// <summary>
        /// Answers every external-entity request with an empty stream, so a DOCTYPE that points at
        /// the DTD loads nothing from disk or network; ResolveUri returns a fixed URI and
        /// credentials are discarded.
        /// </summary>
        public class EmptyResolver : XmlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                return new MemoryStream();
            }

            public override Uri ResolveUri(Uri baseUri, string relativeUri)
            {
                return new Uri("http://localhost");
            }

            public override System.Net.ICredentials Credentials
            {
                set
                {
                }
            }

        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name; GetObjectFromDom catches it, logs the
        /// error and returns null.
        /// </summary>
        private Type GetTypeFromCache(string className)
        {
            return typeCache[thisPackage + className];
        }

        protected XmlMarshall(int sendVersionMajor, int sendVersionMinor) : this()
        {
            this.sendVersionMajor = sendVersionMajor;
            this.sendVersionMinor = sendVersionMinor;
        }

        /// <summary>
        /// The tracer gets the sanitized copy, while the caller gets the unmasked XML.
        /// </summary>
        public String MarshallMessageUTF8(XmlMessage xmlMessage, Action<string> tracer = null)
        {
            var builder = new XmlBuilder(this, sendVersionMajor, sendVersionMinor);
            var result = builder.MarshallMessageUtf8(xmlMessage);
            if (tracer != null)
            {
                tracer(SanitizeXmlProtocolMessage(result));
            }

            return result;
        }

        public XmlMessage ParseXmlBytes(byte[] buffer, Action<string> tracer = null)
        {
            return MessageDataReceived(buffer, true, tracer);
        }

        public XmlMessage ParseXmlBytesNoProtocolWrapper(byte[] buffer, Action<string> tracer = null)
        {
            return MessageDataReceived(buffer, false, tracer);
        }

        /// <summary>
        /// Buffers the whole stream in 4096-byte reads until Read returns 0, then parses it as
        /// wrapped protocol XML. Only an IOException from reading becomes null; parse errors are
        /// swallowed inside MessageDataReceived instead.
        /// </summary>
        public XmlMessage ParseXmlStream(Stream inStream, Action<string> tracer = null)
        {
            try
            {
                using (var memStream = new MemoryStream())
                {
                    var buffer = new byte[4096];
                    int size;
                    while ((size = inStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memStream.Write(buffer, 0, size);
                    }

                    return MessageDataReceived(memStream.ToArray(), true, tracer);
                }
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ParseXmlStream except that each read is awaited; the parse itself runs
        /// synchronously once the stream ends.
        /// </summary>
        public async Task<XmlMessage> ParseXmlStreamAsync(Stream inStream, Action<string> tracer = null)
        {
            try
            {
                using (var memStream = new MemoryStream())
                {
                    var buffer = new byte[4096];
                    int size;
                    while ((size = await inStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        memStream.Write(buffer, 0, size);
                    }
                    return MessageDataReceived(memStream.ToArray(), true, tracer);

                }
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// The bytes are decoded as UTF-8 only for tracing; XmlTextReader reads the raw bytes and
        /// works out the encoding itself.
        /// </summary>
        private XmlMessage MessageDataReceived(byte[] buffer, bool hasProtocolWrapper, Action<string> tracer)
        {
            if (tracer != null)
            {
                string messageString = Encoding.UTF8.GetString(buffer);
                tracer(SanitizeXmlProtocolMessage(messageString));
            }

            // Set before every parse; MessageDispatch keeps a parsed object only while this is
            // true.
            returnmessage = true;

            try
            {
                using (var bufferStream = new MemoryStream(buffer))
                {
                    var context = new XmlParserContext(null, null, null, XmlSpace.None);
                    // The reader gets EmptyResolver, so any external DTD or entity it asks for
                    // resolves to nothing.
                    var reader = new XmlTextReader(bufferStream, XmlNodeType.Document, context)
                                    {
                                        XmlResolver = new EmptyResolver()
                                    };

                    document = new XmlDocument();
                    document.Load(reader);
                }

                // From DOM to XmlMessage
                MessageDispatch(hasProtocolWrapper);
            }
            catch (Exception ex)
            {
                // Any failure ends up here, from malformed XML to a bad cast inside a message's
                // setField. The caller still gets the message field as it stands, which is null on
                // a fresh instance.
                lastParserException = ex;
            }

            return message;
        }

        /// <summary>
        /// With a wrapper, each top-level element is treated as the root and its children are the
        /// candidate messages. Without one, the top element and its following siblings are the
        /// candidates themselves.
        /// </summary>
        private void MessageDispatch(bool hasProtocolWrapper)
        {
            for (var top = document.FirstChild; top != null; top = top.NextSibling)
            {
                if (top.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                var name = top.Name;
                XmlNode node;
                if (hasProtocolWrapper)
                {
                    if (!name.Equals(getDocumentName(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        wingTracer.WriteError("Xml: Bad message DTD :{0}:", name);
                    }

                    // A root with no children ends the whole dispatch at once, so later top-level
                    // nodes are never visited.
                    node = top.FirstChild;

                    if (node == null)
                    {
                        return;
                    }
                }
                else
                {
                    node = top;
                }

                for (; node != null; node = node.NextSibling)
                {
                    name = node.Name;
                    XmlMessage xMessage = null;

                    string[] allowedXmlTags = getXmlTags();
                    // Matching ignores case, but the class name is built from the list's own
                    // spelling, so the document's casing never reaches the type lookup.
                    var tag = allowedXmlTags.FirstOrDefault(t => name.Equals(t, StringComparison.InvariantCultureIgnoreCase));

                    if (tag != null)
                    {
                        xMessage = GetObjectFromDom(document, node, "T" + tag);
                    }

                    if (xMessage == null || !returnmessage)
                    {
                        continue;
                    }

                    // Each later match replaces the stored message after this error is logged, so
                    // with two matching children the second one is returned.
                    if (message != null)
                    {
                        wingTracer.WriteError("Multiple messages in document, ignored all but first.");
                    }

                    message = xMessage;
                }
            }
        }

        /// <summary>
        /// Fills obj in three passes over node. First it reads matching attributes for UM_ATTRIBUTE
        /// fields, then every UM_CURRENT_ELEMENT_VALUE field from node's first text child, then
        /// each child whose name is a field key. For &lt;Group
        /// name="a"&gt;&lt;GroupName&gt;x&lt;/GroupName&gt;&lt;/Group&gt;, the first pass sets name
        /// and the third builds a TGroupName from the child.
        /// </summary>
        private void UnmarshallMessage(XmlNode doc, XmlNode node, XmlMessage obj)
        {
            var fields = obj.Fields;
            var fieldLookup = obj.FieldLookup;

            // Give priority to attribute setting over Xml element value
            var attributeCollection = node.Attributes;
            if (attributeCollection != null && attributeCollection.Count > 0)
            {
                var count = attributeCollection.Count;
                for (int i = 0; i < count; i++)
                {
                    var attribute = attributeCollection.Item(i);
                    FieldDescriptor field;
                    if (fieldLookup.TryGetValue(attribute.Name, out field) && field.XmlType == XmlType.UM_ATTRIBUTE)
                    {
                        setField(doc, attribute, obj, field);
                    }
                }
            }

            foreach (var field in fields)
            {
                switch (field.XmlType)
                {
                    case XmlType.UM_CURRENT_ELEMENT_VALUE:
                        setField(doc, node, obj, field);
                        break;
                }
            }

            for (var child = node.FirstChild; child != null; child = child.NextSibling)
            {
                FieldDescriptor field;
                // Text and comment nodes carry names such as #text that no descriptor uses, so
                // only element children named like a field get through.
                if (!fieldLookup.TryGetValue(child.Name, out field))
                {
                    continue;
                }
                setField(doc, child, obj, field);
            }
        }

        /// <summary>
        /// className is "T" plus an element or tag name, resolved against this subclass's namespace
        /// prefix. The object is built with its public parameterless constructor, and the node is
        /// then unmarshalled into it.
        /// </summary>
        private XmlMessage GetObjectFromDom(XmlNode doc, XmlNode node, String className)
        {

            XmlMessage obj;
            try
            {
                obj = (XmlMessage) Activator.CreateInstance(GetTypeFromCache(className), false);
            }
            catch (Exception ex)
            {
                wingTracer.WriteError("Could not load class '{0}'\r\n{1}", className, ex);
                return null;
            }

            UnmarshallMessage(doc, node, obj);
            return obj;
        }

        /// <summary>
        /// Takes a string from wherever field.XmlType says, converts it according to
        /// field.FieldType and hands it to the message. A missing attribute, element name, text
        /// child or element child returns without calling the message, leaving the field unchanged;
        /// only UM_TEXT_VALUE substitutes "".
        /// </summary>
        private void setField(XmlNode doc, XmlNode node, XmlMessage obj, FieldDescriptor field)
        {
            string value;
            switch (field.XmlType)
            {
                case XmlType.UM_ATTRIBUTE:
                    {
                        if (node == null)
                        {
                            return;
                        }
                        value = node.Value;
                        break;
                    }
                case XmlType.UM_CURRENT_ELEMENT_NAME:
                    {
                        if (node == null)
                        {
                            return;
                        }
                        value = node.Name;
                        break;
                    }
                case XmlType.UM_CURRENT_ELEMENT_VALUE:
                    {
                        XmlNode child = getChildNode(node, XmlNodeType.Text);
                        if (child == null)
                        {
                            return;
                        }
                        value = child.Value;
                        break;
                    }
                case XmlType.UM_ELEMENT_NAME:
                    {
                        XmlNode child = getChildNode(node, XmlNodeType.Element);
                        if (child == null)
                        {
                            return;
                        }
                        value = child.Name;
                        break;
                    }
                case XmlType.UM_TEXT_VALUE:
                {
                    XmlNode child = getChildNode(node, XmlNodeType.Text);
                    value = child == null ? "" : child.Value;
                    break;
                }
                default:
                    return;
            }

            // Array kinds pass one value per call, so repeated elements reach the message as
            // repeated setField calls; kinds not listed are ignored.
            switch (field.FieldType)
            {
                case FieldType.UM_STRING:
                case FieldType.UM_ARRAY_STRING:
                    obj.setField(field.XmlTag, (object)value);
                    break;

                case FieldType.UM_BOOL:
                    obj.setField(field.XmlTag, ParseBoolString(value));
                    break;

                case FieldType.UM_INT:
                case FieldType.UM_ARRAY_INT:
                    obj.setField(field.XmlTag, ParseInt(value));
                    break;

                case FieldType.UM_STRUCT:
                case FieldType.UM_ARRAY_STRUCT:
                    // Recurses: the value is the element name taken through
                    // UM_CURRENT_ELEMENT_NAME, so a <GroupName> child becomes a TGroupName parsed
                    // from that same child node. If the class can't be created, null is passed on.
                    obj.setField(field.XmlTag, (object)GetObjectFromDom(doc, node, "T" + value));
                    break;
            }
        }

        /// <summary>
        /// Null, non-numeric and out-of-range text all become 0: "42" gives 42, while "4x" and
        /// "99999999999" give 0.
        /// </summary>
        private static int ParseInt(string str)
        {
            int result;
            return str == null || !int.TryParse(str, out result) ? 0 : result;
        }

        /// <summary>
        /// Only "true" in any letter case counts as true; "1", "yes" and null are false.
        /// </summary>
        private static bool ParseBoolString(string str)
        {
            return str != null && str.ToLower() == "true";
        }

        public Exception GetLastParserException()
        {
            return lastParserException;
        }

        /// <summary>
        /// Returns the first direct child of the given node type, not a deeper descendant, or null
        /// if there is none.
        /// </summary>
        private static XmlNode getChildNode(XmlNode node, XmlNodeType type)
        {
            for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                if (child.NodeType == type)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs every pattern in turn over the text. If any replacement throws, the error is logged
        /// and the tracer receives an empty string rather than the raw message.
        /// </summary>
        private static string SanitizeXmlProtocolMessage(string rawXmlMessage)
        {
            try
            {
                string result = rawXmlMessage;
                foreach (KeyValuePair<Regex, string> replacementPair in XmlMessageSanitizationReplacements)
                {
                    Regex sanitizationRegex = replacementPair.Key;
                    string replacement = replacementPair.Value;
                    result = sanitizationRegex.Replace(result, replacement);
                }

                return result;
            } 
            catch (Exception e)
            {
                wingNetworkTracer.WriteError("Failed to sanitixe xml protocol message: {0}", e); 
            }

            return string.Empty;
        }
    }
}
