using System.Threading.Tasks;
using System.Windows;
using General.Common;

namespace SyriNex.BusinessLogic.Services
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Ensures the specified action will be executed in dispatcher thread.
        /// The difference between ContinueWith extension method is the owning task thread does not get blocked until the action is executed
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="task">The task.</param>
        /// <param name="action">The action.</param>
        public static void DispatcherContinueWith<T>(this Task<T> task, System.Action<Task<T>> action)
        {
            // The continuation posts the action to the dispatcher without waiting for it, so the
            // continuation thread is freed at once. The action runs whatever the state of the
            // task, so it must check whether the task faulted or was cancelled.
            task.ContinueWith(t => Application.Current.Dispatcher.BeginSafeInvoke(() => action(t)));
        }
    }
}
