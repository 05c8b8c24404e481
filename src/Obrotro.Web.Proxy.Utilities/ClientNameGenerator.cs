using System.Security.Cryptography;
using System.Text;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Creates the client (device) name a browser keeps in its persistent device cookie.
    /// </summary>
    public static class ClientNameGenerator
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        // A Windows client name holds at most 15 characters.
        private const int Length = 15;

        public static string CreateClientName()
        {
            var bytes = new byte[Length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            var name = new StringBuilder(Length);
            foreach (byte b in bytes)
            {
                name.Append(Characters[b % Characters.Length]);
            }
            return name.ToString();
        }
    }
}
