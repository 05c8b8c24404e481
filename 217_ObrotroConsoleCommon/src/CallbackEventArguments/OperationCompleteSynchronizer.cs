using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Obrotro.Console.Common.CallbackEventArguments
{
	/// <summary>
	/// A class used to wrap the <see cref="OperationCompleteHandler"/> method registration and deregistration calls, and
	/// provide a call to allow synchronously waiting on the handler. Should be used within a using clause to ensure the
	/// <see cref="IDisposable.Dispose"/> method is called.
	/// </summary>
	public sealed class OperationCompleteSynchronizer : IDisposable
	{
		private readonly ManualResetEvent _resetEvent = new ManualResetEvent(false);

		private bool _isDisposed;
		private OperationCompleteArgs _args;
		private object _sender;
		/// <summary>
		/// Per thread, so marking one thread does not affect waits on other threads.
		/// </summary>
		[ThreadStatic] private static bool _threadIsUnsafeToWaitOn;

		/// <summary>
		/// Using this method marks this thread as 'unsafe' to wait on, for instance the main GUI thread.
		/// In debug builds, <see cref="ThrowExceptionIfOnUnsafeThread"/> shows an error message when
		/// called on a thread that has been marked this way.
		/// </summary>
		[Conditional("DEBUG")]
		public static void MarkThreadAsUnsafeToWait()
		{
			_threadIsUnsafeToWaitOn = true;
		}

		[Conditional("DEBUG")]
		internal static void ThrowExceptionIfOnUnsafeThread(string id)
		{
			if (_threadIsUnsafeToWaitOn)
			{
				var trace = new StackTrace();
				MessageBox.Show("OperationCompleteSynchronizers must NOT be waited for on this thread", "ERROR!!!");
			}
		}

		/// <summary>
		/// Property to obtain the event sink to register with the delegate
		/// </summary>
		public OperationCompleteHandler EventSink
		{
			get { return ResetEventSink; }
		}

		private void ResetEventSink(object sender, OperationCompleteArgs args)
		{
			_args = args;
			_sender = sender;
			HasReceivedEvent = true;
			// Set after the fields are written, so the waiting thread sees the stored args.
			_resetEvent.Set();
		}

		/// <summary>
		/// Property for the <see cref="OperationCompleteArgs"/> that the event sink received
		/// </summary>
		public OperationCompleteArgs GetArgs()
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
		/// The underlying <see cref="WaitHandle"/>
		/// </summary>
		public WaitHandle WaitHandle
		{
			get { return _resetEvent; }
		}

		[Conditional("DEBUG")]
		private void VerifyOnSafeThread()
		{
		}

		/// <summary>
		/// Blocks the current thread until the operation completes
		/// </summary>
		public void Wait()
		{
			// Waits with no timeout; on a UI thread this blocks message processing until the
			// handler runs.
			_resetEvent.WaitOne();
		}


		/// <summary>
		/// Blocks the current thread until the operation completes, then processes the results.
        /// Throws the <see cref="System.Exception"/> in <see cref="OperationCompleteArgs.Exception"/>
        /// if the operation failed.
		/// </summary>
		public void WaitForResults()
		{
			Wait();
			CheckResults();
		}

		/// <summary>
		/// Processes the results, and throws the <see cref="System.Exception"/> in <see cref="OperationCompleteArgs.Exception"/>
        /// if the operation failed.
		/// If the operation was canceled, <see cref="System.OperationCanceledException"/> will be
		/// thrown.
		/// </summary>
		public void CheckResults()
		{
			var results = GetArgs();

			if (results.Failed && results.Exception != null)
			{
				// Only a Failed status reaches here, because the constructors require an exception
				// for Failed.
				throw results.Exception;
			}

			if (results.Success)
			{
				return;
			}

			if (results.Canceled)
			{
				throw new OperationCanceledException("The operation was canceled");
			}

		    // Reached only for a Failed status without an exception, which the args constructors
		    // do not allow.
		    throw new InvalidOperationException("The script failed but there was no error log");
		}

		/// <summary>
		/// Releases the underlying wait handle
		/// </summary>
		public void Dispose()
		{
			if (!_isDisposed)
				_resetEvent.Close();

			_isDisposed = true;
		}
	}
}
