/*
 * Holds the class identifier and cmdlet noun that the redirect cmdlet uses.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer
{
    using System;

    public static class PnaRedirectInstallerConstants
    {
        public static readonly Guid PnaRedirectClassId = new Guid("483C9336-09B4-4274-92A0-B7DAF22A5890");

        public const string PnaRedirectNoun = "DSPnaProtocolRedirect";
    }
}
