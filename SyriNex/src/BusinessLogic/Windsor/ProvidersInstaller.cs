/*
 * Registers the app's core components with the Castle Windsor container: logging, history,
 * updater, services provider, signal providers, the app controller, the server connector and the
 * windows. Windsor's default lifestyle is singleton, so unless configured otherwise each of these
 * resolves to one shared instance.
 */
namespace SyriNex.BusinessLogic.Windsor
{
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using CA.Framework.History;
    using CA.Framework.Logging;
    using CA.Framework.Signals;
    using CA.Framework.Trading;

    using RALTAFEN.ClientHistoryProvider;

    using PELDEVIA.ZalteZa;

    using SyriNex.BusinessLogic.Services;
    using SyriNex.BusinessLogic.Services.Implementations;

    /// <summary>
    /// A class that implements IWindsorInstaller - providers installer.
    /// </summary>
    public class ProvidersInstaller : IWindsorInstaller
    {
        #region Public Methods

        /// <summary>
        /// Install method - registers core services and components.
        /// </summary>
        /// <param name="container">Container to register in.</param>
        /// <param name="store">Configuration store.</param>
        public void Install(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
        {
            // Register a global logger provider
            container.Register(Component.For<ILoggerProvider>().ImplementedBy<CompositeLoggerProvider>());

            container.Register(Component.For<IClientHistoryProvider>().ImplementedBy<MPClientHistoryProvider>());
            container.Register(Component.For<IClientUpdaterProviderServices>().ImplementedBy<ZalteZa>());
            // Resolving IServicesProvider runs the AppServicesProvider constructor, which creates
            // every service and loads user settings.
            container.Register(Component.For<IServicesProvider>().ImplementedBy<AppServicesProvider>());
            container.Register(Component.For<ISignalProviderService>().ImplementedBy<SignalProviderService>());
            container.Register(Component.For<AppController>().ImplementedBy<AppController>());

            // The factory reads ServerUrl when the connector is first resolved, not when this
            // installer runs. IsDefault makes this named registration the one returned when
            // IServicesConnector is requested without a name.
            container.Register(Component.For<IServicesConnector>().UsingFactoryMethod(() => new SWSConnector(ApplicationContext.Current.Settings.ServerUrl)).Named("SyriNex").IsDefault());
            // Windows are registered under their own concrete types, so callers resolve them by
            // class.
            container.Register(Component.For<MainWindow>());
            container.Register(Component.For<NoConnectionWindow>());
            container.Register(Component.For<MaintenanceModeWindow>());
            container.Register(Component.For<MarketIsClosedWindow>());
        }

        #endregion
    }
}
