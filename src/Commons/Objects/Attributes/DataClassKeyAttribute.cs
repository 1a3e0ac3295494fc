/*
 * Tags a data class with a string key; the example program reads it to label printed readings.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKeyAttribute : Attribute
    {
        public string Key { get; }

        public DataClassKeyAttribute(string key)
        {
            Key = key;
        }
    }
}
