using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Windows;
using SyriNex.Plugin.Contracts;
using SyriNex.PluginHost.View;

namespace SyriNex.Plugin.HostSideAdapters
{
    /// <summary>
    /// The plug-in contract as the host sees it (IPluginView); the handle keeps the plug-in's side
    /// alive while the host holds it. Views come back from native handles, on the UI thread.
    /// </summary>
    [HostAdapter]
    public class PluginContractToViewHostAdapter : IPluginView
    {
        private readonly IPluginContract contract;
        private readonly ContractHandle handle;

        public PluginContractToViewHostAdapter(IPluginContract contract)
        {
            this.contract = contract;
            handle = new ContractHandle(contract);
        }

        public void Load(IHostView host)
        {
            contract.Load(new HostViewToContractHostAdapter(host));
        }

        public void Unload()
        {
            contract.Unload();
        }

        public void ChangeCulture(string culture)
        {
            contract.ChangeCulture(culture);
        }

        public string GetCustomData(string key)
        {
            return contract.GetCustomData(key);
        }

        public FrameworkElement GetLeftSideView()
        {
            return ToView(contract.GetLeftSideView());
        }

        public FrameworkElement GetCustomView(string parentName)
        {
            return ToView(contract.GetCustomView(parentName));
        }

        private static FrameworkElement ToView(INativeHandleContract view)
        {
            return view == null ? null : FrameworkElementAdapters.ContractToViewAdapter(view);
        }
    }
}
