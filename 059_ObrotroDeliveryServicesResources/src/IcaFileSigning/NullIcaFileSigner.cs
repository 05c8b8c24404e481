namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    /// <summary>
    /// Null implementation of <see cref="IIcaFileSigner"/>. This class does not change specified ICA file.
    /// </summary>
    public class NullIcaFileSigner : IIcaFileSigner
    {
        /// <summary>
        /// Signs the specified ICA file.
        /// </summary>
        /// <param name="icaFile">The ICA file to be signed.</param>
        /// <returns>
        /// The content of the specified ICA file.
        /// </returns>
        public string Sign(string icaFile)
        {
            // Returned when the section is missing or disabled. The text comes back unchanged with
            // no signature section.
            return icaFile;
        }
    }
}
