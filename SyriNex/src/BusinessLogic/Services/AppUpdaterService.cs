/*
 * Downloads an update installer into a per-operator temp folder with one shared WebClient, reports
 * acceptance of an update suggestion to the server, and runs the installer through a generated
 * command file. DownloadUpdate and StartUpdateInstallation meet at the same file path, so
 * installation has to follow a finished download. TryDeleteUpdateFilesSilent removes that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.ComponentModel;
using General.Common;
using IDisposable = System.IDisposable;

namespace SyriNex.BusinessLogic.Services
{
	public class AppUpdaterService : IAppUpdaterService
	{
		public const string UpdateFileName = "update.msi";
		public const string UpdateCmdFileName = "update.cmd";

		public string CurrentVersion { get; private set; }
		/// <summary>
		/// One client serves every download; CancelDownload disposes it.
		/// </summary>
		private readonly WebClient webClient = new WebClient();
		private DownloadProgressChangedEventHandler progressHandler;
		private AsyncCompletedEventHandler completedHandler;

		public AppUpdaterService()
		{
			CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		public void DownloadUpdate(string url, Action<long, long> downloadProgress, Action<Exception> completed)
		{
			// Detaching the previous call's handlers first keeps callbacks from repeated downloads
			// from piling up; on the first call the fields are null and removing them does
			// nothing.
			webClient.DownloadProgressChanged -= progressHandler;
			webClient.DownloadFileCompleted -= completedHandler;
			progressHandler = (sender, args) => downloadProgress(args.BytesReceived, args.TotalBytesToReceive);
			// args.Error is null on success, so completed then receives null.
			completedHandler = (sender, args) => completed(args.Error);
			webClient.DownloadProgressChanged += progressHandler;
			webClient.DownloadFileCompleted += completedHandler;
			// Writes to the same update.msi path each time, replacing an earlier download.
			webClient.DownloadFileAsync(new Uri(url), GetTempUpdateFilePath());
		}

		public void UpdateSuggestionAccepted(string operatorId, string productId)
		{
			// POST with an empty body; the operator and product IDs travel in the query string,
			// and GetResponse throws on a failed request or after the 30-second timeout.
			var request = WebRequest.Create(ApplicationContext.Current.Settings.ServerUrl + "UpdateSuggestion/AcceptUpdateSuggestion?operatorId=" + operatorId + "&productId=" + productId);
			request.ContentType = "application/x-www-form-urlencoded";
			request.Method = "POST";
			request.Timeout = 30 * 1000; // 30 seconds
			request.ContentLength = 0;

			request.GetResponse().Close();
		}

		/// <summary>
		/// Сбрасывает текущее скачивание обновления.
		/// </summary>
		public void CancelDownload()
		{
			// Each step is wrapped on its own, so a failed cancel still disposes the client.
			CommonServices.DoSafe(() => webClient.CancelAsync());
			CommonServices.DoSafe(() => webClient.Dispose());
		}

		/// <summary>
		/// Initializes updating process and safely closes application.
		/// </summary>
		public void StartUpdateInstallation()
		{
			string updateFilePath = GetTempUpdateFilePath();

			// Installation needs the downloaded file; without it nothing is written or started.
			if (!File.Exists(updateFilePath))
			{
				throw new InvalidOperationException("No update files has been found in order to proceed with update operation.");
			}

			string updateCommandPath = Path.Combine(GetTempFolder(), UpdateCmdFileName);

			// Passing false overwrites update.cmd with a single msiexec /i line for the quoted
			// installer path.
			using (StreamWriter writer = new StreamWriter(updateCommandPath, false))
			{
				// http://stackoverflow.com/questions/5983945/batch-script-to-install-msi-and-have-it-work-from-both-32-and-64-bit-interface
				writer.WriteLine("msiexec /i \"{0}\"", updateFilePath);
			}

			Process.Start(new ProcessStartInfo { FileName = updateCommandPath, WindowStyle = ProcessWindowStyle.Hidden });
		}

		public static void TryDeleteUpdateFilesSilent()
		{
			string updateFilePath = GetTempUpdateFilePath();

			try
			{
				if (File.Exists(updateFilePath))
				{
					File.Delete(updateFilePath);
				}
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError("Failed to delete application update file.", e);
			}
		}

		private static string GetTempFolder()
		{
			// Each path lookup creates the folder if it is missing, so callers can write into it
			// at once.
			var tempFolder = Path.Combine(Path.GetTempPath(), "10Trader " + ApplicationContext.Current.Settings.OperatorName);

			if (!Directory.Exists(tempFolder))
			{
				Directory.CreateDirectory(tempFolder);
			}

			return tempFolder;
		}

		private static string GetTempUpdateFilePath()
		{
			return Path.Combine(GetTempFolder(), UpdateFileName);
		}
	}
}
