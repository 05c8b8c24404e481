/*
 * Bridges tasks to the begin/end pattern that MVC controllers use. ToAsync wraps a task in a
 * TaskCompletionSource whose task carries the caller's state, and fires the callback once the
 * source task finishes. SetFromTask copies the outcome across.
 */
using System;
using System.Threading.Tasks;

namespace Obrotro.Web.StoreProxy.Helpers
{
    public static class TaskExtensions
    {
        public static void SetFromTask<TResult>(this TaskCompletionSource<TResult> resultSetter, Task task)
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion:
                    // A non-generic task, or one with a different result type, completes with
                    // default(TResult); for the IAsyncResult setter that is null.
                    resultSetter.SetResult((task as Task<TResult>) == null ? default(TResult) : ((Task<TResult>)task).Result);
                    break;

                case TaskStatus.Faulted:
                    if (task.Exception != null)
                    {
                        // Passing InnerExceptions keeps the original exceptions in the new task
                        // instead of nesting the whole AggregateException.
                        resultSetter.SetException(task.Exception.InnerExceptions);
                    }
                    break;

                case TaskStatus.Canceled:
                    resultSetter.SetCanceled();
                    break;

                default:
                    // Only finished tasks may be copied; the continuation in ToAsync runs after
                    // completion, so it meets this.
                    throw new InvalidOperationException("The task was not completed.");
            }
        }

        public static Task ToAsync(this Task task, AsyncCallback callback, object state)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            var resultSetterTask = new TaskCompletionSource<IAsyncResult>(state);
            task.ContinueWith(_ =>
            {
                resultSetterTask.SetFromTask(task);

                if (callback != null)
                {
                    callback(resultSetterTask.Task);
                }
            });
            return resultSetterTask.Task;
        }
    }
}
