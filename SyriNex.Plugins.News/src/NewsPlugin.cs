using System.AddIn;
using System.Windows;
using SyriNex.Plugin.View;

namespace SyriNex.Plugins.News
{
    /// <summary>
    /// The NewsPlugin class consists of code to be displayed on the right side position on the left side pane.
    ///  
    /// 
    /// [Attributes]
    /// AddIn: Qualifies which class to be instantiated as a plugin.
    ///     Path: A unique path to this plugin in this host.
    ///     Publisher: Company name.
    ///     Version: A version number.
    ///     
    /// </summary>
    [AddIn("com.10trader.plugins.news", Description = "Yahoo financial news plugin", Publisher = "SyriNex", Version = "1.0")]
    public class NewsPlugin : PluginBase
    {
        ///<summary>
        /// This will return a plugin information. If there is no other additional information, just return base class. 
        /// 
        /// key == "PermissionSet" -> Grant a permission set for this plugin
        /// key == "DisplayName" -> Display Name
        /// 
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Data string</returns>        
        public override string GetCustomData(string key)
        {
            switch (key)
            {

                case "DisplayName":
                    return "NEWS";
            }

            return base.GetCustomData(key);
        }

        ///<summary>
        /// This occurs when the view is first initialized.
        /// </summary>
        /// <returns>Must return a framework element as a new plugin user control object.</returns>      
        public override FrameworkElement GetLeftSideView()
        {
            return new NewsControl(this);
        }

    }
}
