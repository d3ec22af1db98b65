/*
 * Contract that gives plugins version, user, culture and config values, plus error logging and
 * link navigation.
 */
using System.Collections.Generic;

namespace SyriNex.Plugin.View
{
    public interface IHostView
    {
        string Version { get; }
        
        UserDetails CurrentUser { get; }

        string CurrentCulture { get; }

        IDictionary<string, string> Configs { get; }

        void LogErrorMessage(string message);

        void NavigateToLink(string url);
    }
}
