/*
 * Names the attributes that instruction elements may carry and the values their collision-style
 * attributes accept, and describes, per attribute, whether it may be absent, may be empty, and
 * must compile as XPath. XmlModifier passes lists of these descriptions to GetAttributes, which
 * enforces the flags and rejects any attribute not listed.
 */
using System.Xml.XPath;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public static class XmlModifierAttributes
    {
        /// <summary>
        /// Attribute names are matched exactly against the attributes' local names, so the
        /// lowercase spelling matters, for example "ensurexpath".
        /// </summary>
        public const string XpathAttributeName = "xpath";
        public const string NameAttributeName = "name";
        public const string ValueAttributeName = "value";
        public const string EnsurexpathAttributeName = "ensurexpath";
        public const string KeyAttributeName = "key";
        public const string CollisionAttributeName = "collision";
        public const string MissingAttributeName = "missing";
        public const string BeforeAttributeName = "before";
        public const string AfterAttributeName = "after";
        public const string EncodingAttributeName = "encoding";
        public const string ProcessAllAttributeName = "processall";

        #region Known value constants

        /// <summary>
        /// Values for collision and missing. They must appear exactly in lowercase to pass
        /// GetCollisionValue.
        /// </summary>
        public const string OverwriteCollisionValue = "overwrite";
        public const string IgnoreCollisionValue = "ignore";
        public const string ErrorCollisionValue = "error";
        public const string AppendCollisionValue = "append";

        #endregion Known value constants

        // These properties are used to determine what attributes are defined for each of the operations, and also what the attribute name is.
        public static readonly IXmlModifierAttribute EncodingAttributeProperties = new RequiredAttribute(EncodingAttributeName);

        // These are referenced by all of the supported operations:
        public static readonly IXmlModifierAttribute XpathAttributeProperties = new XpathAttribute(XpathAttributeName);
        /// <summary>
        /// name is described as an XPath-kind attribute, so its value must be non-empty and compile
        /// as an XPath expression; a plain name such as debug compiles as a child step.
        /// </summary>
        public static readonly IXmlModifierAttribute NameAttributeProperties = new XpathAttribute(NameAttributeName);
        /// <summary>
        /// value must be present but may be empty, which sets the attribute to an empty string.
        /// </summary>
        public static readonly IXmlModifierAttribute ValueAttributeProperties = new RequiredAttribute(ValueAttributeName);
        /// <summary>
        /// Optional, but if given it must not be empty; its text is parsed as a boolean by the
        /// operations.
        /// </summary>
        public static readonly IXmlModifierAttribute EnsureXpathProperties = new OptionalAttribute(EnsurexpathAttributeName);
        public static readonly IXmlModifierAttribute ProcessAllProperties = new OptionalAttribute(ProcessAllAttributeName);

        // These properties (below) are used by specific operations
        public static readonly IXmlModifierAttribute MissingAttributeProperties = new OptionalAttribute(MissingAttributeName);
        public static readonly IXmlModifierAttribute CollisionAttributeProperties = new OptionalAttribute(CollisionAttributeName);

        /// <summary>
        /// These may be omitted, but when present they must be non-empty and compile as XPath.
        /// </summary>
        public static readonly IXmlModifierAttribute KeyAttributeProperties = new OptionalXpathAttribute(KeyAttributeName);
        public static readonly IXmlModifierAttribute BeforeAttributeProperties = new OptionalXpathAttribute(BeforeAttributeName);
        public static readonly IXmlModifierAttribute AfterAttributeProperties = new OptionalXpathAttribute(AfterAttributeName);
    }

    /// <summary>
    /// Each flag stays false unless a subclass sets it, so the base case is an attribute that is
    /// required, non-empty and not checked as XPath.
    /// </summary>
    public class AttributeProperties : IXmlModifierAttribute
    {
        protected AttributeProperties(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool Optional { get; protected set; }
        public bool CanBeEmpty { get; protected set; }
        public bool IsXpath { get; protected set; }
    }

    public class XpathAttribute : AttributeProperties
    {
        public XpathAttribute(string name)
            : base(name)
        {
            IsXpath = true;
        }
    }

    public class OptionalAttribute : AttributeProperties
    {
        public OptionalAttribute(string name)
            : base(name)
        {
            Optional = true;
        }
    }

    /// <summary>
    /// Optional stays false, so the attribute must appear, but an empty value is accepted.
    /// </summary>
    public class RequiredAttribute : AttributeProperties
    {
        public RequiredAttribute(string name)
            : base(name)
        {
            CanBeEmpty = true;
        }
    }

    public class OptionalXpathAttribute : AttributeProperties
    {
        public OptionalXpathAttribute(string name)
            : base(name)
        {
            Optional = true;
            IsXpath = true;
        }
    }
}
