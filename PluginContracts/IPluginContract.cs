using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace SyriNex.Plugin.Contracts
{
    /// <summary>
    /// The plug-in's calls as they cross the AppDomain boundary; the views travel as native handles.
    /// </summary>
    [AddInContract]
    public interface IPluginContract : IContract
    {
        void Load(IHostContract host);

        void Unload();

        void ChangeCulture(string culture);

        string GetCustomData(string key);

        INativeHandleContract GetLeftSideView();

        INativeHandleContract GetCustomView(string parentName);
    }
}
