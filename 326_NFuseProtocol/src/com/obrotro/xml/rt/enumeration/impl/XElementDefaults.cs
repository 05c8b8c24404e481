/*
 * Base for the element types: it stores the tag, answers every kind question with false and
 * isEmpty with true, and throws NotSupportedException for any value or enumeration request. Each
 * subclass overrides only the members for its own kind, so callers must check isString, isInt,
 * isBool or isCollection before asking for a value.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    using System;

    public abstract class XElementDefaults : XmlElement
    {
        protected readonly string tag;

        public XElementDefaults(string tag)
        {
            this.tag = tag;
        }

        public virtual bool isEmpty()
        {
            return true;
        }

        public virtual string getTag()
        {
            return tag;
        }

        public virtual bool isString()
        {
            return false;
        }

        public virtual string stringValue()
        {
            throw new NotSupportedException();
        }

        public virtual bool isInt()
        {
            return false;
        }

        public virtual int intValue()
        {
            throw new NotSupportedException();
        }

        public virtual bool isBool()
        {
            return false;
        }

        public virtual bool boolValue()
        {
            throw new NotSupportedException();
        }

        public virtual bool isCollection()
        {
            return false;
        }

        public virtual XmlEnumeration getEnumeration()
        {
            throw new NotSupportedException();
        }
    }
}
