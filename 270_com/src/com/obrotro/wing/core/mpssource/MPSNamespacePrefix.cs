namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Class to hold the namespace prefixes used by MPS and commonly used by MPS Publishers.
    /// </summary>
    ///
    public static class MPSNamespacePrefix
    {
        /// <summary>
        /// Each prefix adds a suffix to NamespacePrefix.MPS. It is worked out once, when the class
        /// is first used.
        /// </summary>
        public static readonly string APP = NamespacePrefix.MPS + "App";
        public static readonly string DOC = NamespacePrefix.MPS + "Doc";
        public static readonly string SESSION = NamespacePrefix.MPS + "Session";
        public static readonly string CURRENT_SESSIONS = NamespacePrefix.MPS + "CurrentSessions";
        public static readonly string DESKTOP = NamespacePrefix.MPS + "Desktop";
    }
}
