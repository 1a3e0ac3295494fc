/*
 * Receives each reading a provider passes on, with a flag marking it new.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    public interface IDataClassCollector
    {
        void Collect(Provider provider, DataClass dataClass, bool isNew);
    }
}
