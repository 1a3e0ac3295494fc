/*
 * Tests the real-time clock provider end to end and step by step: non-public methods are called by
 * reflection on one provider, a recording collector captures what is collected, and each test gets
 * its own temporary state file because xUnit builds a fresh class instance per test.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.RealTimeClock;
using IXVEVO.TouchpointAnalyticsClient.Providers.RealTimeClock;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class RealTimeClockProviderTests
    {
        /// <summary>
        /// Sample verbose time status; the parse tests read its Source, Phase Offset, Last Sync
        /// Error and Time since Last Good Sync Time entries.
        /// </summary>
        private const string W32TmOutput =
            "Leap Indicator: 0(no warning)\r\n" +
            "Stratum: 4 (secondary reference - syncd by (S)NTP)\r\n" +
            "Precision: -23 (119.209ns per tick)\r\n" +
            "Root Delay: 0.0312500s\r\n" +
            "Root Dispersion: 7.7787037s\r\n" +
            "ReferenceId: 0x0A000001 (source IP:  10.0.0.1)\r\n" +
            "Last Successful Sync Time: 12/14/2026 5:00:00 AM\r\n" +
            "Source: time.example.org,0x9\r\n" +
            "Poll Interval: 10 (1024s)\r\n" +
            "\r\n" +
            "Phase Offset: 2.5000000s\r\n" +
            "ClockRate: 0.0156250s\r\n" +
            "State Machine: 2 (Sync)\r\n" +
            "Time Source Flags: 0 (None)\r\n" +
            "Server Role: 0 (None)\r\n" +
            "Last Sync Error: 1 (The computer did not resync because no time data was available.)\r\n" +
            "Time since Last Good Sync Time: 254.6931520s\r\n";

        private readonly RealTimeClockProvider _provider = new RealTimeClockProvider();
        private readonly RecordingCollector _collector = new RecordingCollector();
        /// <summary>
        /// GetTempFileName creates an empty file, which ReadFile returns as empty, so the first
        /// CollectIfNew sees no cached reading.
        /// </summary>
        private readonly ProviderStateFile _stateFile = new ProviderStateFile(Path.GetTempFileName());

        private object Call(Type type, string name, params object[] args)
        {
            // GetMethod returns null for an unknown name, so a renamed method shows up as a null
            // reference.
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_provider, args);
        }

        [Fact]
        public void CollectNewDataClasses_WhenTheTimeServiceCannotBeQueried_SavesAndCollectsAStoppedReading()
        {
            _provider.CollectNewDataClasses(_stateFile, _collector);

            var collected = Assert.Single(_collector.Collected);
            Assert.Same(_provider, collected.Item1);
            Assert.True(collected.Item3);
            var reading = Assert.IsType<RealTimeClockDataClass>(collected.Item2);
            Assert.False(reading.W32TimeServiceRunning);
            Assert.NotEqual(default(DateTime), reading.DateTime);
            // Equal relies on the data class's Equals, which the next test shows ignores DateTime.
            Assert.Equal(reading, JsonConvert.DeserializeObject<RealTimeClockDataClass>(_stateFile.ReadFile()));
        }

        [Fact]
        public void CollectIfNew_CollectsAChangedReadingButNotOneThatDiffersOnlyInDateTime()
        {
            // The cache holds PhaseOffset 1, so the first call with PhaseOffset 2 counts as
            // changed.
            _stateFile.WriteToFile(JsonConvert.SerializeObject(new RealTimeClockDataClass { PhaseOffset = 1 }));
            var changed = new RealTimeClockDataClass { PhaseOffset = 2, DateTime = DateTime.Now };

            Call(typeof(Provider), "CollectIfNew", changed, _stateFile, _collector);
            // This is captured between the calls so the final assert proves the second call left
            // the file untouched.
            var stored = _stateFile.ReadFile();
            // This has the same PhaseOffset 2 but a default DateTime; the test expects it to equal
            // the stored reading, so it is neither collected nor saved.
            Call(typeof(Provider), "CollectIfNew", new RealTimeClockDataClass { PhaseOffset = 2 }, _stateFile, _collector);

            Assert.Same(changed, Assert.Single(_collector.Collected).Item2);
            Assert.Equal(JsonConvert.SerializeObject(changed), stored);
            Assert.Equal(stored, _stateFile.ReadFile());
        }

        [Fact]
        public void ParseSteps_ReadTheVerboseStatusByLinePosition()
        {
            // SetupDictionary stores its parse of the text in the provider's Dictionary, which the
            // Calculate steps then read.
            Call(typeof(RealTimeClockProvider), "SetupDictionary", W32TmOutput);
            var dictionary = _provider.Dictionary;

            Assert.Equal("time.example.org,0x9", Call(typeof(RealTimeClockProvider), "CalculateSyncSource", dictionary));
            Assert.Equal(2, Call(typeof(RealTimeClockProvider), "CalculatePhaseOffset", dictionary));
            // 254.6931520s is expected as 255, so the seconds are rounded, not truncated.
            Assert.Equal(255L, Call(typeof(RealTimeClockProvider), "CalculateTimeSinceLastGoodSync", dictionary));
            Assert.Equal(1, Call(typeof(RealTimeClockProvider), "CalculateLastSyncError", dictionary));
            // Previous PhaseOffset 5 and current 2 give 2 - 5 = -3; with no previous reading the
            // delta is the current offset, 2.
            Assert.Equal(-3L, Call(typeof(RealTimeClockProvider), "CalculateOffsetDelta", 2, new RealTimeClockDataClass { PhaseOffset = 5 }));
            Assert.Equal(2L, Call(typeof(RealTimeClockProvider), "CalculateOffsetDelta", 2, null));
        }

        [Fact]
        public void SetupDictionary_WithNoColon_GivesAnEmptyDictionary()
        {
            // Text with no colon is expected to leave Dictionary empty rather than throw.
            Call(typeof(RealTimeClockProvider), "SetupDictionary", "no status here\r\n");

            Assert.Empty(_provider.Dictionary);
        }
    }
}
