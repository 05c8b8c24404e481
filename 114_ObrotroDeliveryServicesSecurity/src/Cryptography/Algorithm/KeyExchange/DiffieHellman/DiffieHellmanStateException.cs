/*
 * Thrown by DiffieHellmanCNG.AgreeSecret when its algorithm or key handle was released, as after
 * an earlier agreement.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    public class DiffieHellmanStateException : Exception
    {
        public DiffieHellmanStateException() { }

        public DiffieHellmanStateException(string message, Exception inner) : base(message, inner) { }
    }
}
