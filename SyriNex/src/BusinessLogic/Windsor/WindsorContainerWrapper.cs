namespace SyriNex.BusinessLogic.Windsor
{
    using Castle.Windsor;

    using CA.Framework;

    /// <summary>
    /// Creates the program's IoC container with everything ProvidersInstaller registers.
    /// </summary>
    public static class WindsorContainerWrapper
    {
        public static void Register()
        {
            var container = new WindsorContainer();
            container.Install(new ProvidersInstaller());

            IoC.RegisterContainer(container);
        }
    }
}
