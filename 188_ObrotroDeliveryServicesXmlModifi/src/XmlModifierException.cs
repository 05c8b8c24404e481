/*
 * Carries one XmlModifierError kind plus details about the failing element, attribute or file, and
 * builds a readable message from them on demand. The details live in the exception's Data
 * dictionary behind typed properties. The write-only Element and Attribute setters fill several of
 * those properties from an XML node at once. Message picks a resource format by kind and fills it
 * with the details that kind needs, using ElementInfo to describe the element.
 */
using System;
using System.Xml;
using Obrotro.DeliveryServices.Xml.Modifier.Properties;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public class XmlModifierException : Exception
    {

        /// <summary>
        /// The base message is never shown, since Message is overridden and built from the error
        /// kind.
        /// </summary>
        public XmlModifierException(XmlModifierError errorType)
        {
            type = errorType;
        }

        /// <summary>
        /// string.Empty is passed only so the inner exception can be attached; the text comes from
        /// the overridden Message.
        /// </summary>
        public XmlModifierException(XmlModifierError errorType, Exception inner) : base(string.Empty, inner)
        {
            type = errorType;
        }

        /// <summary>
        /// Keys under which the detail properties keep their values in Exception.Data, so the
        /// details travel with the exception rather than in fields.
        /// </summary>
        private const string ElementNameData = "ElementName";
        private const string NodeLocationData = "NodeLocation";
        private const string AttributeNameData = "AttributeName";
        private const string AttributeValueData = "AttributeValue";
        private const string FileNameData = "FileName";
        /// <summary>
        /// Chooses which resource format Message uses; fixed at construction.
        /// </summary>
        private readonly XmlModifierError type;

        /// <summary>
        /// Each detail property reads back null if it was never set, because the Data lookup then
        /// finds no entry.
        /// </summary>
        public string FileName
        {
            get { return (string)Data[FileNameData]; }
            set { Data[FileNameData] = value; }
        }
        public string ElementName
        {
            get { return (string)Data[ElementNameData]; }
            set { Data[ElementNameData] = value; }
        }
        /// <summary>
        /// A null location makes ElementInfo fall back to the quoted name alone.
        /// </summary>
        public NodeLocation NodeLocation
        {
            get { return (NodeLocation)Data[NodeLocationData]; }
            set { Data[NodeLocationData] = value; }
        }
        public string AttributeName
        {
            get { return (string)Data[AttributeNameData]; }
            set { Data[AttributeNameData] = value; }
        }
        public string AttributeValue
        {
            get { return (string)Data[AttributeValueData]; }
            set { Data[AttributeValueData] = value; }
        }

        /// <summary>
        /// Write-only shortcut that fills ElementName from the node's local name and NodeLocation
        /// from the node itself, so callers pass the node rather than its parts.
        /// </summary>
        public XmlNode Element
        {
            set
            {
                ElementName = value.LocalName;
                NodeLocation = value.GetNodeLocation();
            }
        }

        /// <summary>
        /// A null attribute value is stored as an empty string.
        /// </summary>
        public XmlAttribute Attribute
        {
            set
            {
                AttributeName = value.LocalName;
                AttributeValue = value.Value ?? "";
            }
        }

        /// <summary>
        /// Records the element and attribute name even when the attribute is missing;
        /// AttributeValue is then null, as it also is when the node has no attribute collection,
        /// such as a non-element node.
        /// </summary>
        public void SetElementAndAttribute(XmlNode element, string attrName)
        {
            Element = element;
            AttributeName = attrName;
            AttributeValue = element.Attributes != null && element.Attributes[attrName] != null ? element.Attributes[attrName].Value : null;
        }

        /// <summary>
        /// Each case passes its details in the order its format string expects, so placeholders
        /// differ by kind; for example NoSuchAttributeErrorKey puts AttributeValue first and
        /// ElementInfo last, while MissingAttributeErrorKey passes no value at all.
        /// </summary>
        public override string Message
        {
            get
            {
                switch (type)
                {
                    case XmlModifierError.BeforeAndAfterSpecifiedErrorKey:
                        return string.Format(Resources.IncorrectRelativeAttributesError_Format, ElementInfo());

                    case XmlModifierError.ElementAlreadyExistsErrorKey:
                        return string.Format(Resources.IdentifiedElementAlreadyExistsError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.InstructionContainsChildElementsErrorKey:
                        return string.Format(Resources.InstructionElementMustBeEmptyError_Format, ElementInfo());

                    case XmlModifierError.InstructionContainsMultipleChildElementsErrorKey:
                        return string.Format(Resources.InstructionElementHasMultipleChildrenError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.InvalidAttributeValueErrorKey:
                        return string.Format(Resources.UnexpectedAttributeValueError_Format, AttributeName, ElementInfo(), AttributeValue);

                    case XmlModifierError.MissingAttributeErrorKey:
                        return string.Format(Resources.MissingRequiredAttributeError_Format, ElementInfo(), AttributeName);

                    case XmlModifierError.NoElementIdentifiedErrorKey:
                        return string.Format(Resources.NoSuchElementError_Format, ElementInfo(), AttributeValue);

                    case XmlModifierError.NoRelativeElementIdentifiedErrorKey:
                        return string.Format(Resources.AddRelativeElementError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.NoSuchAttributeErrorKey:
                        return string.Format(Resources.NoSuchKeyAttributeError_Format, AttributeValue, AttributeName, ElementInfo());

                    case XmlModifierError.UnableToAddElementErrorKey:
                        return string.Format(Resources.AddElementError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.UnableToRemoveAttributeErrorKey:
                        return string.Format(Resources.RemoveAttributeError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.UnableToSetAttributeErrorKey:
                        return string.Format(Resources.SetAttributeError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.UnexpectedAttributeErrorKey:
                        return string.Format(Resources.UnexpectedAttributeError_Format, ElementInfo(), AttributeName, AttributeValue);

                    case XmlModifierError.UnrecognisedElementErrorKey:
                        return string.Format(Resources.UnrecognisedElementError_Format, ElementInfo());

                    // Load and save failures describe only the file, so FileName must be set for
                    // these kinds to give useful text.
                    case XmlModifierError.XmlLoadFailedErrorKey:
                        return string.Format(Resources.LoadError_Format, FileName);

                    case XmlModifierError.XmlSaveFailedErrorKey:
                        return string.Format(Resources.SaveError_Format, FileName);

                    // Every defined kind has a case, so this is reached only for an undefined
                    // value, such as one cast from an integer.
                    default:
                        return "Unrecognised exception type";
                }
            }
        }

        /// <summary>
        /// Without a location the element appears as its name in single quotes, e.g. ElementName
        /// "add" gives 'add'; with one, ElementInfo_Format receives name, line and position in that
        /// order.
        /// </summary>
        private string ElementInfo()
        {
            return NodeLocation == null
                       ? string.Format("'{0}'", ElementName)
                       : string.Format(Resources.ElementInfo_Format,
                                       ElementName, NodeLocation.Line, NodeLocation.Position);
        }
    }
}
