using System;
using System.Reflection;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Creates an implementation of <typeparamref name="T"/> named by type name, loaded from
    /// <see cref="AssemblyPath"/> when one is given.
    /// </summary>
    public class Factory<T> where T : class
    {
        /// <summary>
        /// Path of the assembly holding the type; when empty the type name is resolved as usual
        /// (it may then be assembly-qualified).
        /// </summary>
        public string AssemblyPath { get; set; }

        public string Typename { get; set; }

        /// <summary>
        /// Constructs the type with the constructor matching the arguments (null: the parameterless one).
        /// Gives null when no type name is set, the type is not found or it is not a <typeparamref name="T"/>.
        /// </summary>
        public T Create(object[] args)
        {
            if (string.IsNullOrEmpty(Typename))
                return null;

            Type type = string.IsNullOrEmpty(AssemblyPath)
                ? Type.GetType(Typename, false)
                : Assembly.LoadFrom(AssemblyPath).GetType(Typename, false);
            if (type == null)
                return null;

            return Activator.CreateInstance(type, args) as T;
        }
    }
}
