namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Represents an object that can be cancelled.
    /// </summary>
    public interface ICancellable
    {
        /// <summary>
        /// Cancels the operation.
        /// </summary>
        void Cancel();
    }
}
