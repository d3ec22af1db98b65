using System;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The program's version and the download and start of its update.
    /// </summary>
    public interface IAppUpdaterService
    {
        string CurrentVersion { get; }

        void DownloadUpdate(string url, Action<long, long> downloadProgress, Action<Exception> completed);

        void CancelDownload();

        void StartUpdateInstallation();

        void UpdateSuggestionAccepted(string operatorId, string productId);
    }
}
