namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Class to hold all the behavior names that publishers can attach to MPS Resources.
    /// </summary>
    ///
    public static class MPSBehaviorName
    {
        /// <summary>
        /// Keys used by MPSBehaviourExtensions to attach and look up behaviours. Renaming one
        /// breaks lookup of behaviours stored under the old key.
        /// </summary>
        public static readonly string LAUNCH = "Obrotro.MPS.Launch";
        public static readonly string SESSION_CONTROL = "Obrotro.MPS.SessionControl";
        public static readonly string DESKTOP_CONTROL = "Obrotro.MPS.DesktopControl";
        public static readonly string WORKFLOW = "Obrotro.MPS.Workflow";
    }
}
