namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Represents a service operation
    /// </summary>
    public interface IServiceOperation : ICancellable
    {
        /// <summary>
        /// Gets the progress information of the operation
        /// </summary>
        /// <remarks>Progress percentage is represented on a 0-100 scale</remarks>
        IProgressInformation ProgressInformation { get; }
    }
}
