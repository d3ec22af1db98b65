using CA.Framework;
using System;
using System.AddIn.Hosting;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using SyriNex.BusinessLogic.Services;
using SyriNex.PluginHost.View;

namespace SyriNex.BusinessLogic
{
    /// <summary>
    /// Keeps every discovered add-in in a container, but only those activated by LoadPlugins
    /// survive; InitializePluginsStore must run before LoadPlugins.
    /// </summary>
    public sealed class MafPluginsService : IPluginsService
    {
        private static readonly string PluginsPipelineDirectory = Path.Combine(Environment.CurrentDirectory, "plugins", "pipeline");

        // name of the plugins directory - this was stated in config file, meh
        private static readonly string[] PluginDirectories = new[] { Path.Combine(Environment.CurrentDirectory, "plugins", "storage"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SyriNex", "plugins", "storage") };

        // holds the plugins (host side adapters)
        private BlockingCollection<PluginContainer> pluginContainers = new BlockingCollection<PluginContainer>();

        public void InitializePluginsStore()
        {
            // Without the pipeline directory AddInStore cannot build its store, so the method
            // returns and the container list stays empty.
            if (!Directory.Exists(PluginsPipelineDirectory))
            {
                Log.DefaultLogger.Warn("No plugins can be loaded as the pipeline directory is missing.");
                return;
            }

            // take only existing directories
            var pluginDirectories = PluginDirectories.Where(Directory.Exists).ToList();

            // clean up the db
            var warningDuringDbInit = new List<string>(AddInStore.Rebuild(PluginsPipelineDirectory));
            // Rebuild covers the pipeline only; each add-in directory has to be registered
            // separately before FindAddIns can see it.
            foreach (var directory in pluginDirectories)
            {
                warningDuringDbInit.AddRange(AddInStore.UpdateAddIns(directory));
            }

            // Store warnings are only logged, so a bad add-in is skipped without stopping the
            // others.
            if (warningDuringDbInit.Count > 0)
            {
                Log.DefaultLogger.Warn("Warning messages while loading plugins: " + string.Join("; ", warningDuringDbInit));
            }

            // get all AddInTokens in the specified directory.
            var tokens = new List<AddInToken>();
            foreach (var directory in pluginDirectories)
            {
                // The same add-in in both directories yields two tokens with one name, and later
                // lookups by name only ever pick the first.
                tokens.AddRange(AddInStore.FindAddIns(typeof(IPluginView), PluginsPipelineDirectory, directory));
            }

            // create add-ins instances.
            foreach (var token in tokens)
            {
                // if we didn't plan what to do with this add-in, don't need to run it since otherwise it might mess up the UI with empty windows
                // all the work is in "LoadPlugins", which is called from the fter the UI is ready.
                pluginContainers.Add(new PluginContainer { Token = token });
            }
        }

        /// <summary>
        /// Activates only the add-ins named in pluginsData, drops every container that is not
        /// activated, then calls Load on each survivor.
        /// </summary>
        public void LoadPlugins(IEnumerable<Model.PluginData> pluginsData)
        {
            // if no actual plugins to load, create dummy "blank" list
            if (pluginsData == null) pluginsData = new List<Model.PluginData>();

            // Each call adds another handler to the same domain event, so calling LoadPlugins
            // twice logs every unhandled exception twice.
            ListenAppDomainErrors();

            // CreatePluginLogger adds targets and rules to this configuration, so it must exist
            // before any plugin is activated.
            if (NLog.LogManager.Configuration == null)
            {
                NLog.LogManager.Configuration = new NLog.Config.LoggingConfiguration();
            }

            // load requested plugins
            PluginContainer container;
            foreach (var pluginData in pluginsData)
            {
                // Names with no matching token are skipped; a duplicate name activates the same
                // container again and overwrites its Plugin and Bridge.
                container = pluginContainers.FirstOrDefault(x=>x.Token.Name==pluginData.Name);
                if (container == null) continue;
                ActivatePlugin(container, pluginData); 
            }

            // remove plugins that do not have plugin view, aka plugins that we didn't get from the server and are thus not supposed to be loaded
            // no point in going over not-activated plugins in the setup phase
            BlockingCollection<PluginContainer> tempList = new BlockingCollection<PluginContainer>();
            // A failed activation leaves Plugin null, so this also drops plugins that threw in
            // ActivatePlugin.
            foreach (var activeContainer in pluginContainers.Where(x=>x.Plugin != null))
            {
                tempList.Add(activeContainer);
            }
            // The field is replaced rather than cleared, so enumerables handed out earlier by the
            // Get methods keep reading the old collection.
            pluginContainers = tempList;

            // not sure this is still needed, too much noise in nlog...
            NLog.LogManager.ReconfigExistingLoggers();

            // let each plugin set up itself
            foreach (var pluginContainer in pluginContainers)
            {
                // Load runs only after all activations and the logger reconfiguration, so every
                // plugin's logger is already wired when it starts.
                SetUpPlugin(pluginContainer);
            }
        }

        /// Just make sure there's control of exceptions from foreign domains
        private void ListenAppDomainErrors()
        {
            // The handler only logs; an unhandled exception still ends the process.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                var appDomain = sender as AppDomain;
                if (appDomain == null) return;

                // Controller is null for a container not (or not fully) activated; it is skipped.
                var container = pluginContainers.FirstOrDefault(x => x.Controller != null && x.Controller.AppDomain == appDomain);
                if (container != null)
                {
                    var ex = (Exception)args.ExceptionObject;
                    container.Bridge.Logger.Error("Unhandled exception: " + ex.Message, ex);
                }
            };
        }

        /// Call activate for plugin, catching the (possible) exceptions this may throw
        private void ActivatePlugin(PluginContainer container, Model.PluginData pluginData)
        {
            // A failure at any step leaves the container partly filled; only a null Plugin removes
            // it later.
            try
            {
                // get the plugin object and the controller - this is the add-in object living in the foreign app domain,
                // but activity here is transparent due to serialization voodoo
                container.Plugin = container.Token.Activate<IPluginView>(AddInSecurityLevel.FullTrust);
                // The controller ties the plugin to its AppDomain so that unhandled exceptions can
                // be routed to the matching plugin log.
                container.Controller = AddInController.GetAddInController(container.Plugin);

                // create infrastructure
                var configs = pluginData != null ? pluginData.Configs : new Dictionary<string, string>();
                // The bridge is built after activation, so a plugin that fails to activate never
                // gets a logger or user details.
                container.Bridge = CreatePluginBridge(container.Token, configs);
            }
            catch (Exception ex)
            {
                Log.DefaultLogger.LogError("Failed to activate plugin: " + container.Token.Name, ex);
            }
        }

        /// <summary>
        /// Builds a restricted set: reads limited to the plugin directories, and full access to
        /// this plugin's own logs.txt only.
        /// </summary>
        private System.Security.PermissionSet GetPluginPermissions(PluginContainer container, Model.PluginData pluginData)
        {
            var pSet = new System.Security.PermissionSet(PermissionState.None);
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.UnmanagedCode));
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.BindingRedirects));
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.RemotingConfiguration));
            pSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.SerializationFormatter));
            pSet.AddPermission(new EnvironmentPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new IsolatedStorageFilePermission(PermissionState.Unrestricted));

            var fileIOPermission = new FileIOPermission(PermissionState.None);
            foreach (var dir in PluginDirectories)
            {
                fileIOPermission.AddPathList(FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery, dir);
            }
            // This path has to match the FileTarget file name in CreatePluginLogger, or the plugin
            // is refused access to its own log.
            fileIOPermission.AddPathList(FileIOPermissionAccess.AllAccess,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "SyriNex", "Plugins", "logs", container.Token.Name, "logs.txt"));
            pSet.AddPermission(fileIOPermission);

            pSet.AddPermission(new UIPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new MediaPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new ReflectionPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new TypeDescriptorPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new WebBrowserPermission(PermissionState.Unrestricted));

            pSet.AddPermission(new System.Net.DnsPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new System.Net.SocketPermission(PermissionState.Unrestricted));
            pSet.AddPermission(new System.Net.WebPermission(PermissionState.Unrestricted));
            return pSet;
        }

        /// Load the given plugin, passing it details as set before
        private void SetUpPlugin(PluginContainer pluginContainer)
        {
            try
            {
                // Plugin is not null here because LoadPlugins dropped every container that failed
                // to activate.
                pluginContainer.Plugin.Load(pluginContainer.Bridge);
            }
            catch (Exception ex)
            {
                // The bridge logger talks across the domain and can throw too, so the host log is
                // the fallback.
                try
                {
                    pluginContainer.Bridge.Logger.Error("Failed to setup plugin", ex);
                }
                catch
                {
                    Log.DefaultLogger.LogError("Failed to setup plugin: " + pluginContainer.Token.Name, ex);
                }
            }
        }

        /// Construct the bridge that is to be passed to each given plugin
        private HostBridge CreatePluginBridge(AddInToken token, IDictionary<string, string> configs)
        {
            // create bridge
            return new HostBridge
            {
                // logger 
                Logger = CreatePluginLogger(token.Name),

                // server version
                Version = AppController.Services.Updater.CurrentVersion,

                // user provided to make it show associated data
                CurrentUser = new UserDetails
                {
                    UserName = ApplicationContext.Current.Session.UserDetails.UserName,
                    FirstName = ApplicationContext.Current.Session.UserDetails.TraderFirstName,
                    LastName = ApplicationContext.Current.Session.UserDetails.TraderLastName
                },

                //current culture
                CurrentCulture = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture.Name,

                // provide plugin with its configuration
                Configs = configs
            };
        }

        /// Create NLog logger, base on assumption that plugin name is unique
        private NLog.Logger CreatePluginLogger(string pluginName)
        {
            // create directory for target file
            var logsDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "SyriNex", "Plugins", "logs", pluginName);
            // The FileTarget does not create this directory itself, so it is created here before
            // the target is set up.
            if (!Directory.Exists(logsDir)) Directory.CreateDirectory(logsDir);

            var target = new NLog.Targets.FileTarget
            {
                Layout = "${longdate}|${message}${newline}${exception:maxInnerExceptionLevel=5:format=tostring}",
                Encoding = System.Text.Encoding.UTF8,
                KeepFileOpen = false,
                FileName = "${specialfolder:folder=ApplicationData}/SyriNex/Plugins/logs/" + pluginName + "/logs.txt"
            };
            // The target name comes from the plugin name, so two plugins with the same name would
            // collide here.
            NLog.LogManager.Configuration.AddTarget(pluginName + "-FileTarget", target);

            // create logger based on configuration
            // for simplicity let UID be logger name
            var loggerName = Guid.NewGuid().ToString("N");
            // Only loggers whose name equals this GUID match the rule, so each plugin writes only
            // to its own file.
            var rule = new NLog.Config.LoggingRule(loggerName, NLog.LogLevel.Debug, target);
            NLog.LogManager.Configuration.LoggingRules.Add(rule);

            // ReconfigExistingLoggers in LoadPlugins applies the added rules to loggers that
            // already exist.
            return NLog.LogManager.GetLogger(loggerName);
        }

        /// Shutdown all known plugins
        public void Shutdown()
        {
            // Plugins that failed Unload are logged and skipped, so one failure does not stop the
            // rest from shutting down.
            foreach (var pluginContainer in pluginContainers)
            {
                try
                {
                    pluginContainer.Plugin.Unload();
                }
                catch (Exception ex)
                {
                    Log.DefaultLogger.LogError("Failed to shutdown plugin: " + pluginContainer.Token.Name, ex);
                }
            }
        }

        /// Give away list of all plugins
        public IEnumerable<string> GetPluginNamesList()
        {
            return pluginContainers.Select(x=>x.Token.Name);
        }

        public IEnumerable<AddInToken> GetPluginTokens()
        {
            return pluginContainers.Select(x=>x.Token);
        }

        public IEnumerable<IPluginView> GetPlugins()
        {
            return pluginContainers.Select(x=>x.Plugin);
        }
    }

    /// All knowledge about a plugin, to be used within one object that supplies matching methods
    sealed class PluginContainer
    {
        /// Name in the db
        public AddInToken Token { get; set; }

        /// The object that lives within the foreign domain
        public IPluginView Plugin { get; set; }

        /// Bridge that answer all host related questions
        public HostBridge Bridge { get; set; }

        /// The controller that operates the remote plugin
        public System.AddIn.Hosting.AddInController Controller { get; set; }
    }
}
