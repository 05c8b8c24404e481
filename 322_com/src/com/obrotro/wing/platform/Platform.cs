using System;
using System.IO;
using System.Reflection;

namespace com.obrotro.wing.platform {
    
    /// <summary>
    /// Provides Java style platform emulation.
    /// </summary>
    public static class Platform {

        public static Type LoadClass(string name) {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            try {
                // throwOnError is true, so a failed lookup throws instead of returning null.
                return Type.GetType(name, true);
            } catch (Exception e) {
                // The inner exception text goes into the message rather than InnerException.
                throw new ClassNotFoundException("Class " + name + " could not be loaded:\n" + e);
            }
        }
        
        /// <summary>
        ///  Returns an input stream for reading the specified resource.
        ///  Returns: A Stream object or null if no resource with this name is found
        /// </summary>
        public static Stream GetClassResourceStream(Type clazz, String name) {
            // A leading slash, as in Java resource paths, is stripped so the name matches a
            // manifest resource name.
            String fullName = name.TrimStart('/');;
            using (var inputStream = clazz.Assembly.GetManifestResourceStream(fullName))
            {
                if (inputStream != null)
                {                
                    // The resource is copied into a MemoryStream so the returned stream outlives
                    // the disposed manifest stream.
                    long inputLenght = inputStream.Length;
                    var bufferStream = new byte[inputLenght];
                    var ms = new MemoryStream();
                    int bytes = 0;
                    while ((bytes = inputStream.Read(bufferStream, bytes, (int)(inputLenght - bytes))) > 0)
                    {
                        ms.Write(bufferStream, 0, bytes);
                    }
                    // The position is rewound so callers read from the start.
                    ms.Position = 0;
                    return ms;
                }
            }

            // Null means no resource by that name exists in the type's assembly.
            return null;
        }
    }
}
