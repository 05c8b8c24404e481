using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Cipher suite sets of a secure channel.
    /// </summary>
    public sealed class CipherSuite
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly CipherSuite GOV = new CipherSuite("GOV");

        private readonly string name;

        private CipherSuite(string name)
        {
            this.name = name;
        }

        /// <summary>The ICA file's value: the option's name.</summary>
        public string ToICAString()
        {
            return name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
