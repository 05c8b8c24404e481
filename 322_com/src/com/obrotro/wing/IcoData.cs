/*
 * Wraps a byte array and stores its own copy, made when the object is constructed.
 */
using System;

namespace com.obrotro.wing
{
    public class IcoData
    {
        private byte[] data;
        public IcoData(byte[] data)
        {
            Data = data;
        }
        public byte[] Data
        {
            get
            {
                return data;
            }
            private set
            {
                if (null == value)
                    throw new ArgumentException("value cannot be null");

                // The copy means later writes to the caller's array do not change the stored data.
                data = new byte[value.Length];
                value.CopyTo(data, 0);
            }
        }
    }
}
