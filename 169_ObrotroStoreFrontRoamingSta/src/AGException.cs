/*
 * Plain exception that carries only a message and no inner exception.
 */
using System;

namespace Obrotro.StoreFront.RoamingSta
{
    public class AGException : Exception
    {
        public AGException(string message) : base(message)
        {
        }
    }
}
