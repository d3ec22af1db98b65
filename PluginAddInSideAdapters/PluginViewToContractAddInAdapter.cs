using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Windows;
using SyriNex.Plugin.Contracts;
using SyriNex.Plugin.View;

namespace SyriNex.Plugin.AddInSideAdapters
{
    /// <summary>
    /// Hands a plug-in (PluginBase) to the host as the plug-in contract; its views cross as native
    /// handles, so they must be asked for on the UI thread.
    /// </summary>
    [AddInAdapter]
    public class PluginViewToContractAddInAdapter : ContractBase, IPluginContract
    {
        private readonly PluginBase view;

        public PluginViewToContractAddInAdapter(PluginBase view)
        {
            this.view = view;
        }

        public void Load(IHostContract host)
        {
            view.Load(new HostContractToViewAddInAdapter(host));
        }

        public void Unload()
        {
            view.Unload();
        }

        public void ChangeCulture(string culture)
        {
            view.ChangeCulture(culture);
        }

        public string GetCustomData(string key)
        {
            return view.GetCustomData(key);
        }

        public INativeHandleContract GetLeftSideView()
        {
            return ToContract(view.GetLeftSideView());
        }

        public INativeHandleContract GetCustomView(string parentName)
        {
            return ToContract(view.GetCustomView(parentName));
        }

        private static INativeHandleContract ToContract(FrameworkElement element)
        {
            return element == null ? null : FrameworkElementAdapters.ViewToContractAdapter(element);
        }
    }
}
