/*
 * Reads and overwrites one text file at a fixed path; a missing file reads as an empty string,
 * which Provider treats as no cached reading.
 */
using System.IO;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    public class ProviderStateFile
    {
        private readonly string _path;

        public ProviderStateFile(string path)
        {
            _path = path;
        }

        public string ReadFile()
        {
            return File.Exists(_path) ? File.ReadAllText(_path) : string.Empty;
        }

        public void WriteToFile(string content)
        {
            File.WriteAllText(_path, content);
        }
    }
}
