using System;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.Mvc.Utilities {
  /// <summary>
  /// Adapts a task to MVC's Begin/End pattern.
  /// </summary>
  public static class TaskExtensions {
    /// <summary>
    /// The returned task (the IAsyncResult) carries the caller's state, completes with the task's
    /// outcome and is then handed to the callback.
    /// </summary>
    public static Task<T> ToAsync<T>(this Task<T> task, AsyncCallback callback, object state) {
      var completion = new TaskCompletionSource<T>(state);
      task.ContinueWith(finished => {
        if (finished.IsFaulted) {
          completion.SetException(finished.Exception.InnerExceptions);
        } else if (finished.IsCanceled) {
          completion.SetCanceled();
        } else {
          completion.SetResult(finished.Result);
        }
        callback?.Invoke(completion.Task);
      });
      return completion.Task;
    }
  }
}
