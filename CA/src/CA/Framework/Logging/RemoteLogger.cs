/*
 * Sends error and fatal entries to a Loggly endpoint, tagged with the operator name and carrying
 * session and settings details; warnings are dropped.
 */
#region

using System;
using System.Collections.Generic;
using General.Common;
using SyriNex;

#endregion

namespace CA.Framework.Logging
{
    public class RemoteLogger : ILogger
    {
        private readonly Loggly.Logger logger;
        private readonly ApplicationContext appContext;

        public RemoteLogger(ApplicationContext context)
        {
            appContext = context;

            var logKey = CommonServices.GetValueFromConfig("ExternalLogKey");
            var logUrl = CommonServices.GetValueFromConfig("ExternalLogUrl");
            // The first argument joins key and operator, e.g. key K and operator Op give
            // K/tag/Op/; configuration and operator name are read once here, so later changes are
            // not picked up.
            logger = new Loggly.Logger(string.Format("{0}/tag/{1}/", logKey, appContext.Settings.OperatorName),
                logUrl);
        }

        public void Warn(string message)
        {
            //do nothing
        }

        public void Warn(string message, Exception exception)
        {
            //do nothing
        }

        public void LogError(string message)
        {
            logger.Log(message, "error", GetLogDetails());
        }

        public void LogError(string message, Exception exception)
        {
            // Unlike Fatal, an error with a null exception sends nothing.
            if (exception == null)
            {
                return;
            }

            logger.LogError(message, exception, GetLogDetails());
        }

        public void Fatal(string message, Exception exception)
        {
            logger.LogError(message, exception, GetLogDetails());
        }

        private Dictionary<string, object> GetLogDetails()
        {
            var ret = new Dictionary<string, object>();

            // Session is null before a login and after EndSession, so the user fields are then
            // left out while the settings fields are always added.
            if (appContext.Session != null)
            {
                ret.Add("username", appContext.Session.UserDetails.UserName);
                ret.Add("isDemo", appContext.Session.IsDemo);
            }

            ret.Add("operatorID", appContext.Settings.OperatorId);
            ret.Add("service", appContext.Settings.ServerUrl);
            ret.Add("appVersion", appContext.Settings.AppVersion);

            return ret;
        }
    }
}
