/*
 * Logging contract with warning, error and fatal levels, implemented by the local, remote and
 * composite loggers.
 */
#region

using System;

#endregion

namespace CA.Framework.Logging
{
    public interface ILogger
    {
        void Warn(string message);
        void Warn(string message, Exception exception);

        void LogError(string message);
        void LogError(string message, Exception exception);

        void Fatal(string message, Exception exception);
    }
}
