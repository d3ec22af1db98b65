/*
 * Login request payload: provider, credentials, application version, installed plugins and demo
 * mode.
 */
using System;

namespace Model
{
    public class LoginData
    {
        public Guid ProductId { get; set; }
        public Guid? ProviderID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string AppVersion { get; set; }
        public string[] InstalledPlugins { get; set; }
        public DemoMode DemoMode { get; set; }

        /// <summary>
        /// Only the provider, user, password and version are set here; ProductId stays Guid.Empty,
        /// InstalledPlugins stays null and DemoMode stays None.
        /// </summary>
        public LoginData(Guid pID, string user, string pass, string appVersion)
        {
            ProviderID = pID;
            Username = user;
            Password = pass;
            AppVersion = appVersion;
        }
    }
}
