/*
 * Exception that carries, besides its message, the paths of files that could not be deleted
 * because they are loaded as assemblies. The list lives in the exception's Data dictionary under
 * one fixed key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{

    [Serializable]
    public class CannotDeleteLoadedAssemblyException : System.Exception
    {
        const string FILE_NAME_KEY = "FileNames";
        
        /// <summary>
        /// All the files loaded as assemblies on server this exception has been associated with.
        /// </summary>
        public IList<String> Files
        {
            // Returns null when the key was never set, or when the stored value is not an
            // IList<string>, because the cast uses as.
            get { return Data[FILE_NAME_KEY] as IList<string>; }
            set { Data[FILE_NAME_KEY] = value; }
        }

        #region Serialization Constructors
        protected CannotDeleteLoadedAssemblyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
        public CannotDeleteLoadedAssemblyException() { }
        public CannotDeleteLoadedAssemblyException(string message) : base(message) { }
        public CannotDeleteLoadedAssemblyException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion
    }
}
