namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Class to hold the MPS session states used by MPS and commonly used by MPS Publishers.
    /// </summary>
    ///
    public static class MPSSessionState
    {
        /// <summary>
        /// Session state values stored in the SESSION_STATE attribute. They are compared as exact
        /// strings.
        /// </summary>
        public static readonly string ACTIVE = "Active";
        public static readonly string ACTIVEPRESERVE = "Active-Preserve";
        public static readonly string DISCONNECTED = "Disconnected";
    }
}
