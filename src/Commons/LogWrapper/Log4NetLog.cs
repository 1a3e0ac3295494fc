/*
 * Forwards each logging call unchanged to the wrapped log4net logger; because the class is
 * internal, other assemblies reach it only through LogManager.GetLogger.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    internal class Log4NetLog : ILog
    {
        private readonly log4net.ILog _log;

        public Log4NetLog(log4net.ILog log)
        {
            _log = log;
        }

        public void Error(string message)
        {
            _log.Error(message);
        }

        public void Warn(string message)
        {
            _log.Warn(message);
        }

        public void Warn(string message, Exception exception)
        {
            _log.Warn(message, exception);
        }
    }
}
