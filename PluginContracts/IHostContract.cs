using System.AddIn.Contract;
using System.Collections.Generic;

namespace SyriNex.Plugin.Contracts
{
    /// <summary>
    /// The host's calls as they cross the AppDomain boundary. The current user crosses as its three
    /// names and the configs as a serializable copy, since each side has its own UserDetails.
    /// </summary>
    public interface IHostContract : IContract
    {
        string Version { get; }

        string UserName { get; }

        string FirstName { get; }

        string LastName { get; }

        string CurrentCulture { get; }

        Dictionary<string, string> Configs { get; }

        void LogErrorMessage(string message);

        void NavigateToLink(string url);
    }
}
