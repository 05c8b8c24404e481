namespace com.obrotro.wing.core
{
    public static class NamespacePrefix
    {
        public static readonly string OBROTRO = "Obrotro.";
        /// <summary>
        /// Evaluates to "Obrotro.MPS.". This depends on OBROTRO being declared above it, because
        /// static initialisers run in text order.
        /// </summary>
        public static readonly string MPS = OBROTRO + "MPS.";
        public static readonly string FOLDER = OBROTRO + "Folder";
    }
}
