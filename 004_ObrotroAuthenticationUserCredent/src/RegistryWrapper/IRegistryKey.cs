using System;

namespace Obrotro.Authentication.UserCredentialServices.RegistryWrapper
{
    /// <summary>
    /// A registry key as Configuration reads it, so that tests can point it at a key of their own.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        /// <summary>
        /// Opens a subkey read-only; null when it does not exist.
        /// </summary>
        IRegistryKey OpenSubKey(string name);

        object GetValue(string name);

        string[] GetValueNames();

        void Close();
    }
}
