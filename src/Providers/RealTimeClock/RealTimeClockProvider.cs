/*
 * Builds a RealTimeClockDataClass reading by first checking that the W32Time service is running,
 * then running w32tm with a verbose status query and parsing its text. Each output line that holds
 * a colon becomes a dictionary entry numbered from 1 in order. Fixed positions 8, 10, 15 and 16
 * are read for the sync source, phase offset, last sync error and time since last good sync. The
 * offset delta compares the new phase offset with the one in the reading cached as JSON in the
 * provider state file. When the service is not running, a reading holding only the flag and time
 * is stored and collected at once, while a w32tm failure or an empty parse stops collection after
 * logging.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.RealTimeClock;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.RealTimeClock
{
    public class RealTimeClockProvider : Provider
    {
        private readonly ILog LOG = LogManager.GetLogger(typeof(RealTimeClockProvider));
        /// <summary>
        /// Holds the values from the last parse, keyed by line position from 1. It is null until a
        /// parse runs and is replaced on each parse.
        /// </summary>
        private Dictionary<int, string> _dictionary;
        
        public Dictionary<int, string> Dictionary
        {
            get { return _dictionary; }
        }

        public override string Name => "RealTimeClock";
        
        public override Type DataClassType => typeof(RealTimeClockDataClass);
        
        public override WindowsEventCodes DefaultErrorCode => WindowsEventCodes.RealTimeClockUndefined;

        private void SetupDictionary(string input)
        {
            // Dot does not match a newline, so each match lies on one line. The lazy first group
            // stops at the first colon, and the second group takes the rest of the line, so a
            // value keeps any later colons. A line without a colon gives no match, which shifts
            // the numbering of every later line.
            var regex = new Regex("(.+?)\\:(.+)[\\n]?");
            var mc = regex.Matches(input);

            _dictionary = new Dictionary<int, string>();
            var i = 0;

            foreach (Match m in mc)
            {
                var key = m.Groups.Count > 2 ? m.Groups[1].ToString().Trim() : "INVALID";
                var value = m.Groups.Count > 2 ? m.Groups[2].ToString().Trim() : "INVALID";

                // The text before the colon is dropped, and entries are numbered by match order,
                // so only position identifies a field and no duplicate key can arise.
                _dictionary.Add(++i, value);
            }
        }
        
        /// <summary>
        /// Virtual, so a subclass can return prepared text instead of starting the process.
        /// </summary>
        protected virtual string GetW32TmOutput()
        {
            var startInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = $"{Environment.GetFolderPath(Environment.SpecialFolder.System)}\\w32tm.exe",
                Arguments = "/query /status /verbose",
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
            
                // A nonzero exit code yields null after logging, and the caller treats that as no
                // reading.
                if (process.ExitCode != 0)
                {
                    var message = "w32tm didn't return 0 as ExitCode";
                    LOG.Error(message);
                    EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.RealTimeClockCMDExitError);
                    return null;
                }
            
                return process.StandardOutput.ReadToEnd();
            }
        }

        public override void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            var cachedRawData = providerStateFile.ReadFile();
            // Holds the last stored reading, or null when the state file is empty; only its phase
            // offset is used, as the base for the offset delta.
            var cachedData = string.IsNullOrEmpty(cachedRawData) ? null : JsonConvert.DeserializeObject<RealTimeClockDataClass>(cachedRawData);
            var data = new RealTimeClockDataClass();

            if (!TimeServiceRunning())
            {
                data.DateTime = DateTime.Now;
                data.W32TimeServiceRunning = false;
                providerStateFile.WriteToFile(JsonConvert.SerializeObject(data));
                dataClassCollector.Collect(this, data, true);
                return;
            }
            
            string output;
            
            try
            {
                output = GetW32TmOutput();
            }
            catch (Exception e)
            {
                var message = "Error executing w32tm: " + e;

                LOG.Warn(message);
                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.RealTimeClockCMDExitError);
                return;
            }
            
            // Null here means w32tm exited with a nonzero code, which is already logged, so
            // nothing is collected.
            if (output == null) return;

            SetupDictionary(output);

            if (_dictionary.Count == 0)
            {
                var message = "Unable to properly construct a dictionary from w32tm output";
                LOG.Error(message);
                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.RealTimeClockDictionarySetupError);
                return;
            }

            // PhaseOffset must be set before OffsetDelta, which reads its Value. A missing
            // position or unparsable text throws into the catch, which logs the error and still
            // passes the partly filled reading to CollectIfNew, with DateTime unset because it is
            // assigned last.
            try
            {
                data.LastSyncError = CalculateLastSyncError(_dictionary);
                data.SyncSource = CalculateSyncSource(_dictionary);
                data.TimeSinceLastGoodSync = CalculateTimeSinceLastGoodSync(_dictionary);
                data.PhaseOffset = CalculatePhaseOffset(_dictionary);
                data.OffsetDelta = CalculateOffsetDelta(data.PhaseOffset.Value, cachedData);
                data.DateTime = DateTime.Now;
            }
            catch (Exception e)
            {
                var message = "Unable to parse output from w32tm";
                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.RealTimeClockW32TimeError);
                LOG.Warn(message, e);
            }
            
            CollectIfNew(data, providerStateFile, dataClassCollector);
        }

        private bool TimeServiceRunning()
        {
            try
            {
                using (var sc = new ServiceController("W32Time"))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception e)
            {
                // Any failure to query the service, such as the service not existing, is logged
                // and counted as not running.
                var message = "ServiceController is not running: " + e;
                LOG.Warn(message);
                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.RealTimeClockW32TimeServiceError);
                return false;
            }
        }

        private long CalculateOffsetDelta(int currentPhaseOffset, RealTimeClockDataClass oldDataClass)
        {
            // With no cached reading the whole offset is the delta, and a cached reading without
            // an offset counts as 0. Example: a cached 12 and a current 15 give 3, and no cache
            // gives 15.
            if (oldDataClass == null)
            {
                return currentPhaseOffset;
            }
            return currentPhaseOffset - (oldDataClass.PhaseOffset.HasValue ? oldDataClass.PhaseOffset.Value : 0);
        }

        private int CalculateLastSyncError(Dictionary<int, string> dictionary)
        {
            var lastSyncError = 0;
            // Takes the first run of digits in entry 15, so "abc 42 7" gives 42 and text with no
            // digits gives 0. A digit run too large for int makes int.Parse throw, which the
            // caller handles.
            var regex = new Regex("([0-9]+)");
            var mc = regex.Matches(dictionary[15]);
            if (mc.Count > 0) lastSyncError = int.Parse(mc[0].ToString());
            return lastSyncError;
        }
        
        private long CalculateTimeSinceLastGoodSync(Dictionary<int, string> dictionary)
        {
            // Drops the last character of entry 16, parses the rest with invariant culture, rounds
            // half to even and converts to long. Example: "12.6s" becomes 12.6, then 13, and
            // "2.5s" becomes 2. An empty entry makes Substring throw.
            return long.Parse(Math.Round(float.Parse(dictionary[16].Substring(0, dictionary[16].Length - 1), CultureInfo.InvariantCulture)).ToString());
        }
        
        private string CalculateSyncSource(Dictionary<int, string> dictionary)
        {
            // The value is returned as stored, trimmed but otherwise unparsed.
            return dictionary[8];
        }
        
        private int CalculatePhaseOffset(Dictionary<int, string> dictionary)
        {
            // Applies the same steps as the time-since-sync parse to entry 10 and gives an int, so
            // "-3.6s" becomes -4.
            return int.Parse(Math.Round(float.Parse(dictionary[10].Substring(0, dictionary[10].Length - 1), CultureInfo.InvariantCulture)).ToString());
        }
        
    }
}
