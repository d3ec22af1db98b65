using System.Windows;

namespace SyriNex.PluginHost.View
{
    /// <summary>
    /// Interface, implemented by a plugin and registered in Application Host during Initialize stage.
    /// </summary>
    public interface IPluginView
    {
        /// <summary>
        /// This method will be called by an Application Host after it initialized the plugin.
        /// </summary>
        /// <param name="host">The host represents instance of Application Host that implements IHostView interface</param>
        void Load(IHostView host);

        /// <summary>
        /// Unloads all objects/variables that are causing reference to plugin.
        /// </summary>
        void Unload();

        /// <summary>
        /// Changes the culture of the plugin.
        /// </summary>
        /// <param name="culture">Eg: fr-FR</param>
        void ChangeCulture(string culture);

        /// <summary>
        /// Gets the custom data from plugin.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value.</returns>
        string GetCustomData(string key);

        /// <summary>
        /// Gets the left side plugin's view.
        /// This method will be executed after Load(host) method executed by a host to render the plugin on left side pane.
        /// </summary>
        /// <returns>Framework element contains left side UI</returns>
        FrameworkElement GetLeftSideView();

        /// <summary>
        /// Gets the host's custom view in plugin.
        /// </summary>
        /// <param name="parentName">Container name in host.</param>
        /// <returns>Framework element contains custom UI</returns>
        FrameworkElement GetCustomView(string parentName);
    }
}
