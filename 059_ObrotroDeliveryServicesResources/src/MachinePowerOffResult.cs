/*
 * Immutable result of a machine power-off request, built through three factory methods; only the
 * failed result carries a non-null ErrorId.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class MachinePowerOffResult
    {
        public enum ResultType { Success, Unavailable, Failed, Unsupported }

        public static MachinePowerOffResult CreateSuccessful()
        {
            return new MachinePowerOffResult(ResultType.Success, null);
        }

        public static MachinePowerOffResult CreateUnavailable()
        {
            return new MachinePowerOffResult(ResultType.Unavailable, null);
        }

        /// <summary>
        /// Both an omitted and an explicit null errorId become "unspecified", so a failed result
        /// never has a null ErrorId.
        /// </summary>
        public static MachinePowerOffResult CreateFailed(string errorId = null)
        {
            return new MachinePowerOffResult(ResultType.Failed, errorId ?? "unspecified");
        }

        private readonly ResultType resultType;
        private readonly string errorId;

        private MachinePowerOffResult(ResultType resultType, string errorId)
        {
            this.resultType = resultType;
            this.errorId = errorId;
        }

        public ResultType PowerOffResultType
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

        /// <summary>
        /// Unlike the other members, this property can be set after creation, and no factory sets
        /// it, so it stays null unless a caller assigns it.
        /// </summary>
        public string XmlErrorId { get; set; }
    }
}
