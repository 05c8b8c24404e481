/*
 * Immutable outcome of a desktop assignment, built only through three factory methods. Each method
 * fills at most one payload: an error id for failure, a NetBIOS name for success, and neither when
 * unavailable.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class DesktopAssignmentResult
    {
        public static DesktopAssignmentResult CreateUnavailable()
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Unavailable, null, null);
        }

        /// <summary>
        /// The "unspecified" default applies only when the argument is omitted; an explicit null is
        /// stored as null, unlike MachinePowerOffResult.CreateFailed, which also maps null.
        /// </summary>
        public static DesktopAssignmentResult CreateFailed(string errorId="unspecified")
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Failed, errorId, null);
        }

        public static DesktopAssignmentResult CreateSuccessful(string netbiosName)
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Success, null, netbiosName);
        }

        private readonly DesktopAssignmentResultType resultType;
        private readonly string errorId;
        private readonly string netbiosName;

        /// <summary>
        /// Private so that no caller can pair a result type with the wrong payload; check
        /// DesktopAssignmentResultType first, since ErrorId and NetBiosName are null for the other
        /// outcomes.
        /// </summary>
        private DesktopAssignmentResult(DesktopAssignmentResultType resultType, string errorId, string netbiosName)
        {
            this.resultType = resultType;
            this.errorId = errorId;
            this.netbiosName = netbiosName;
        }

        public DesktopAssignmentResultType DesktopAssignmentResultType
        {
            get
            {
                return this.resultType;
            }
        }

        public string ErrorId
        {
            get
            {
                return this.errorId;
            }
        }

        public string NetBiosName
        {
            get
            {
                return this.netbiosName;
            }
        }
    }
}
