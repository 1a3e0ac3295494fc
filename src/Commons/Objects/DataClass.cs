/*
 * Base for provider readings: a settable timestamp and a fixed class version string.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    public abstract class DataClass
    {
        public abstract DateTime DateTime { get; set; }
        public abstract string ClassVersion { get; }
    }
}
