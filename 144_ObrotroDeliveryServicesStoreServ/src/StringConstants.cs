/*
 * Holds values shared by the installer cmdlets: the noun in their cmdlet names and the feature's
 * fixed class id.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer
{
    using System;

    public class StringConstants
    {
        public const string Noun = "StoreServiceRecordFeature";
        public static readonly Guid ClassId = new Guid("F5A32A8A-A40D-46FC-8F95-022DAE3331B9");
    }
}
