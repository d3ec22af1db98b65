/*
 * Process-wide holder of the current settings and user session, reached through Current; starting
 * a demo or live session builds a UserSession and overlays login data onto Settings.
 */
#region

using Model.Responses;

#endregion

namespace SyriNex
{
    public class ApplicationContext
    {
        public static readonly ApplicationContext Current = new ApplicationContext();

        public GlobalSettings Settings { get; private set; }
        public UserSession Session { get; private set; }

        protected ApplicationContext()
        {
            Settings = new GlobalSettings();
        }

        public void StartDemoSession(string userName, LoginResponse loginResponse)
        {
            StartSession(userName, loginResponse, true);
        }

        public void StartLiveSession(string userName, LoginResponse loginResponse)
        {
            StartSession(userName, loginResponse, false);
        }

        public void EndSession()
        {
            // Replacing Settings rereads configuration, dropping login data and any offset set
            // through SetTimeOffset.
            Session = null;
            Settings = new GlobalSettings();
        }

        private void StartSession(string userName, LoginResponse loginResponse, bool isDemo)
        {
            // A new session replaces any existing one without resetting Settings, so fields
            // Initialize leaves alone, such as ExternalServerUrl outside CySec mode, keep earlier
            // values.
            Session = new UserSession(userName, loginResponse, isDemo);
            Settings.Initialize(loginResponse);
        }

        public void SetTimeOffset(long millisecondsOffset)
        {
            Settings.TimeOffsetMilliseconds = millisecondsOffset;
        }
    }
}
