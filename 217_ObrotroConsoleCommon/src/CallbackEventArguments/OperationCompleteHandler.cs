namespace Obrotro.Console.Common.CallbackEventArguments
{
	/// <summary>
	/// Handler called when an operation completes
	/// </summary>
	/// <param name="sender">The object raising the event</param>
	/// <param name="args">The outcome of the operation</param>
	public delegate void OperationCompleteHandler(object sender, OperationCompleteArgs args);

	/// <summary>
	/// Handler called when an operation producing a result of type T completes
	/// </summary>
	/// <typeparam name="T">The type of the operation result</typeparam>
	/// <param name="sender">The object raising the event</param>
	/// <param name="args">The outcome of the operation</param>
	public delegate void OperationCompleteHandler<T>(object sender, OperationCompleteArgs<T> args);
}
