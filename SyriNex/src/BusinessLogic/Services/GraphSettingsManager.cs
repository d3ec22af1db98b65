/*
 * Keeps graph settings in memory and persists them as indented JSON in graphs.json, under a
 * per-operator folder in the user's application data. Load must run before MergeForFirstRun or
 * Save, since it sets Settings. Read failures fall back to defaults, and write failures are logged
 * and leave the file as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using General.Common;
using Microsoft.Practices.TransientFaultHandling;
using Model;
using Model.Responses;
using Newtonsoft.Json;

namespace SyriNex.BusinessLogic.Services
{
	public class GraphSettingsManager : IUserSettingsService
	{
		public static readonly string SettingsDirectory;
		public static readonly string SettingsFilePath;

		public GraphsSettings Settings { get; private set; }

		public GraphsSettings Graph
		{
			get { return Settings; }
		}

		static GraphSettingsManager()
		{
			// Runs on first use of the type, so ApplicationContext settings must be ready by then;
			// a failed folder creation is only logged.
			SettingsDirectory = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
				"SyriNex " + ApplicationContext.Current.Settings.OperatorName, 
				"settings");

			SettingsFilePath = Path.Combine(SettingsDirectory, "graphs.json");

			try
			{
				if (!Directory.Exists(SettingsDirectory))
				{
					Directory.CreateDirectory(SettingsDirectory);
				}
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError(e.Message, e);
			}
		}

		public void Load()
		{
			try
			{
				if (File.Exists(SettingsFilePath))
				{
					var json = File.ReadAllText(SettingsFilePath);
					// A JSON text of null deserializes to null, which is replaced by defaults.
					Settings = JsonConvert.DeserializeObject<GraphsSettings>(json) ?? new GraphsSettings();
					// The configured default view mode overrides the stored one only when the file
					// was read; fresh defaults keep their own mode.
					if (ApplicationContext.Current.Settings.DefaultGraphsViewMode.HasValue)
						Settings.GraphsMode = ApplicationContext.Current.Settings.DefaultGraphsViewMode.Value;
				}
				else
				{
					Settings = new GraphsSettings();
				}
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError(e.Message, e);
				Settings = new GraphsSettings();
			}
		}

		/// <summary>
		/// A position that has no asset yet takes the default one (with its trade box type); the
		/// defaults for other view modes than the four positions are skipped.
		/// </summary>
		public void MergeForFirstRun(List<AssetsGraphLocation> defaultLocations)
		{
			if (defaultLocations == null)
				return;

			foreach (var location in defaultLocations)
			{
				if (!location.Location.IsFocusedOnACertainGraph())
					continue;

				var graphSettings = Settings.GetSettings(location.Location);
				// An asset that is already set is kept; the default's trade box type is copied
				// only together with its asset.
				if (string.IsNullOrEmpty(graphSettings.AssetName))
				{
					graphSettings.AssetName = location.AssetName;
					graphSettings.TradeBoxType = location.TradeBoxType;
				}
			}
		}

		public void Save()
		{
			try
			{
				var json = JsonConvert.SerializeObject(Settings, Formatting.Indented);
				// Replaces the whole file with the current settings.
				File.WriteAllText(SettingsFilePath, json, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError(e.Message, e);
			}
		}
	}
}
