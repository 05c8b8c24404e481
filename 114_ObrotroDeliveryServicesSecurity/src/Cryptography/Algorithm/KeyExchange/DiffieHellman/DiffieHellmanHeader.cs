using System;
using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    /// <summary>
    /// This class represents the structure used to store the Diffie Hellman public parameters.
    /// </summary>
    public class DiffieHellmanHeader
    {
        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The pointer to the parameters.
        /// </value>
        public IntPtr Parameters { get; set; }

        /// <summary>
        /// Gets or sets the size of the parameters.
        /// </summary>
        /// <value>
        /// The size of the parameters.
        /// </value>
        public uint Size { get; set; }

        /// <summary>
        /// Releases the resource.
        /// </summary>
        public void Close()
        {
            // Frees the block allocated with AllocCoTaskMem in GetParameterHeader; a zero pointer
            // is skipped.
            if (this.Parameters != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.Parameters);
            }
        }

        /// <summary>
        /// Determines whether this instance is invalid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is invalid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsInvalid()
        {
            // A zero size or a zero pointer means there is no usable blob, and DiffieHellmanCNG
            // refuses both.
            return this.Size == 0 || this.Parameters == IntPtr.Zero;
        }
    }
}
