/*
 * Defines the three client types as shared instances and collects them in a public array.
 * fromString searches that array by name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class MPSClientType
    {
        public static readonly MPSClientType LOCAL_ICA = new MPSClientType("Ica-Local");
        public static readonly MPSClientType JAVA = new MPSClientType("Ica-Java");
        public static readonly MPSClientType EMBEDDED_RDP = new MPSClientType("Rdp-Embedded");

        /// <summary>
        /// Placed after the three instances because static initializers run in text order. Placed
        /// earlier, the array would hold nulls.
        /// </summary>
        public static readonly MPSClientType[] ALL_INSTANCES = new MPSClientType[] {
            LOCAL_ICA, 
            JAVA, 
            EMBEDDED_RDP};

        private readonly string name;

        private MPSClientType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        public static MPSClientType fromString(string str)
        {
            // Returns the first type whose name matches, or null when none does.
            return ALL_INSTANCES.FirstOrDefault(t => Strings.EqualsIgnoreCase(t.ToString(), str));
        }
    }
}
