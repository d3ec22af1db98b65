/*
 * Routes uncaught exceptions from the WPF dispatcher, the AppDomain and unobserved tasks to the
 * default logger; AttachToCurrentProcess subscribes the handlers once and later calls return
 * early.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

#endregion

namespace CA.Framework.Logging
{
    public class UnobservedExceptionHandler
    {
        /// <summary>
        /// Resolved when the type is first used, so the IoC container must already be registered
        /// with an ILoggerProvider by then.
        /// </summary>
        public static readonly ILogger Logger =
            IoC.Resolve<ILoggerProvider>().DefaultLogger;

        private static UnobservedExceptionHandler handler;

        public static void AttachToCurrentProcess()
        {
            if (handler != null)
            {
                return;
            }

            handler = new UnobservedExceptionHandler();
        }

        protected UnobservedExceptionHandler()
        {
            Application.Current.Dispatcher.UnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the dispatcher exception handled keeps the application running after it is
            // logged.
            e.Handled = true;
            Logger.LogError("Dispatcher unobserved exception", e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                // AppDomain exceptions are logged as Fatal; thrown objects that are not Exceptions
                // are ignored.
                Logger.Fatal("AppDomain unobserved exception", exception);
            }
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs args)
        {
            if (!args.Observed)
            {
                // Flatten merges nested AggregateExceptions into one level before logging, and
                // SetObserved stops the runtime from escalating the exception.
                AggregateException exceptions = args.Exception.Flatten();
                Logger.LogError("TaskScheduler unobserved error", exceptions);
                args.SetObserved();
            }
        }
    }
}
