/*
 * Wraps the host's IHostView as the IHostContract given to a plug-in in
 * PluginContractToViewHostAdapter.Load. Each member reads from or forwards to the view, flattening
 * CurrentUser into its three names.
 */
using System.AddIn.Pipeline;
using System.Collections.Generic;
using SyriNex.Plugin.Contracts;
using SyriNex.PluginHost.View;

namespace SyriNex.Plugin.HostSideAdapters
{
    /// <summary>
    /// Hands the host (its IHostView) to a plug-in as the host contract: the user as its names, the
    /// configs as a copy.
    /// </summary>
    public class HostViewToContractHostAdapter : ContractBase, IHostContract
    {
        private readonly IHostView view;

        public HostViewToContractHostAdapter(IHostView view)
        {
            this.view = view;
        }

        public string Version
        {
            get { return view.Version; }
        }

        public string UserName
        {
            // CurrentUser is read again for each name, so the three names come from separate
            // reads.
            get { return view.CurrentUser.UserName; }
        }

        public string FirstName
        {
            get { return view.CurrentUser.FirstName; }
        }

        public string LastName
        {
            get { return view.CurrentUser.LastName; }
        }

        public string CurrentCulture
        {
            get { return view.CurrentCulture; }
        }

        public Dictionary<string, string> Configs
        {
            // A new copy on each read, with null staying null; example: a view holding two entries
            // returns a separate dictionary with the same two entries.
            get { return view.Configs == null ? null : new Dictionary<string, string>(view.Configs); }
        }

        public void LogErrorMessage(string message)
        {
            view.LogErrorMessage(message);
        }

        public void NavigateToLink(string url)
        {
            view.NavigateToLink(url);
        }
    }
}
