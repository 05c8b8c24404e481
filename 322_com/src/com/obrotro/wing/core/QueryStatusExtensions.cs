/*
 * Ranks query statuses by their numeric enum order and gives each a readable label; any
 * unrecognised value is labelled Partial-Temporary.
 */
namespace com.obrotro.wing.core
{
    public static class QueryStatusExtensions
    {
        public static bool isHigherPrecedenceThan(this QueryStatus status, QueryStatus toComp)
        {
            return status > toComp;
        }

        /// <summary>
        /// A call written status.ToString() binds to the enum's own ToString, so this label needs
        /// QueryStatusExtensions.ToString(status).
        /// </summary>
        public static string ToString(this QueryStatus status)
        {
            switch (status)
            {
                case QueryStatus.NOT_APPLICABLE: return "Not-Applicable";
                case QueryStatus.FULL: return "Full";
                case QueryStatus.PARTIAL_PERSISTENT: return "Partial-Persistent";
                case QueryStatus.PARTIAL_TEMPORARY:
                default: return "Partial-Temporary";
            }
        }
    }
}
