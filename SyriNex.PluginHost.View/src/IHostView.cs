using System.Collections.Generic;

namespace SyriNex.PluginHost.View
{
    /// <summary>
    /// Interface, implemented by an Application Host. Represents input parameter of <see cref="IPluginView"/>.
    /// </summary>
    public interface IHostView
    {
        /// <summary>
        /// Gets the version of Application Host.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets the user details of current logged user.
        /// </summary>
        UserDetails CurrentUser { get; }

        /// <summary>
        /// Gets the current culture.
        /// </summary>
        string CurrentCulture { get; }

        /// <summary>
        /// Gets or sets the global configuration dictionary.
        /// </summary>
        /// <value>The configuration dictionary.</value>
        IDictionary<string, string> Configs { get; set; }

        /// <summary>
        /// Logs the error message in Application Host logger.
        /// </summary>
        /// <param name="message">The message.</param>
        void LogErrorMessage(string message);

        /// <summary>
        /// Navigates to a link using default browser.
        /// </summary>
        /// <param name="url">The URL.</param>
        void NavigateToLink(string url);
    }
}
