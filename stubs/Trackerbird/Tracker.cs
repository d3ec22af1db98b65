// Stand-in for the Trackerbird usage-tracking library. It sends no analytics: nothing
// is configured, written or sent.
namespace Trackerbird.Tracker
{
    /// <summary>
    /// The tracking configuration calls; each is accepted and does nothing.
    /// </summary>
    public static class TBConfig
    {
        public static void SetFilePath(string path)
        {
        }

        public static void CreateConfig(string callHomeUrl, string productId, string productVersion, string productBuildNumber, bool multiSessionEnabled)
        {
        }

        public static void SetCustomProperty(int propertyIndex, string value)
        {
        }
    }

    /// <summary>
    /// The tracking session calls; each is accepted and does nothing.
    /// </summary>
    public static class TBApp
    {
        public static void Start(bool checkForUpdates, bool sendEvents)
        {
        }

        public static void Stop(bool sync)
        {
        }

        public static void EventTrackTxt(string category, string eventName, string customValue, object sessionData, bool sync)
        {
        }
    }
}
