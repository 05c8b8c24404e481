/*
 * Exception carrying only a message, thrown by Platform.LoadClass when Type.GetType fails.
 */
using System;

namespace com.obrotro.wing.platform {
    
    public class ClassNotFoundException : Exception {
        public ClassNotFoundException(String message) : base(message) {}
    }
}
