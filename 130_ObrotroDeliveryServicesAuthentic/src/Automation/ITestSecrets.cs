/*
 * Contract that returns a test secret string for a named customer.
 */
using System.Security.Cryptography;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation
{
    public interface ITestSecrets
    {
        string GetTestSecret(string customer);
    }
}
