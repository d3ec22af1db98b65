/*
 * Writes log calls to an NLog logger obtained by name, mapping LogError to NLog's Error level and
 * passing the other levels straight through.
 */
#region

using System;
using NLog;

#endregion

namespace CA.Framework.Logging
{
    public class LocalLogger : ILogger
    {
        private readonly Logger logger;

        public LocalLogger(string name)
        {
            // The name given here, such as CA for the default logger, selects which NLog rules
            // apply to this logger.
            logger = LogManager.GetLogger(name);
        }

        public void Warn(string message)
        {
            logger.Warn(message);
        }

        public void Warn(string message, Exception exception)
        {
            logger.Warn(message, exception);
        }

        public void LogError(string message)
        {
            logger.Error(message);
        }

        public void LogError(string message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void Fatal(string message, Exception exception)
        {
            logger.Fatal(message, exception);
        }
    }
}
