/*
 * Holds a named property with an ordered list of string values, serialized as a propertyId
 * attribute followed by repeated value elements. Two instances count as equal when their names
 * match and their values match item by item in order, and GetHashCode is built to agree with that
 * rule.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Represents a property and its collection of values.
    /// </summary>
    [Serializable]
    public class PropertyDto : ICloneable
    {
        public Object Clone()
        {
            // Name is a string and is shared by both objects; Values is passed through
            // CopyUtilities.CloneList instead of being assigned directly.
            return new PropertyDto
                {
                    Name = Name,
                    Values = CopyUtilities.CloneList(Values)
                };
        }

        private const string ValueElement = "value";

        private const string NameAttribute = "propertyId";

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [XmlAttribute(NameAttribute)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the values.
        /// </summary>
        [XmlElement(ElementName = ValueElement)]
        public List<string> Values { get; set; }

        public bool Equals(PropertyDto other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return EqualsOrBothNull(other.Name, Name) && CollectionEquals(other.Values, Values);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // This is an exact type test, so an instance of a subclass is never equal to a
            // PropertyDto through this overload.
            if (obj.GetType() != typeof(PropertyDto))
            {
                return false;
            }

            return Equals((PropertyDto)obj);
        }

        /// <summary>
        /// Null is equal only to null; otherwise Object.Equals decides, which compares strings by
        /// value.
        /// </summary>
        private static bool EqualsOrBothNull(object obj1, object obj2)
        {
            if (obj1 == null && obj2 == null)
            {
                return true;
            }

            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            return Object.Equals(obj1, obj2);
        }

        /// <summary>
        /// Order matters, so [a,b] and [b,a] are not equal. Null equals only null, and an empty
        /// list does not equal null.
        /// </summary>
        private static bool CollectionEquals<T>(IList<T> collection1, IList<T> collection2)
        {
            if (collection1 == null && collection2 == null)
            {
                return true;
            }

            if (collection1 == null || collection2 == null)
            {
                return false;
            }

            var count1 = collection1.Count;
            var count2 = collection2.Count;

            if (count1 != count2)
            {
                return false;
            }

            for (int i = 0; i < count1; i++)
            {
                // A null item in collection1, which is the other object's list when this is called
                // from Equals, throws NullReferenceException here.
                if (!collection1[i].Equals(collection2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Example: with Name null and Values ["x"], hash starts at 0 and becomes
            // (0*397)^hash("x") = hash("x"). Mixing the values in order matches CollectionEquals.
            // A null name with null or empty Values hashes to 0.
            var hash = (Name != null ? Name.GetHashCode() : 0)*397;
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    hash = (hash*397) ^ (value != null ? value.GetHashCode() : 0);
                }
            }
            return hash;
        }
    }
}
