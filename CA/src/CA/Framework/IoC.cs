/*
 * Static service locator over one Castle Windsor container: RegisterContainer stores it and both
 * Resolve overloads forward to it, so it must be registered before any Resolve call.
 */
#region

using Castle.Windsor;

#endregion

namespace CA.Framework
{
    public static class IoC
    {
        private static IWindsorContainer container;

        public static void RegisterContainer(IWindsorContainer windsorContainer)
        {
            container = windsorContainer;
        }

        public static IWindsorContainer GetContainer()
        {
            return container;
        }

        public static T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public static T Resolve<T>(string name)
        {
            return container.Resolve<T>(name);
        }
    }
}
