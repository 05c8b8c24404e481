namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    /// <summary>
    /// Numeric values are explicit, so reordering the members does not change the stored values.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Start login
        /// </summary>
        Login = 0,
        /// <summary> 
        /// To be used in the case where a login was attempted and failed.
        /// </summary>
        LoginAttempt = 1,
        /// <summary>
        /// Internal action, submitting a webpage
        /// </summary>
        SendForm = 2,
        /// <summary>
        /// User aborts the challenge by clicking the 'cancel' button
        /// </summary>
        CancelForm = 3
    }
}
