using System;
using System.IO;
using System.Text;
using General.Common;
using Microsoft.Practices.TransientFaultHandling;
using Model;
using Newtonsoft.Json;

namespace SyriNex.BusinessLogic.Services
{
	public class GraphSettingsManager
	{
		public static readonly string SettingsDirectory;
		public static readonly string SettingsFilePath;

		public GraphsSettings Settings { get; private set; }

		static GraphSettingsManager()
		{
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
					Settings = JsonConvert.DeserializeObject<GraphsSettings>(json) ?? new GraphsSettings();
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

		public void Save()
		{
			try
			{
				var json = JsonConvert.SerializeObject(Settings, Formatting.Indented);
				File.WriteAllText(SettingsFilePath, json, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError(e.Message, e);
			}
		}
	}
}
