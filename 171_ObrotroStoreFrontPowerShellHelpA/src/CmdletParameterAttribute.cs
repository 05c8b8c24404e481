/*
 * Property-level attribute that marks a cmdlet parameter and can record its default value as an
 * untyped object; the parameterless form leaves it null.
 */
using System;

namespace Obrotro.StoreFront.PowerShellHelp.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CmdletParameterAttribute : Attribute
    {
        public object DefaultValue { get; set; }

        public CmdletParameterAttribute()
        {
        }

        public CmdletParameterAttribute(object defaultValue)
        {
            DefaultValue = defaultValue;
        }
    }
}
