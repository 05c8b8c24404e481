using System;
using System.Security.Cryptography;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Creates the unguessable values the web front end keeps in its session cookies.
    /// </summary>
    public static class RandomString
    {
        public static string Create()
        {
            byte[] bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
