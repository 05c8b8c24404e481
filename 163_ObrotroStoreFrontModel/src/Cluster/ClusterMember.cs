/*
 * One cluster host, holding its hostname, server, certificate thumbprint and a live flag, with a
 * field-by-field copy and a short text form.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Cluster
{
    public class ClusterMember : IConfigObject
    {
        public string Hostname { get; set; }

        public string Server { get; set; }

        public string CertificateThumbprint { get; set; }

        public bool IsLive { get; set; }

        public ClusterMember()
        {
            // New members count as live until a caller sets IsLive to false.
            this.IsLive = true;
        }

        public ClusterMember Clone()
        {
            var clone = new ClusterMember
            {
                CertificateThumbprint = this.CertificateThumbprint,
                Server = this.Server,
                Hostname = this.Hostname,
                IsLive = this.IsLive
            };
            return clone;
        }

        public override string ToString()
        {
            // For example, Hostname "web1" and Server "srv1" give "web1, srv1". A null part prints
            // as empty.
            return string.Format("{0}, {1}",Hostname, Server);
        }
    }
}
