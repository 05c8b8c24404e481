namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters
{
    #region Using directives

    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    #endregion

    /// <summary>
    /// The delegated explicit authenticate counter.
    /// </summary>
    public class DelegatedExplicitAuthenticateCounter : AverageRateTotalCounterStopWatch
    {
        #region Constants

        /// <summary>
        /// The authentication counter name.
        /// </summary>
        public const string AuthenticationCounterName = "Authenticate";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///  Initializes a new instance of the <see cref="DelegatedExplicitAuthenticateCounter"/> class.
        /// </summary>
        public DelegatedExplicitAuthenticateCounter()
            : base(Constants.Category, AuthenticationCounterName, true)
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
            // Returns the creation data for the "Authenticate" counters, built by the base class
            // from this name. The installer adds this array to the category, so this name must
            // stay equal to the one given to the base constructor, or the running counter will not
            // find its installed counter.
            return CreateCounterCreationData(AuthenticationCounterName);
        }

        #endregion

        #endregion
    }
}
