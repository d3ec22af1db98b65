using System;
using System.AddIn.Pipeline;
using System.Windows;
using System.Windows.Threading;

namespace SyriNex.Plugin.View
{
    /// <summary>
    /// Base class every add-in derives from; the host drives it through Load, Unload and
    /// ChangeCulture.
    /// </summary>
    [AddInBase]
    public abstract class PluginBase
    {
        public IHostView Host { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        public event EventHandler<CultureChangedEventArgs> OnCultureChanged;

        public event EventHandler<EventArgs> OnLoaded;

        public event EventHandler<EventArgs> OnUnload;

        public void Load(IHostView host)
        {
            Host = host;
            // Captures the dispatcher of the thread calling Load, so Load must run on the add-in's
            // UI thread for later UI work to marshal there.
            Dispatcher = Dispatcher.CurrentDispatcher;
            Dispatcher.UnhandledException += (sender, args) =>
            {
                // Marking the exception handled keeps one faulty view from ending the dispatcher
                // loop; the error is only logged through the host.
                args.Handled = true;
                host.LogErrorMessage(args.Exception.ToString());
            };

            // Handlers must be attached before Load is called, or they miss the event.
            if (OnLoaded != null)
            {
                OnLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only raises OnUnload; the unhandled-exception handler attached in Load stays on the
        /// dispatcher.
        /// </summary>
        public void Unload()
        {
            if (OnUnload != null)
            {
                OnUnload(this, EventArgs.Empty);
            }
        }

        public void ChangeCulture(string culture)
        {
            if (OnCultureChanged != null)
            {
                // The culture string is passed through unchanged, with no parsing or validation.
                OnCultureChanged(this, new CultureChangedEventArgs(culture));
            }
        }

        /// <summary>
        /// If a plugin depends on some config setting from the host
        /// This method can be overridden to receive that data.
        /// </summary>
        public virtual string GetCustomData(string key)
        {
            return null;
        }

        /// <summary>
        /// If a plugin has side view on the native app's main window
        /// This method can be overridden to retrieve the left side view.
        /// </summary>
        public virtual FrameworkElement GetLeftSideView()
        {
            return null;
        }

        /// <summary>
        /// If a plugin should provide a custom view for deeper integration
        /// with the native app's main window,
        /// override this method to return the view to place in the parent with the given name.
        /// </summary>
        public virtual FrameworkElement GetCustomView(string parentName)
        {
            return null;
        }
    }
}
