using System.Collections.Generic;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The plug-ins hosted by the program.
    /// </summary>
    public interface IPluginsService
    {
        IEnumerable<string> GetPluginNamesList();

        void Shutdown();
    }
}
