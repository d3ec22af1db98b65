/*
 * Hands out CompositeLoggers bound to ApplicationContext.Current: one shared default named CA,
 * created when the type is first used, and a new instance for each GetLogger call.
 */
#region

using SyriNex;

#endregion

namespace CA.Framework.Logging
{
    public class CompositeLoggerProvider : ILoggerProvider
    {
        private static readonly ILogger Logger = new CompositeLogger("CA",
            ApplicationContext.Current);

        public ILogger DefaultLogger
        {
            get { return Logger; }
        }

        public ILogger GetLogger(string name)
        {
            return new CompositeLogger(name, ApplicationContext.Current);
        }
    }
}
