namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    /// <summary>
    /// Represents the possible state of a form authentication session
    /// </summary>
    public enum ExplicitState
    {
        /// <summary>
        /// Start value for form authentications session
        /// </summary>
        UnInitialized = 0,
        /// <summary>
        /// Protocol started.
        /// </summary>
        Authenticate = 1,

        /// <summary>
        /// If sucessful, the other party sends us a token
        /// </summary>
        TokenReceived = 2,

        /// <summary>
        /// Sent back to signin -- if credentials were incorrect/or status was NULL.
        /// </summary>
        FailureMessage = 3,

        /// <summary>
        /// Something has gone wrong on the server side, and we want to show this generic error
        /// message to the user. We expect to see this on the UI.
        /// </summary>
        GenericForm = 4,

        /// <summary>
        /// Failed state.
        /// There is no point in using this.
        /// Our current usage has explicit authentication state set to FailureMessage -- which 
        /// essentially assumes that the passwords were incorrect.
        /// </summary>
        Failed = 5,

        /// <summary>
        /// Something has gone wrong, possble exceptions or errors
        /// </summary>
        Error = 6,

        /// <summary>
        /// User selected 'cancel' in a form, and the challenge was aborted
        /// </summary>
        ActionCancelled = 7
    }
}
