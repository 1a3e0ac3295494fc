/*
 * Base for data providers; a subclass's reading goes through CollectIfNew, which forwards it only
 * when it differs from the JSON last saved in the state file.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using Newtonsoft.Json;
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    public abstract class Provider
    {
        public abstract string Name { get; }

        public abstract Type DataClassType { get; }

        public abstract WindowsEventCodes DefaultErrorCode { get; }

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        protected void CollectIfNew(DataClass dataClass, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            var cachedRawData = providerStateFile.ReadFile();
            // An empty or missing file yields null, so nothing cached is compared.
            var cachedData = string.IsNullOrEmpty(cachedRawData) ? null : JsonConvert.DeserializeObject(cachedRawData, DataClassType);

            if (dataClass.Equals(cachedData)) return;

            // The reading is saved before collecting, so a throwing collector still leaves it
            // stored.
            providerStateFile.WriteToFile(JsonConvert.SerializeObject(dataClass));
            dataClassCollector.Collect(this, dataClass, true);
        }
    }
}
