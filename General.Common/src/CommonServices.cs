using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace General.Common
{
    /// <summary>
    /// Helpers shared by every part of the application: configuration, links, guarded calls,
    /// dispatcher calls, time buckets and the visual tree.
    /// </summary>
    public static class CommonServices
    {
        /// <summary>
        /// Reads an appSettings entry; a missing key gives null.
        /// </summary>
        public static string GetValueFromConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Opens the address in the user's default browser. An empty address does nothing.
        /// </summary>
        public static void NavigateToUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Runs the action and swallows whatever it throws.
        /// </summary>
        public static void DoSafe(Action action)
        {
            DoSafe(action, null);
        }

        /// <summary>
        /// Runs the action; an exception goes to onError, or is swallowed when onError is null.
        /// </summary>
        public static void DoSafe(Action action, Action<Exception> onError)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (onError != null)
                {
                    onError(ex);
                }
            }
        }

        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            SafeInvoke(dispatcher, DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Runs the action on the dispatcher's thread and waits for it. On that thread it runs at
        /// once; a missing or shutting-down dispatcher skips it.
        /// </summary>
        public static void SafeInvoke(this Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            if (dispatcher == null || dispatcher.HasShutdownStarted)
            {
                return;
            }

            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action, priority);
            }
        }

        public static void BeginSafeInvoke(this Dispatcher dispatcher, Action action)
        {
            BeginSafeInvoke(dispatcher, DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Queues the action on the dispatcher's thread and returns without waiting; a missing or
        /// shutting-down dispatcher skips it.
        /// </summary>
        public static void BeginSafeInvoke(this Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            if (dispatcher == null || dispatcher.HasShutdownStarted)
            {
                return;
            }

            dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>
        /// The start of the interval that holds the time, e.g. 10:07:42 with one minute gives
        /// 10:07:00. The kind is kept.
        /// </summary>
        public static DateTime Round(this DateTime dateTime, TimeSpan interval)
        {
            return new DateTime(dateTime.Ticks - dateTime.Ticks % interval.Ticks, dateTime.Kind);
        }

        /// <summary>
        /// The first descendant of the given type whose name is childName (any name when childName
        /// is empty), searched depth first; null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null)
                {
                    var element = child as FrameworkElement;
                    if (string.IsNullOrEmpty(childName) || (element != null && element.Name == childName))
                    {
                        return typed;
                    }
                }

                var found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
