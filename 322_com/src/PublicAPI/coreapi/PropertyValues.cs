using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Represents the result of storefront property evaluation.
    /// Stores property names and a corresponding List of their values.
    /// </summary>
    public class PropertyValues
    {
        /// <summary>
        /// Property names and their values.
        /// </summary>
        private readonly Dictionary<string, List<string>> values;

        /// <summary>
        /// Initializes an instance of the PropertyValues class.
        /// The class stores a copy of the initialValues collection, not a reference
        /// to it.
        /// </summary>
        /// <param name="initialValues">Initial property values.</param>
        public PropertyValues(IEnumerable<KeyValuePair<string, List<string>>> initialValues)
        {
            // Stores a copy, so later changes to the caller's collection or lists do not affect
            // this instance.
            values = CloneDictionary(initialValues);
        }


        /// <summary>
        /// Gets property names contained in this instance.
        /// </summary>
        /// <returns>Collection of property names.</returns>
        public ReadOnlyCollection<string> GetPropertyNames()
        {
            // A snapshot of the keys. Properties added afterwards are not reflected.
            return new ReadOnlyCollection<string>(values.Keys.ToList());
        }

        /// <summary>
        /// Finds all properties described by this instance that meet the specified
        /// criteria.
        /// </summary>
        /// <param name="test">
        /// Determines whether a property (name and values) meets the desired
        /// criteria.
        /// </param>
        /// <returns>Collection of properties that meet the criteria.</returns>
        public IEnumerable<KeyValuePair<string, List<string>>> GetProperties(
            Predicate<KeyValuePair<string, List<string>>> test)
        {
            // Evaluated lazily against the internal dictionary, and the returned pairs expose the
            // stored lists themselves, not copies.
            return values.Where(entry => test(entry));
        }

        /// <summary>
        /// Finds the number of stored properties.
        /// </summary>
        /// <returns>Number of properties.</returns>
        public int Count()
        {
            return values.Count();
        }

        /// <summary>
        /// Returns the list of values of the specified property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Collection of property values.</returns>
        public ReadOnlyCollection<string> GetPropertyValues(string propertyName)
        {
            List<string> propertyValues;
            // An unknown name gives an empty collection, not an exception. A null name throws from
            // TryGetValue.
            return values.TryGetValue(propertyName, out propertyValues)
                ? new ReadOnlyCollection<string>(propertyValues)
                : new ReadOnlyCollection<string>(new List<string>());
        }

        /// <summary>
        /// Returns this instance in form of a dictionary.
        /// The returned dictionary is a copy, not a reference.
        /// </summary>
        /// <returns>Property names and values.</returns>
        public Dictionary<string, List<string>> ToDictionary()
        {
            // The copy uses the same rules as the constructor, so callers cannot change the stored
            // lists through the result.
            return CloneDictionary(values);
        }


        /// <summary>
        /// Clones specified properties to a dictionary.
        /// Handles null; no checks are made for duplicate or malformed keys or values.
        /// </summary>
        /// <param name="initialValues">Initial property values.</param>
        /// <returns>Cloned dictionary.</returns>
        private static Dictionary<string, List<string>> CloneDictionary(
            IEnumerable<KeyValuePair<string, List<string>>> initialValues)
        {
            var clone = new Dictionary<string, List<string>>();
            if (initialValues != null)
            {
                foreach (var item in initialValues)
                {
                    var key = item.Key;
                    var value = item.Value;

                    // Entries with a null key are skipped silently.
                    if (key != null)
                    {
                        // A repeated key makes Add throw an ArgumentException. A null value list
                        // becomes an empty list. Lists are copied one level deep; the strings are
                        // shared.
                        clone.Add(key, value != null ? new List<string>(value) : new List<string>());
                    }
                }
            }

            return clone;
        }
    }
}
