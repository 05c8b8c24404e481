namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Denotes the state of a service operation
    /// </summary>
    public enum ProgressState
    {
        /// <summary>
        /// The script has not started
        /// </summary>
        NotStarted,

        /// <summary>
        /// The script is running
        /// </summary>
        Running,

        /// <summary>
        /// The script has succesfully completed
        /// </summary>
        Complete, 

        /// <summary>
        /// The script failed during execution
        /// </summary>
        Failed
    }

    /// <summary>
    /// Represents an object that provides updates on the progress of the operation.
    /// </summary>
    public interface IProgressInformation
    {
        /// <summary>
        /// Represents the state of the operation
        /// </summary>
        ProgressState State { get; }

        /// <summary>
        /// The progress of the operation (0-100.0)
        /// </summary>
        double ProgressPercentage { get; }

        /// <summary>
        /// A message describing the progress of the operation. No format guarrantees for this string.
        /// </summary>
        string ProgressMessage { get; }
    }
}
