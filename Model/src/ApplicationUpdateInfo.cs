/*
 * Carries the latest version string and an update file URL, both plain strings.
 */
namespace Model
{
    public class ApplicationUpdateInfo
    {
        public string LatestVersion { get; set; }
        public string UpdateFileUrl { get; set; }
    }
}
