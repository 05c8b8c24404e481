namespace Obrotro.Console.Common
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
