/*
 * Shares the cmdlet noun and feature GUID with the cmdlet.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer
{
    using System;

    public static class Constants
    {
        /// <summary>
        /// This must be const because attribute arguments need compile-time constants.
        /// </summary>
        public const string FeatureNoun = "DSNFuseWorkflow";
        public static readonly Guid FeatureClassId = new Guid("AAD74B4F-5A24-4C03-B6F4-3EE957A988F2");
    }

}
