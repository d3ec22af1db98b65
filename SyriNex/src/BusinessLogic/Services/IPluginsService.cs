/*
 * Declares the setup of a plug-in store, loading plug-ins from PluginData, listing them as
 * IPluginView or by name, and shutdown.
 */
using System.Collections.Generic;
using SyriNex.PluginHost.View;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The plug-ins hosted by the program.
    /// </summary>
    public interface IPluginsService
    {
        void InitializePluginsStore();

        void LoadPlugins(IEnumerable<Model.PluginData> pluginsData);

        IEnumerable<IPluginView> GetPlugins();

        IEnumerable<string> GetPluginNamesList();

        void Shutdown();
    }
}
