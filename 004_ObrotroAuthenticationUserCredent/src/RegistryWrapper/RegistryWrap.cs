using Microsoft.Win32;

namespace Obrotro.Authentication.UserCredentialServices.RegistryWrapper
{
    /// <summary>
    /// Hands out the machine's registry hives as IRegistryKey.
    /// </summary>
    public class RegistryWrap
    {
        public IRegistryKey LocalMachine
        {
            get { return new RegistryKeyWrap(Registry.LocalMachine); }
        }
    }

    /// <summary>
    /// IRegistryKey over a real Microsoft.Win32.RegistryKey.
    /// </summary>
    public class RegistryKeyWrap : IRegistryKey
    {
        private readonly RegistryKey _key;

        public RegistryKeyWrap(RegistryKey key)
        {
            _key = key;
        }

        public IRegistryKey OpenSubKey(string name)
        {
            var subKey = _key.OpenSubKey(name);
            return subKey == null ? null : new RegistryKeyWrap(subKey);
        }

        public object GetValue(string name)
        {
            return _key.GetValue(name);
        }

        public string[] GetValueNames()
        {
            return _key.GetValueNames();
        }

        public void Close()
        {
            _key.Close();
        }

        public void Dispose()
        {
            _key.Dispose();
        }
    }
}
