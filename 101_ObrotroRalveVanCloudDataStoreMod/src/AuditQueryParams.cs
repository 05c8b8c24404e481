using System;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Parameters for an Audit Query operation.
    /// </summary>
    public sealed class AuditQueryParams
    {
        /// <summary>
        /// Creates an instance of <see cref="AuditQueryParams"/>.
        /// </summary>
        public AuditQueryParams()
        {
            // 0 means no lower bound on the epoch, so all audit records are eligible.
            SinceEpoch = 0;
            // The default of int.MaxValue asks for everything. The doc text says 0 also gets all
            // records, so either value acts as unlimited.
            Limit = int.MaxValue;
        }
        /// <summary>
        /// The count limit of how many audit records to get (optional).\
        /// 0 will get all records.
        /// </summary>
        public Int32 Limit { get; set; }
        /// <summary>
        /// The epoch since when to get audit records (optional).
        /// </summary>
        public Int64 SinceEpoch { get; set; }
    }
}
