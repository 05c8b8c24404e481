/*
 * Applies edit instructions read from one XML document to another XML document in place, and when
 * given file paths, loads both files and writes the edited source back over its own path. The
 * two-document Process walks the instruction root's children in order and sends each one, by local
 * name, to a handler that adds or removes an element, sets or removes an attribute, or sets the
 * declaration encoding. Each edit changes the source tree before the next one runs. Every handler
 * first checks its attributes through GetAttributes, then resolves its targets with XPath against
 * the source document, and reports bad input as an XmlModifierException carrying the instruction
 * element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public class XmlModifier
    {
        /// <summary>
        /// Instruction element local names recognised by Process; the switch matches them
        /// case-sensitively, so for example "AddElement" falls to the default branch and throws.
        /// </summary>
        public const string AddElement = "addElement";
        public const string RemoveElement = "removeElement";
        public const string SetAttribute = "setAttribute";
        public const string RemoveAttribute = "removeAttribute";
        public const string SetDeclaration = "setDeclaration";

        /// <summary>
        /// Both paths are checked only for null or empty; a bad path shows up later as a load
        /// failure. If any instruction throws, control never reaches the save, so the file on disk
        /// stays as it was.
        /// </summary>
        public static void Process(string sourceXmlFilePath, string instructionXmlFilePath)
        {
            if (string.IsNullOrEmpty(sourceXmlFilePath))
            {
                throw new ArgumentOutOfRangeException(@"sourceXmlFilePath");
            }

            if (string.IsNullOrEmpty(instructionXmlFilePath))
            {
                throw new ArgumentOutOfRangeException(@"instructionXmlFilePath");
            }

            Trace.WriteLine("XmlModifier.Process: sourceXmlFilePath:" + sourceXmlFilePath);
            Trace.WriteLine("XmlModifier.Process: instructionXmlFilePath:" + instructionXmlFilePath);
                        
            // Both files load before any edit runs, so a malformed instruction file fails before
            // the source is touched.
            var sourceNode = GetXmlDocument(sourceXmlFilePath);
            var instructionNode = GetXmlDocument(instructionXmlFilePath);

            Process(sourceNode, instructionNode);

            // The result goes back to the source path, overwriting the original file.
            SaveXmlDocument(sourceNode, sourceXmlFilePath);
        }

        /// <summary>
        /// Edits happen in memory on sourceXml. When an instruction fails, the edits made by
        /// earlier instructions stay in the tree; nothing is rolled back.
        /// </summary>
        public static void Process(XmlDocument sourceXml, XmlDocument instructionXml)
        {
            if (sourceXml == null)
            {
                throw new ArgumentNullException("sourceXml");
            }
            if (instructionXml == null)
            {
                throw new ArgumentNullException("instructionXml");
            }

            var sourceRoot = sourceXml.DocumentElement;
            var instructionRoot = instructionXml.DocumentElement;

            // An instruction document with no root element is a no-op.
            if (instructionRoot != null)
            {
                // Instructions run in document order, so a later instruction can target an element
                // that an earlier addElement or ensurexpath created.
                foreach (XmlNode childNode in instructionRoot.ChildNodes)
                {
                    // ignore any comments
                    if (!XmlNodeType.Comment.Equals(childNode.NodeType))
                    {
                        // LocalName ignores any prefix, so "m:addElement" dispatches like
                        // "addElement". A text node has the local name "#text" and lands in the
                        // default branch, which throws.
                        switch (childNode.LocalName)
                        {
                            case AddElement:
                                DoAddElement(sourceRoot, childNode);
                                break;
                            case RemoveElement:
                                DoRemoveElement(sourceRoot, childNode);
                                break;
                            case SetAttribute:
                                DoSetAttribute(sourceRoot, childNode);
                                break;
                            case RemoveAttribute:
                                DoRemoveAttribute(sourceRoot, childNode);
                                break;
                            case SetDeclaration:
                                DoSetDeclaration(sourceRoot, childNode);
                                break;
                            default:
                                var unknownExcep = new XmlModifierException(XmlModifierError.UnrecognisedElementErrorKey) { Element = childNode };
                                throw unknownExcep;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The encoding attribute must be present but may be empty. An empty value clears the
        /// encoding on an existing declaration. When the document has no declaration, an empty
        /// value leaves it without one.
        /// </summary>
        private static void DoSetDeclaration(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var attributes = GetAttributes(instructionNode, new List<IXmlModifierAttribute>
                                               {
                                                    XmlModifierAttributes.EncodingAttributeProperties
                                               });

            var encodingAttribute = (XmlAttribute)attributes[XmlModifierAttributes.EncodingAttributeName];

            var encodingValue = encodingAttribute == null ? string.Empty : encodingAttribute.Value;

            var ownerDocument = sourceRoot.OwnerDocument;
            // Only the document's own children are searched, because a declaration can only appear
            // at the top level.
            var declarationNode = ownerDocument.ChildNodes.Cast<XmlNode>().OfType<XmlDeclaration>().FirstOrDefault();
            if (declarationNode == null)
            {
                //if no declaration node present and no encoding present
                if (string.IsNullOrEmpty(encodingValue))
                {
                    return;
                }
                // A new declaration gets version 1.0. It is prepended because a declaration must
                // come before the root element.
                declarationNode = ownerDocument.CreateXmlDeclaration("1.0", null, null);
                ownerDocument.PrependChild(declarationNode);

            }
            declarationNode.Encoding = encodingValue;
        }

        /// <summary>
        /// Removes one named attribute from the first element matched by xpath. If the attribute is
        /// already absent, nothing changes and no error is raised.
        /// </summary>
        private static void DoRemoveAttribute(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var attributes = GetAttributes(instructionNode, new List<IXmlModifierAttribute>
                                               {
                                                   XmlModifierAttributes.XpathAttributeProperties, 
                                                   XmlModifierAttributes.NameAttributeProperties, 
                                                   XmlModifierAttributes.MissingAttributeProperties
                                               });
            var xpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.XpathAttributeName];
            var nameAttribute = (XmlAttribute)attributes[XmlModifierAttributes.NameAttributeName];
            var missingAttribute = (XmlAttribute)attributes[XmlModifierAttributes.MissingAttributeName];
            // SelectSingleNode returns the first match in document order; any further matches are
            // left alone.
            var node = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);
            string missingAction;
            try
            {
                // missing reuses the collision value set. Only "ignore" changes the outcome;
                // "error", "overwrite" and "append" all lead to the no-element error below. An
                // absent attribute counts as "error".
                missingAction = GetCollisionValue(missingAttribute);
            }
            catch (XmlModifierException ex)
            {
                // GetCollisionValue has no access to the instruction node, so the element is
                // attached here and the exception is rethrown with its stack intact.
                ex.Element = instructionNode;
                throw;
            }

            // A match that is an attribute or text node is treated the same as no match.
            if (node == null || node.NodeType != XmlNodeType.Element)
            {
                if (missingAction.ToLower() == XmlModifierAttributes.IgnoreCollisionValue)
                {
                    //do nothing, we're just ignoring missing nodes.
                    return;
                }
                var noElementException = new XmlModifierException(XmlModifierError.NoElementIdentifiedErrorKey) { Element = instructionNode, Attribute = xpathAttribute };
                throw noElementException;
            }
            // This check runs only after a target is found, so an ignored missing target skips it.
            if (instructionNode.ChildNodes.Count != 0)
            {
                var childNodeNotExpectedException = new XmlModifierException(XmlModifierError.InstructionContainsChildElementsErrorKey) { Element = instructionNode, Attribute = xpathAttribute };
                throw childNodeNotExpectedException;
            }
            // The lookup uses the attribute's qualified name, so a prefixed name needs its prefix
            // to match.
            var destinationAttribute = node.Attributes[nameAttribute.Value];
            if (destinationAttribute != null)
            {
                node.Attributes.Remove(destinationAttribute);
            }
        }

        /// <summary>
        /// Sets an attribute on the first element matched by xpath, or on every match when
        /// processall is true. With ensurexpath true, the path is created first if it does not
        /// exist.
        /// </summary>
        private static void DoSetAttribute(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var attributes = GetAttributes(instructionNode, new List<IXmlModifierAttribute>
                                               {
                                                   XmlModifierAttributes.XpathAttributeProperties, 
                                                   XmlModifierAttributes.NameAttributeProperties, 
                                                   XmlModifierAttributes.ValueAttributeProperties,
                                                   XmlModifierAttributes.EnsureXpathProperties,
                                                   XmlModifierAttributes.ProcessAllProperties
                                               });
            var xpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.XpathAttributeName];            
            var ensureXpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.EnsurexpathAttributeName];
            var nameAttribute = (XmlAttribute)attributes[XmlModifierAttributes.NameAttributeName];
            var valueAttribute = (XmlAttribute)attributes[XmlModifierAttributes.ValueAttributeName];
            var processAllAttribute = (XmlAttribute)attributes[XmlModifierAttributes.ProcessAllAttributeName];

            if (ensureXpathAttribute != null)
            {
                bool ensureXpath;
                // bool.TryParse accepts "true" or "false" in any letter case. Any other text is
                // rejected, rather than being read as false.
                if (bool.TryParse(ensureXpathAttribute.Value, out ensureXpath))
                {
                    if (ensureXpath)
                    {
                        try
                        {
                            // This runs before processall is validated, so elements it creates
                            // stay in the tree even if a later check throws.
                            EnsureXPath(sourceRoot, xpathAttribute.Value);
                        }
                        catch (XmlModifierException ex)
                        {
                            ex.Element = instructionNode;
                            throw;
                        }
                    }
                }
                else
                {
                    throw new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Attribute = ensureXpathAttribute, Element = instructionNode };
                }
            }

            bool processAll = false;
            // processall stays false when the attribute is absent.
            if (processAllAttribute != null && !bool.TryParse(processAllAttribute.Value, out processAll))
            {
                throw new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Attribute = processAllAttribute, Element = instructionNode };
            }

            var nodeList = sourceRoot.OwnerDocument.SelectNodes(xpathAttribute.Value).OfType<XmlNode>().ToList();
            // Any non-element match fails the whole instruction, even when other matches are
            // elements. An empty result is an error only without processall. For example, with
            // processall="true" and zero matches, no error is raised and nothing changes.
            if (nodeList.Any(node => node.NodeType != XmlNodeType.Element)
                || (!processAll && !nodeList.Any()))
            {
                throw new XmlModifierException(XmlModifierError.NoElementIdentifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
            }
            if (instructionNode.ChildNodes.Count != 0)
            {
                throw new XmlModifierException(XmlModifierError.InstructionContainsChildElementsErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
            }
            var xmlDoc = sourceRoot.OwnerDocument;
            // For example, with xpath "//add" matching three elements, processall="true" sets the
            // attribute on all three; otherwise only the first is changed.
            var nodes = processAll ? nodeList : nodeList.Take(1);

            foreach (var node in nodes)
            {
                SetAttributeValue(xmlDoc, instructionNode, node, nameAttribute, valueAttribute);
            }
        }

        /// <summary>
        /// Creates the attribute when the element lacks it, then assigns the value. A name that
        /// CreateAttribute rejects is reported against the name attribute; an ArgumentException
        /// during the set is reported against the value attribute.
        /// </summary>
        private static void SetAttributeValue(XmlDocument ownerDocument, XmlNode instructionNode, XmlNode sourceNode, XmlAttribute nameAttr, XmlAttribute valueAttr)
        {
            var destinationAttribute = sourceNode.Attributes[nameAttr.Value];
            try
            {
                if (destinationAttribute == null)
                {
                    try
                    {
                        destinationAttribute = ownerDocument.CreateAttribute(nameAttr.Value);
                    }
                    catch (XmlException ex)
                    {
                        throw new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey, ex) { Attribute = nameAttr, Element = instructionNode };
                    }
                    // A new attribute is appended after the element's existing attributes.
                    sourceNode.Attributes.Append(destinationAttribute);
                }
                destinationAttribute.Value = valueAttr.Value;
            }
            catch (ArgumentException argEx)
            {
                throw new XmlModifierException(XmlModifierError.UnableToSetAttributeErrorKey, argEx) { Attribute = valueAttr, Element = instructionNode };
            }
        }

        /// <summary>
        /// Removes the first element matched by xpath. Unlike removeAttribute, it has no missing
        /// option: an empty match silently does nothing, while a non-element match throws.
        /// </summary>
        private static void DoRemoveElement(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var attributes = GetAttributes(instructionNode, new List<IXmlModifierAttribute>
                                               {
                                                   XmlModifierAttributes.XpathAttributeProperties
                                               });
            var xpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.XpathAttributeName];
            // The child-element check comes before the lookup, so it applies even when nothing
            // matches.
            if (instructionNode.ChildNodes.Count != 0)
            {
                var childNodesNotExpectedException = new XmlModifierException(XmlModifierError.InstructionContainsChildElementsErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                throw childNodesNotExpectedException;
            }
            var node = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);
            if (node != null)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    try
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                    catch (ArgumentException argEx)
                    {
                        // The failure is reported with the UnableToRemoveAttributeErrorKey key.
                        var excep = new XmlModifierException(XmlModifierError.UnableToRemoveAttributeErrorKey, argEx) { Attribute = xpathAttribute, Element = instructionNode };
                        throw excep;
                    }
                }
                else
                {
                    var noElementException = new XmlModifierException(XmlModifierError.NoElementIdentifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                        throw noElementException;
                }
            }
        }

        /// <summary>
        /// Adds the single child element of the instruction under the first element matched by
        /// xpath. A same-named sibling already present, or one with the same key attribute value,
        /// triggers the collision rule. before or after controls where the new element is placed.
        /// </summary>
        private static void DoAddElement(XmlNode sourceRoot, XmlNode instructionNode)
        {
            // the xpath indicates where a new child element will be added. If there is already an <xpath>/<name of content element>, then the result will depend on the 'collision' attribute's value.
            var attributes = GetAttributes(instructionNode, new List<IXmlModifierAttribute>
                                               {
                                                   XmlModifierAttributes.XpathAttributeProperties, 
                                                   XmlModifierAttributes.CollisionAttributeProperties, 
                                                   XmlModifierAttributes.KeyAttributeProperties, 
                                                   XmlModifierAttributes.EnsureXpathProperties,
                                                   XmlModifierAttributes.BeforeAttributeProperties,
                                                   XmlModifierAttributes.AfterAttributeProperties
                                               });
            var xpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.XpathAttributeName];
            var keyAttribute = (XmlAttribute)attributes[XmlModifierAttributes.KeyAttributeName];
            var collisionAttribute = (XmlAttribute)attributes[XmlModifierAttributes.CollisionAttributeName];
            var ensureXpathAttribute = (XmlAttribute)attributes[XmlModifierAttributes.EnsurexpathAttributeName];
            var beforeAttribute = (XmlAttribute)attributes[XmlModifierAttributes.BeforeAttributeName];
            var afterAttribute = (XmlAttribute)attributes[XmlModifierAttributes.AfterAttributeName];

            if (beforeAttribute != null && afterAttribute != null)
            {
                // Only one placement can apply, so giving both before and after is rejected before
                // anything is changed.
                throw new XmlModifierException(XmlModifierError.BeforeAndAfterSpecifiedErrorKey)
                          {
                              Attribute = xpathAttribute,
                              Element = instructionNode
                          };
            }

            string collisionAction;
            try
            {
                collisionAction = GetCollisionValue(collisionAttribute);
            }
            catch (XmlModifierException ex)
            {
                ex.Element = instructionNode;
                throw;
            }
            // A key declares that the element must be unique, so "append", which would add a
            // duplicate, cannot be combined with it.
            if (keyAttribute != null && collisionAction.Equals(XmlModifierAttributes.AppendCollisionValue, StringComparison.InvariantCultureIgnoreCase))
            {
                var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Attribute = collisionAttribute, Element = instructionNode };
                throw invalidValueException;
            }

            if (ensureXpathAttribute != null)
            {
                bool ensureXpath;
                if (bool.TryParse(ensureXpathAttribute.Value, out ensureXpath))
                {
                    if (ensureXpath)
                    {
                        try
                        {
                            EnsureXPath(sourceRoot, xpathAttribute.Value);
                        }
                        catch(XmlModifierException ex)
                        {
                            ex.Element = instructionNode;
                            throw;
                        }
                    }
                }
                else
                {
                    var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Attribute = ensureXpathAttribute, Element = instructionNode };
                    throw invalidValueException;
                }
            }

            // When ensurexpath is true this lookup should find the path just created. Without it,
            // a missing parent is an error.
            var parentNode = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);
            if (parentNode == null || parentNode.NodeType != XmlNodeType.Element)
            {
                var noElementException = new XmlModifierException(XmlModifierError.NoElementIdentifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                throw noElementException;
            }

            // Returns the instruction's only child element. Text and comments around it are
            // ignored, and a second child element throws.
            var contentNode = CheckAndGetFirstElement(instructionNode);

            // the xpath indicates where a new child element will be added. If there is already an <xpath>/<name of content element>,
            // then the result will depend on the 'collision' attribute's value.
            string nodeXpath;
            if (keyAttribute != null)
            {
                // the key attribute indicates that there is supposed to be one single instance of a given element in container
                // at 'xpath' and that the value of 'key' is the name of the attribute that determines uniqueness
                var valueAttr = contentNode.Attributes != null ? contentNode.Attributes[keyAttribute.Value] : null;
                if (valueAttr != null)
                {
                    // XPath 1.0 literals have no escapes, so a value containing an apostrophe is
                    // wrapped in double quotes instead. For example, O'Neil yields
                    // [@name="O'Neil"].
                    if (valueAttr.Value.Contains("'"))
                    {
                        nodeXpath = string.Format("*[local-name()='{0}'][@{1}=\"{2}\"]", contentNode.LocalName, keyAttribute.Value, valueAttr.Value);
                    }
                    else
                    {
                        nodeXpath = string.Format("*[local-name()='{0}'][@{1}='{2}']", contentNode.LocalName, keyAttribute.Value, valueAttr.Value);
                    }
                }
                else
                {
                    var noSuchAttributeExcep = new XmlModifierException(XmlModifierError.NoSuchAttributeErrorKey) { Attribute = keyAttribute, Element = instructionNode };
                    throw noSuchAttributeExcep;
                }
            }
            else
            {
                // assume the content has no key and that "xpath" . <name of element> must be unique
                nodeXpath = string.Format("*[local-name()='{0}']", contentNode.LocalName);
            }

            XmlNode existingContentNode;
            try
            {
                existingContentNode = parentNode.SelectSingleNode(nodeXpath);
            }
            catch (XPathException xPathEx)
            {
                // A generated expression that fails to evaluate is reported with the expression
                // itself as the attribute value.
                var excep = new XmlModifierException(XmlModifierError.NoElementIdentifiedErrorKey, xPathEx) { AttributeName = XmlModifierAttributes.XpathAttributeName, AttributeValue = nodeXpath, Element = instructionNode };
                throw excep;
            }

            if (existingContentNode != null)
            {
                // GetCollisionValue limits the value to these four cases. "append" breaks out of
                // the switch and falls through to add a second element next to the existing one.
                switch (collisionAction)
                {
                    case XmlModifierAttributes.AppendCollisionValue:
                        break;
                    case XmlModifierAttributes.OverwriteCollisionValue:
                        try
                        {
                            // Overwrite replaces the existing element's attributes and inner
                            // content in place, keeping its position among its siblings.
                            SetElementContent(existingContentNode, contentNode);
                        }
                        catch (Exception ex)
                        {
                            var excep = new XmlModifierException(XmlModifierError.UnableToAddElementErrorKey, ex) { Attribute = xpathAttribute, Element = instructionNode };
                            throw excep;
                        }
                        return;
                    case XmlModifierAttributes.IgnoreCollisionValue:
                        return;
                    case XmlModifierAttributes.ErrorCollisionValue:
                        var productSpecificCollisionException = new XmlModifierException(XmlModifierError.ElementAlreadyExistsErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                        throw productSpecificCollisionException;
                }
            }

            try
            {
                // The new element is built from a copy of the instruction content, so the node
                // lives in the source document.
                var newNode = CreateNewElement(parentNode, contentNode);
                if (beforeAttribute != null)
                {
                    // before and after are evaluated relative to the parent node, so "add[1]"
                    // means the parent's first add child.
                    var beforeNode = parentNode.SelectSingleNode(beforeAttribute.Value);
                    if (beforeNode == null)
                    {
                        // This exception is thrown inside the try, so the catch below wraps it:
                        // callers receive UnableToAddElementErrorKey with this one as the inner
                        // exception.
                        throw new XmlModifierException(XmlModifierError.NoRelativeElementIdentifiedErrorKey)
                                  {
                                      Attribute = beforeAttribute,
                                      Element = instructionNode
                                  };
                    }
                    // The reference node must be a direct child of the parent; any other match
                    // makes InsertBefore throw, and that is wrapped below.
                    parentNode.InsertBefore(newNode, beforeNode);
                }
                else if (afterAttribute != null)
                {
                    var afterNode = parentNode.SelectSingleNode(afterAttribute.Value);
                    if (afterNode == null)
                    {
                        throw new XmlModifierException(XmlModifierError.NoRelativeElementIdentifiedErrorKey)
                        {
                            Attribute = afterAttribute,
                            Element = instructionNode
                        };
                    }
                    parentNode.InsertAfter(newNode, afterNode);
                }
                else
                {
                    parentNode.AppendChild(newNode);
                }
            }
            catch (Exception ex)
            {
                throw new XmlModifierException(XmlModifierError.UnableToAddElementErrorKey, ex) { Attribute = xpathAttribute, Element = instructionNode };
            }
        }

        /// <summary>
        /// Scans the instruction's children, skipping every non-element node. It returns the sole
        /// element child, or null when there are none.
        /// </summary>
        private static XmlNode CheckAndGetFirstElement(XmlNode parentNode)
        {
            // if there's more than one node, then we've got a list of name/value pairs within the xml element.
            var xmlNodeList = parentNode.ChildNodes;
            XmlNode xmlChildNode = null;
            foreach (XmlNode childNode in xmlNodeList)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    if (xmlChildNode == null)
                    {
                        xmlChildNode = childNode;
                    }
                    else
                    {
                        var childNodesNotExpectedException = new XmlModifierException(XmlModifierError.InstructionContainsMultipleChildElementsErrorKey);
                        childNodesNotExpectedException.SetElementAndAttribute(parentNode, XmlModifierAttributes.XpathAttributeName);
                        throw childNodesNotExpectedException;
                    }
                }
            }
            return xmlChildNode;
        }

        /// <summary>
        /// Returns the collision-style value, defaulting to "error" when the attribute is absent.
        /// The match is exact and case-sensitive, so "Overwrite" is rejected. The exception carries
        /// only the attribute; callers attach the instruction element.
        /// </summary>
        private static string GetCollisionValue(XmlAttribute collisionAction)
        {
            var collisionValue = collisionAction == null ? XmlModifierAttributes.ErrorCollisionValue : collisionAction.Value;
            switch (collisionValue)
            {
                case XmlModifierAttributes.OverwriteCollisionValue:
                case XmlModifierAttributes.IgnoreCollisionValue:
                case XmlModifierAttributes.ErrorCollisionValue:
                case XmlModifierAttributes.AppendCollisionValue:
                    return collisionValue;
                default:
                    var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Attribute = collisionAction };
                    throw invalidValueException;
            }
        }

        /// <summary>
        /// Validates an instruction's attributes against its descriptions and returns the ones
        /// present, keyed by local name. An absent optional attribute has no entry, so indexing the
        /// Hashtable yields null. Each operation's list is the full set it permits: any other
        /// attribute throws.
        /// </summary>
        private static Hashtable GetAttributes(XmlNode xmlNode, IList<IXmlModifierAttribute> expectedAttributes)
        {
            var foundAttributes = new Hashtable();
            var attributeCollection = xmlNode.Attributes;
            foreach (var attributeKey in expectedAttributes)
            {
                var attribute = attributeCollection != null ? attributeCollection[attributeKey.Name] : null;
                if (attribute == null)
                {
                    if (!attributeKey.Optional)
                    {
                        var missingAttributeException = new XmlModifierException(XmlModifierError.MissingAttributeErrorKey) { Element = xmlNode, AttributeName = attributeKey.Name };
                        throw missingAttributeException;
                    }
                }
                else
                {
                    // An empty value is allowed only for descriptions with CanBeEmpty. The XPath
                    // compile check is skipped for empty values.
                    if (string.IsNullOrEmpty(attribute.Value))
                    {
                        if (!attributeKey.CanBeEmpty)
                        {
                            var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { Element = xmlNode, Attribute = attribute };
                            throw invalidValueException;
                        }
                    }
                    else
                    {
                        if (attributeKey.IsXpath)
                        {
                            try
                            {
                                //test the compilation of the xpath
                                XPathExpression.Compile(attribute.Value);
                            }
                            catch (XPathException xPathException)
                            {
                                var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey, xPathException) { Element = xmlNode, Attribute = attribute };
                                throw invalidValueException;
                            }
                        }

                    }
                    // The entry is keyed by local name because callers look up the plain attribute
                    // name constants.
                    foundAttributes[attribute.LocalName] = attribute;
                }
            }

            if (attributeCollection != null)
            {
                foreach (XmlAttribute attr in attributeCollection)
                {
                    var attr1 = attr;
                    // Names compare by ordinal and are case-sensitive, so for example "XPath"
                    // counts as unexpected.
                    if (!expectedAttributes.Any(attrProp => attrProp.Name.Equals(attr1.LocalName)))
                    {
                        var unexpectedAttributeException = new XmlModifierException(XmlModifierError.UnexpectedAttributeErrorKey) { Element = xmlNode, Attribute = attr };
                        throw unexpectedAttributeException;
                    }
                }
            }
            return foundAttributes;
        }

        /// <summary>
        /// Creates any missing elements along a simple slash-separated path, starting at the
        /// document node. Each segment is looked up as a child of the previous one (first match),
        /// and a new element is appended where none exists.
        /// </summary>
        private static void EnsureXPath(XmlNode sourceRoot, string xPath)
        {
            // Predicates and axes cannot be turned into elements to create, so paths containing
            // them are refused.
            if (xPath.Contains("[") || xPath.Contains("::"))
            {
                var invalidValueException = new XmlModifierException(XmlModifierError.InvalidAttributeValueErrorKey) { AttributeName = XmlModifierAttributes.XpathAttributeName, AttributeValue = xPath };
                throw invalidValueException;
            }

            // Empty segments are dropped. For example, "/configuration/appSettings" and
            // "configuration//appSettings" both become [configuration, appSettings], so "//" is
            // treated as a single step.
            var nodes = xPath.Split(new[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
            XmlNode currentNode = sourceRoot.OwnerDocument;
            
            for(int i = 0; i < nodes.Length; i++)
            {
                var node = nodes[i];
                // For example, on a document holding only <configuration/>, the path
                // "/configuration/system.web/compilation" finds configuration, then creates
                // system.web and compilation under it.
                var expression = currentNode.SelectSingleNode(node);
                if (expression == null)
                {
                    //createNode
                    expression = sourceRoot.OwnerDocument.CreateElement(node);
                    currentNode.AppendChild(expression);
                }
                currentNode = expression;
            }
        }

        /// <summary>
        /// The new element takes only the content's local name; its prefix and namespace are not
        /// carried over.
        /// </summary>
        private static XmlNode CreateNewElement(XmlNode sourceRoot, XmlNode contentNode)
        {
            var existingContentNode = sourceRoot.OwnerDocument.CreateElement(contentNode.LocalName);
            SetElementContent(existingContentNode, contentNode);
            return existingContentNode;
        }

        /// <summary>
        /// Makes existingNode mirror contentNode. Attributes are cleared first, then the inner XML
        /// is copied as text and re-parsed into the target document, then attributes are copied by
        /// local name and value. If the inner XML fails to parse, the attributes have already been
        /// removed.
        /// </summary>
        private static void SetElementContent(XmlNode existingNode, XmlNode contentNode)
        {
            existingNode.Attributes.RemoveAll();
            existingNode.InnerXml = contentNode.InnerXml;

            foreach (XmlAttribute destAttribute in contentNode.Attributes)
            {
                var attribute = existingNode.OwnerDocument.CreateAttribute(destAttribute.LocalName);
                attribute.Value = destAttribute.Value;
                existingNode.Attributes.Append(attribute);
            }
        }

        private static void SaveXmlDocument(XmlDocument source, string sourceXmlFilePath)
        {
            try
            {
                // With 5 retries, a 250 ms start delay and a multiplier of 2, there are up to six
                // attempts. The waits are 250, 500, 1000, 2000 and 4000 ms, totalling 7750 ms
                // before the last IOException is rethrown.
                SaveWithRetry(source, sourceXmlFilePath, 5, 250, 2);
            }
            catch (XmlException ex)
            {
                // Only XmlException is wrapped; an IOException left after the final retry passes
                // through unchanged.
                throw new XmlModifierException(XmlModifierError.XmlSaveFailedErrorKey, ex) { FileName = sourceXmlFilePath };
            }
        }

        private static XmlDocument GetXmlDocument(string xmlFilePath)
        {
            try
            {
                // The line-tracking document type is used so that nodes can later be located
                // through GetNodeLocation.
                var xmlDoc = new XmlDocumentWithLineInfo();
                xmlDoc.Load(xmlFilePath);
                return xmlDoc;
            }
            catch (Exception ex)
            {
                throw new XmlModifierException(XmlModifierError.XmlLoadFailedErrorKey, ex) { FileName = xmlFilePath };
            }
        }

        /// <summary>
        /// Saves with retry.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="retries">The retries.</param>
        /// <param name="retryDelay">The retry delay.</param>
        /// <param name="retryDelayMultiplier">The retry delay multiplier.</param>
        public static void SaveWithRetry(XmlDocument xmlDocument, [Localizable(false)] string filename, int retries = 5, int retryDelay = 100, int retryDelayMultiplier = 2)
        {
            // retries counts extra attempts, so the loop runs retries + 1 times. Only IOException,
            // such as a file locked by another process, triggers a retry; any other exception ends
            // the loop at once.
            for (var i = 0; i <= retries; i++)
            {
                try
                {
                    xmlDocument.Save(filename);
                }
                catch (IOException)
                {
                    if (i >= retries)
                    {
                        throw;
                    }
                    Trace.WriteLine(string.Format(@"XmlDocument:Retrying exclusive access to save: {0}", filename));
                    Thread.Sleep(retryDelay);
                    retryDelay *= retryDelayMultiplier;
                    continue;
                }
                // Reached only after a successful save.
                break;
            }
        }
    }
}
