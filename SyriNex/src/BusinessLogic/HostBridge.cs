/*
 * Serves as the plugin host view: a settable property bag for logger, version, user, culture and
 * configuration, plus error logging through the assigned NLog logger and link navigation handed to
 * CommonServices.
 */
using System.Collections.Generic;
using General.Common;
using NLog;
using SyriNex.PluginHost.View;

namespace SyriNex.BusinessLogic
{
    internal sealed class HostBridge : IHostView
    {
        #region Implementation of IHostView

        public Logger Logger { get; set; }

        public string Version { get; set; }

        public UserDetails CurrentUser { get; set; }

        public string CurrentCulture { get; set; }

        public IDictionary<string, string> Configs { get; set; }

        public void LogErrorMessage(string message)
        {
            // Without an assigned Logger, the message is dropped.
            if (Logger != null)
                Logger.Error(message);
        }

        public void NavigateToLink(string url)
        {
            CommonServices.NavigateToUrl(url);
        }

        #endregion
    }
}
