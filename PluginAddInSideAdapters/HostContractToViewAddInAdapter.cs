/*
 * Wraps the IHostContract a plug-in receives across the AppDomain boundary and exposes it as
 * IHostView. Every member forwards to the contract; CurrentUser is rebuilt from the three name
 * properties on each read.
 */
using System.AddIn.Pipeline;
using System.Collections.Generic;
using SyriNex.Plugin.Contracts;
using SyriNex.Plugin.View;

namespace SyriNex.Plugin.AddInSideAdapters
{
    /// <summary>
    /// The host contract as the plug-in sees it (its IHostView); the handle keeps the host's side alive
    /// while the plug-in holds it.
    /// </summary>
    public class HostContractToViewAddInAdapter : IHostView
    {
        private readonly IHostContract contract;
        /// <summary>
        /// Held only to keep the host's side alive for the adapter's lifetime; it is never read.
        /// </summary>
        private readonly ContractHandle handle;

        public HostContractToViewAddInAdapter(IHostContract contract)
        {
            this.contract = contract;
            handle = new ContractHandle(contract);
        }

        public string Version
        {
            get { return contract.Version; }
        }

        public UserDetails CurrentUser
        {
            get
            {
                // A new UserDetails on each read, costing three boundary calls; changing it does
                // not reach the host.
                return new UserDetails
                {
                    UserName = contract.UserName,
                    FirstName = contract.FirstName,
                    LastName = contract.LastName
                };
            }
        }

        public string CurrentCulture
        {
            get { return contract.CurrentCulture; }
        }

        public IDictionary<string, string> Configs
        {
            // The host adapter builds a fresh copy on every read, so edits here never reach the
            // host's configs.
            get { return contract.Configs; }
        }

        public void LogErrorMessage(string message)
        {
            contract.LogErrorMessage(message);
        }

        public void NavigateToLink(string url)
        {
            contract.NavigateToLink(url);
        }
    }
}
