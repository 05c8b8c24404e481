using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Provides a strongly typed view of the information that ends up in a package header.
    /// </summary>
    public class Header : Dictionary<string, object>
    {
        /// <summary>
        /// Adds a new name/value pair to Header
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="value">Value</param>
        public void Add(string name, object value)
        {
            object existingValue;
            if (this.TryGetValue(name, out existingValue))
            {
                IList existingList = existingValue as IList;
                if (existingList == null)
                {
                    existingList = new List<object>();
                    existingList.Add(existingValue);
                    // A second value for a name turns the entry into a list holding both values,
                    // in insertion order.
                    this[name] = (object)existingList;
                }

                // A duplicate value is not added again, for example adding "a" twice stays "a"
                // while "a" then "b" gives a list of both. Equality is IList.Contains, so
                // reference types compare by their Equals.
                if (!existingList.Contains(value))
                {
                    existingList.Add(value);
                }
            }
            else
            {
                this[name] = value;
            }
        }
    }
}
