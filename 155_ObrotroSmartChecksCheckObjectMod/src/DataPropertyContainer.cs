/*
 * Validates values stored as data properties. A value passes unchanged when it is null, any
 * IDictionary, or a composite object that exposes public members; every other type raises an
 * ArgumentException. Both conversion directions share this one check, so raw and typed values are
 * held to the same rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class DataPropertyContainer : CISObject.PropertyContainer<object>
    {
        /// <summary>
        /// Delegates to ValidateAndConvertToValue, so storing a raw value applies exactly the same
        /// type rules as setting the typed value; the ref argument is never reassigned.
        /// </summary>
        protected override object ValidateAndConvertToRawValue(ref object value)
        {
            return ValidateAndConvertToValue(value);
        }

        protected override object ValidateAndConvertToValue(object value)
        {
            if (null != value)
            {
                Type t = value.GetType();

                // Any IDictionary passes at once. Otherwise only reference types other than string
                // and Uri, and structs that are neither primitive nor DateTime nor Guid, reach the
                // member check. Every remaining type, for example int or string, falls through to
                // the final throw.
                if (typeof(IDictionary).IsAssignableFrom(t))
                {
                    return value;
                }
                else if ((t.IsClass && typeof(string) != t && typeof(Uri) != t) ||
                         (t.IsValueType && !t.IsPrimitive && typeof(DateTime) != t && typeof(Guid) != t))
                {
                    // dictionaries are handled above
                    if (null != t.GetFields() && 0 != t.GetFields().Length)
                    {
                        // GetFields with no binding flags returns public instance and static
                        // fields, so one public field of either kind is enough to accept the
                        // value.
                        return value;
                    }
                    if (null != t.GetProperties() && 0 != t.GetProperties().Length)
                    {
                        // A property counts only if its getter is public, so a type whose
                        // properties are all write-only or privately readable reaches the throw
                        // below.
                        foreach (var p in t.GetProperties())
                        {
                            if (null != p.GetGetMethod())
                            {
                                // at least one public getter -> ok
                                return value;
                            }
                        }
                    }
                    throw new ArgumentException(string.Format("No public fields/properties for data field type: {0}", t));
                }
                else
                {
                    throw new ArgumentException(string.Format("Data field does not support type: {0}", t));
                }
            }

            // Null is accepted without any type check.
            return value;
        }
    }
}
