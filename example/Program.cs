/*
 * Runs the real-time clock provider once from the console: the provider checks its reading against
 * a state file and passes any new one to Collect, which prints it.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.Providers.RealTimeClock;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Example
{
    /// <summary>
    /// Does the host's part: hands the provider a state file and this collector, which prints each
    /// reading it gets.
    /// </summary>
    public class Program : IDataClassCollector
    {
        public static void Main(string[] args)
        {
            BasicConfigurator.Configure();
            var provider = new RealTimeClockProvider();
            // The path comes from the first argument, else the provider name plus .json in the
            // working directory.
            var providerStateFile = new ProviderStateFile(args.Length > 0 ? args[0] : provider.Name + ".json");
            provider.CollectNewDataClasses(providerStateFile, new Program());
        }

        public void Collect(Provider provider, DataClass dataClass, bool isNew)
        {
            // Every collected class needs DataClassKeyAttribute, or reading Key throws on null.
            var key = dataClass.GetType().GetCustomAttribute<DataClassKeyAttribute>().Key;
            Console.WriteLine($"{provider.Name} {key} {dataClass.ClassVersion} {isNew} {JsonConvert.SerializeObject(dataClass)}");
        }
    }
}
