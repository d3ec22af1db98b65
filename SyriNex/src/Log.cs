/*
 * Resolves the logger provider from the IoC container once, on first use of the class, and hands
 * out its default or named loggers.
 */
using CA.Framework;
using CA.Framework.Logging;

namespace SyriNex
{
    public static class Log
    {
        private static readonly ILoggerProvider Provider = IoC.Resolve<ILoggerProvider>();

        public static ILogger DefaultLogger => Provider.DefaultLogger;

        public static ILogger GetLogger(string name) => Provider.GetLogger(name);
    }
}
