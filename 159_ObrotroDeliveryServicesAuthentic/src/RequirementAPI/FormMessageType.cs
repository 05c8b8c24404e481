namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Types of form messages
    /// </summary>
    public enum FormMessageType
    {
        /// <summary>
        /// Informaton
        /// </summary>
        information,

        /// <summary>
        /// Warning
        /// </summary>
        warning,

        /// <summary>
        /// Error
        /// </summary>
        error
    }
}
