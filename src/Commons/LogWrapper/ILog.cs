/*
 * Logging interface for errors and warnings, with or without an exception.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    public interface ILog
    {
        void Error(string message);
        void Warn(string message);
        void Warn(string message, Exception exception);
    }
}
