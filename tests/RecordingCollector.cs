/*
 * Test collector that keeps every Collect call, in order, as a provider, reading and new-flag
 * tuple, so tests can assert how often and with what a provider collected.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using System;
using System.Collections.Generic;

namespace Tests
{
    public class RecordingCollector : IDataClassCollector
    {
        public List<Tuple<Provider, DataClass, bool>> Collected { get; } = new List<Tuple<Provider, DataClass, bool>>();

        public void Collect(Provider provider, DataClass dataClass, bool isNew)
        {
            Collected.Add(Tuple.Create(provider, dataClass, isNew));
        }
    }
}
