/*
 * Fans each log call out to zero, one or two inner loggers, chosen once in the constructor from
 * the LoggingMode configuration value; local output goes to a LocalLogger and remote output to a
 * RemoteLogger.
 */
#region

using System.Collections.Generic;
using General.Common;
using SyriNex;

#endregion

namespace CA.Framework.Logging
{
    public class CompositeLogger : ILogger
    {
        private readonly List<ILogger> loggers = new List<ILogger>();

        public LoggingMode Mode { get; private set; }

        public CompositeLogger(string name, ApplicationContext context)
        {
            var loggingMode = CommonServices.GetValueFromConfig("LoggingMode");

            // If the value is missing or fails to parse, Mode stays at its default None and the
            // list stays empty, so every method does nothing.
            var modeAsEnum = LoggingMode.None;
            if (System.Enum.TryParse(loggingMode, out modeAsEnum))
            {
                Mode = modeAsEnum;
            }

            // Enum.TryParse also accepts numeric text, so an undefined number such as 7 parses but
            // matches no case and likewise leaves no loggers.
            switch (Mode)
            {
                case LoggingMode.Local:
                    loggers.Add(new LocalLogger(name));
                    break;
                case LoggingMode.Remote:
                    loggers.Add(new RemoteLogger(context));
                    break;
                case LoggingMode.LocalAndRemote:
                    loggers.Add(new LocalLogger(name));
                    loggers.Add(new RemoteLogger(context));
                    break;
            }
        }

        public void Warn(string message)
        {
            loggers.ForEach(x => x.Warn(message));
        }

        public void Warn(string message, System.Exception exception)
        {
            loggers.ForEach(x => x.Warn(message, exception));
        }

        public void LogError(string message)
        {
            loggers.ForEach(x => x.LogError(message));
        }

        public void LogError(string message, System.Exception exception)
        {
            loggers.ForEach(x => x.LogError(message, exception));
        }

        public void Fatal(string message, System.Exception exception)
        {
            loggers.ForEach(x => x.Fatal(message, exception));
        }
    }
}
