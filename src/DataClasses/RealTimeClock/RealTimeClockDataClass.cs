/*
 * Holds one real-time-clock reading taken from the Windows time service, serialized to JSON with
 * numeric property names "1" to "6" and registered under data-class key "7.18" at version "1.1".
 * The provider fills it from parsed w32tm output and stores it as JSON in its state file. Equality
 * and hashing cover the six measured fields but not DateTime, so two readings that differ only in
 * their timestamp compare equal.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using Newtonsoft.Json;
using System;

namespace IXVEVO.TouchpointAnalyticsClient.DataClasses.RealTimeClock
{
    [DataClassKey("7.18")]
    public class RealTimeClockDataClass : DataClass
    {
        public override DateTime DateTime { get; set; }
        public override string ClassVersion => "1.1";
        
        [JsonProperty("1")]
        public string SyncSource { get; set; }
        
        [JsonProperty("2")]
        public int? PhaseOffset { get; set; }
        
        [JsonProperty("3")]
        public long? TimeSinceLastGoodSync { get; set; }
        
        [JsonProperty("4")]
        public int? LastSyncError { get; set; }

        [JsonProperty("5")]
        public long? OffsetDelta { get; set; }

        [JsonProperty("6")]
        public bool W32TimeServiceRunning { get; set; }

        /// <summary>
        /// The defaults describe a running time service with no measurements yet; the provider
        /// clears the flag only when its service check fails.
        /// </summary>
        public RealTimeClockDataClass()
        {
            W32TimeServiceRunning = true;
            SyncSource = null;
            PhaseOffset = null;
            TimeSinceLastGoodSync = null;
            LastSyncError = null;
            OffsetDelta = null;
        }

        /// <summary>
        /// Nullable fields compare equal when both are null, while a null and a value are unequal.
        /// </summary>
        protected bool Equals(RealTimeClockDataClass other)
        {
            return string.Equals(SyncSource, other.SyncSource) && 
                   PhaseOffset == other.PhaseOffset && 
                   TimeSinceLastGoodSync == other.TimeSinceLastGoodSync && 
                   LastSyncError == other.LastSyncError &&
                   OffsetDelta == other.OffsetDelta &&
                   W32TimeServiceRunning == other.W32TimeServiceRunning;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((RealTimeClockDataClass) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-xor wrap on overflow instead of throwing; null
            // nullable fields contribute 0 through their GetHashCode.
            unchecked
            {
                var hashCode = (SyncSource != null ? SyncSource.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ PhaseOffset.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeSinceLastGoodSync.GetHashCode();
                hashCode = (hashCode * 397) ^ LastSyncError.GetHashCode();
                hashCode = (hashCode * 397) ^ OffsetDelta.GetHashCode();
                hashCode = (hashCode * 397) ^ W32TimeServiceRunning.GetHashCode();
                return hashCode;
            }
        }
    }
}
