/*
 * Holds the connection settings for a document database and copies them with Clone. The explicit
 * IStoreSettingsObject.Clone forwards to the typed Clone, so callers that hold the interface get
 * the same member-by-member copy.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    public class DocumentDbSettings : IStoreSettingsObject
    {
        public string Uri { get; set; }
        public string PrivateKey { get; set; }
        public string DeploymentId { get; set; }
        public bool Enabled { get; set; }

        IStoreSettingsObject IStoreSettingsObject.Clone() { return Clone(); }

        public DocumentDbSettings Clone()
        {
            return new DocumentDbSettings
            {
                Uri = Uri,
                PrivateKey = PrivateKey,
                DeploymentId = DeploymentId,
                Enabled = Enabled,
            };
        }
    }
}
