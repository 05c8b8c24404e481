namespace CheckResultTransform.Properties {
    using System.IO;

    /// <summary>
    ///   The part's own resources: alert_details is the known-issue catalogue (alert_details.json,
    ///   embedded beside this file) that the mock generator deserializes into AlertDetails.
    /// </summary>
    internal class Resources {

        internal static byte[] alert_details {
            get {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("CheckResultTransform.Properties.alert_details.json"))
                using (MemoryStream memoryStream = new MemoryStream()) {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
