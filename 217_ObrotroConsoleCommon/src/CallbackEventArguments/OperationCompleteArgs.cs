using System;

namespace Obrotro.Console.Common.CallbackEventArguments
{
    /// <summary>
    /// The state of an operation completed
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// Indicates the operation succeeded
        /// </summary>
        Success = 0,
		/// <summary>
		/// Indicates the operation was canceled
		/// </summary>
		Canceled = 1,
		/// <summary>
		/// Indicates that the operation failed
		/// </summary>
		Failed = 2
    }

	/// <summary>
	/// Event arguments for a completed operation.
	/// On success, the status is set to <see cref="OperationStatus.Success"/>
	/// On an exception, the status is set to <see cref="OperationStatus.Failed"/>, and the exception
	/// parameter is set with the exception. 
	/// </summary>
	public class OperationCompleteArgs
	{
		/// <summary>
		/// The exception raised by the operation, if any
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// The status of the operation
		/// </summary>
		public OperationStatus Status { get; private set; }

        /// <summary>
        /// Indicates the operation succeeded
        /// </summary>
        public bool Success { get { return Status == OperationStatus.Success; } }

        /// <summary>
        /// Indicates the operation failed
        /// </summary>
        public bool Failed { get { return Status == OperationStatus.Failed; } }

        /// <summary>
        /// Indicates the operation was canceled
        /// </summary>
        public bool Canceled { get { return Status == OperationStatus.Canceled; } }

		/// <summary>
		/// Constructs a class with a state of <see cref="OperationStatus.Success"/>, and an exception
		/// state of null
		/// </summary>
		public OperationCompleteArgs() : this(null, OperationStatus.Success)
		{
		}

		/// <summary>
		/// Constructs a class with a non-failed state, and exception state of null
		/// </summary>
		/// <param name="status">
		/// The status of the operation. Cannot be <see cref="OperationStatus.Failed"/></param>
		public OperationCompleteArgs(OperationStatus status) : this(null, status)
		{
		}

		/// <summary>
		/// Constructs a class with the state provided in the <paramref name="scriptException"/> and
		/// the <paramref name="status"/> respectively
		/// </summary>
		/// <param name="scriptException">
		/// The state of the script. Must not be null if the 
		/// <paramref name="status"/> is equal to <see cref="OperationStatus.Failed"/>
		/// </param>
		/// <param name="status">
		/// The status of the opeation. Can be any value, but if <paramref name="status"/> is set to 
		/// <see cref="OperationStatus.Failed"/> then the <paramref name="scriptException"/> must not be null
		/// </param>
		public OperationCompleteArgs(Exception scriptException, OperationStatus status)
		{
			// A failed status must always carry an exception; other statuses may carry one too.
			if (status == OperationStatus.Failed && scriptException == null)
			{
				throw new InvalidOperationException("Cannot set OperationStatus to Failed if the scriptException is null");
			}
			Exception = scriptException;
			Status = status;
		}
	}

	/// <summary>
	/// Event arguments for any operation that may produce a result of type T.
	/// On success, the status is set to <see cref="OperationStatus.Success"/>
	/// On an exception, the status is set to <see cref="OperationStatus.Failed"/>, and the exception
	/// parameter is set with the exception. 
	/// </summary>
	/// <typeparam name="T">The type of the operation result</typeparam>
	public class OperationCompleteArgs<T> : OperationCompleteArgs
	{
		/// <summary>
		/// The result of the operation
		/// </summary>
		public T Result { get; private set; }

		/// <summary>
		/// Constructs a class with the given result
		/// </summary>
		/// <param name="result">
		/// The result of the operation.
		/// </param>
		public OperationCompleteArgs(T result) : this(result, OperationStatus.Success)
		{
		}

		/// <summary>
		/// Constructs a class with the given result and status.
		/// </summary>
		/// <param name="result">
		/// The result of the operation.
		/// Cannot be null if <paramref name="status"/> is set to <see cref="OperationStatus.Success"/>
		/// </param>
		/// <param name="status">
		/// The status of the operation
		/// </param>
		public OperationCompleteArgs(T result, OperationStatus status) : base(status)
		{
			// Result is set even when the status is Canceled; it is never checked against null.
			Result = result;
		}

		/// <summary>
		/// Constructs a class with the given status and a null exception state
		/// </summary>
		/// <param name="status">
		/// The status of the operation. Cannot be <see cref="OperationStatus.Failed"/>
		/// </param>
		public OperationCompleteArgs(OperationStatus status) : base(status)
		{
		}

		/// <summary>
		/// Constructs a class with a null result state
		/// </summary>
		/// <param name="scriptException">
		/// The exception state. Must not be null if the
		/// <paramref name="status"/> is set to <see cref="OperationStatus.Failed"/>
		/// </param>
		/// <param name="status">
		/// The status of the operation. If <see cref="OperationStatus.Failed"/> is
		/// passed, then an exception must be passed
		/// via <paramref name="scriptException"/>
		/// </param>
		public OperationCompleteArgs(Exception scriptException, OperationStatus status) : base(scriptException, status)
		{

		}

		/// <summary>
		/// Constructs a class with all the parameters defined in the <see cref="OperationCompleteArgs"/> base class,
		/// and the result state
		/// </summary>
		/// <param name="scriptException">
		/// The exception state. Can be null if <paramref name="status"/> is not equal to 
		/// <see cref="OperationStatus.Failed"/>
		/// </param>
		/// <param name="status">
		/// The status of the operation. If <see cref="OperationStatus.Failed"/> is
		/// passed, then an exception must be passed via <paramref name="scriptException"/>
		/// </param>
		/// <param name="result">
		/// The result of the operation. Cannot be null if <paramref name="status"/> is in the
		/// <see cref="OperationStatus.Success"/> state.
		/// </param>
		public OperationCompleteArgs(Exception scriptException, OperationStatus status, T result) : base(scriptException, status)
		{
			Result = result;
		}
	}

	/// <summary>
	/// A class used to wrap the <see cref="OperationCompleteHandler{T}"/> method registration and deregistration calls, and
	/// provide a call to allow the synchronous wait on the handler.  Should be used within a using clause to
	/// ensure the <see cref="IDisposable.Dispose"/> method gets called
	/// </summary>
	/// <typeparam name="T">The type the wrapped operation produces</typeparam>
	public sealed class OperationCompleteSynchronizer<T> : IDisposable
	{
		private readonly System.Threading.ManualResetEvent _resetEvent = new System.Threading.ManualResetEvent(false);

		private bool _isDisposed;
		private OperationCompleteArgs<T> _args;
		private object _sender;

		/// <summary>
		/// Property to obtain the event sink to register with the delegate
		/// </summary>
		public OperationCompleteHandler<T> EventSink
		{
			get { return ResetEventSink; }
		}

		private void ResetEventSink(object sender, OperationCompleteArgs<T> args)
		{
			// Fields are written before Set, so a thread woken by the event reads the args and
			// sender from this call.
			_args = args;
			_sender = sender;
			HasReceivedEvent = true;
			_resetEvent.Set();
		}

		/// <summary>
		/// Property for the <see cref="OperationCompleteArgs{T}"/> that the event sink received
		/// </summary>
		public OperationCompleteArgs<T> GetArgs()
		{
			if (!HasReceivedEvent)
				throw new InvalidOperationException("Event has not been received yet");
			return _args;
		}

		/// <summary>
		/// Property for the sender that the event sink received
		/// </summary>
		public object GetSender()
		{
			if (!HasReceivedEvent)
				throw new InvalidOperationException("Event has not been received yet");
			return _sender;
		}

		/// <summary>
		/// Property denoting if the event sink has received an operation completed event
		/// </summary>
		public bool HasReceivedEvent { get; private set; }

		/// <summary>
		/// The underlying <see cref="System.Threading.WaitHandle"/>
		/// </summary>
		public System.Threading.WaitHandle WaitHandle
		{
			get { return _resetEvent; }
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void VerifyNotOnDispatcher()
		{
		}

		/// <summary>
		/// Blocks the current thread until the operation completes
		/// </summary>
		public void Wait()
		{
			// Waits with no timeout; it never returns if the handler is never called.
			_resetEvent.WaitOne();
		}


		/// <summary>
		/// Blocks the current thread until the operation completes, then processes the results.
        /// Throws the <see cref="System.Exception"/> in <see cref="OperationCompleteArgs.Exception"/>
        /// if the operation failed.
		/// </summary>
		public T WaitForResults()
		{
			Wait();
			return GetResults();
		}

		/// <summary>
		/// Processes the results, and throws the <see cref="System.Exception"/> in <see cref="OperationCompleteArgs.Exception"/>
        /// if the operation failed.
		/// If the operation was canceled, <see cref="System.OperationCanceledException"/> will be
		/// thrown.
		/// </summary>
		public T GetResults()
		{
			var results = GetArgs();

			if (results.Failed && results.Exception != null)
			{
				// Rethrowing the stored exception replaces its original stack trace.
				throw results.Exception;
			}

			if (results.Success)
			{
				return results.Result;
			}

			if (results.Canceled)
			{
				throw new OperationCanceledException("The operation was canceled");
			}
           
            // Reached only for a Failed status with no exception, which the args constructors do
            // not allow.
            throw new InvalidOperationException("The script failed but there was no error log");					
		}

        /// <summary>
        /// Releases the underlying wait handle
        /// </summary>
        public void Dispose()
        {
            // Safe to call twice; later calls do nothing. Waiting after dispose fails on the
            // closed handle.
            if (!_isDisposed)
                _resetEvent.Close();

            _isDisposed = true;
        }
	}
}
