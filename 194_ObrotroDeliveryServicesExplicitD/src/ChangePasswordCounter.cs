namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters
{
    #region Using directives

    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    #endregion

    /// <summary>
    /// The change password counter class.
    /// </summary>
    public class ChangePasswordCounter : AverageRateTotalCounterStopWatch
    {
        #region Constants

        /// <summary>
        /// The change password counter name.
        /// </summary>
        public const string ChangePasswordCounterName = "Change Password";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///  Initializes a new instance of the <see cref="ChangePasswordCounter"/> class.
        /// </summary>
        public ChangePasswordCounter()
            : base(Constants.Category, ChangePasswordCounterName, true)
        {
        }

        #endregion

        #region Methods

        #region Public Methods and Operators

        /// <summary>
        /// The create counter creation data.
        /// </summary>
        /// <returns>
        /// The <see cref="CounterCreationData"/>.
        /// </returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // Returns the creation data for the "Change Password" counters, built by the base
            // class from this name. The installer adds this array to the category, so the name
            // passed here must match the one the constructor uses, or the running counter will not
            // find an installed counter to write to.
            return CreateCounterCreationData(ChangePasswordCounterName);
        }

        #endregion

        #endregion
    }
}
