using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Checks DNS domain names: dot-separated labels of 1 to 63 letters, digits or hyphens,
    /// not starting or ending with a hyphen, at most 255 characters in all.
    /// </summary>
    public static class DomainNameValidator
    {
        public static bool IsValidDomainName(string domainName)
        {
            if (string.IsNullOrEmpty(domainName) || domainName.Length > 255)
                return false;

            return domainName.Split('.').All(label =>
                label.Length > 0 && label.Length <= 63 &&
                label[0] != '-' && label[label.Length - 1] != '-' &&
                label.All(c => c < 128 && (char.IsLetterOrDigit(c) || c == '-')));
        }
    }
}
