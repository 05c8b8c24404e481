namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Constant fields defining the values of the class field used in SF nodes.
    /// </summary>
    public static class ResourceTypes
    {
        /// <summary>MPS "Content" application class identifier.</summary>
        public const string Application = "Obrotro.MPS.Application";

        /// <summary>MPSUI "Content" document class identifier.</summary>
        public const string Document = "Obrotro.MPS.Document";

        /// <summary>MPSUI "Desktop" class identifier.</summary>
        public const string Desktop = "Obrotro.MPS.Desktop";

        /// <summary>MPSUI "Folder" class identifier.</summary>
        public const string Folder = "Obrotro.Folder";

        /// <summary>MPSUI "Session" class identifier.</summary>
        public const string Session = "Obrotro.MPS.Session";

        /// <summary>MPSUI "CurrentSessions" class identifier.</summary>
        public const string CurrentSessions = "Obrotro.MPS.CurrentSessions";
    }
}
