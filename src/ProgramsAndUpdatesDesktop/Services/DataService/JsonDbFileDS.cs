/*
 * Saves, lists, reads and deletes snapshots of installed applications and Windows updates as JSON
 * files in a history folder, whose path comes from app settings with environment variables
 * expanded. Saving stamps the file name with the machine name and current minute. Listing parses
 * that stamp back to sort the files and build display names, and its bare file names are what
 * reading and deleting take. Fresh data for a snapshot comes from the two injected collectors.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Services.DataService
{
    /// <summary>
    /// Keeps the snapshots as JSON files in the history folder, named
    /// "&lt;MachineName&gt;-yyyy.MM.dd-HHmm.json" after the minute they were taken.
    /// </summary>
    public class JsonDbFileDS : IJsonDbFileDS
    {
        /// <summary>
        /// Minute precision: two saves within the same minute produce the same name, and the later
        /// write replaces the earlier file.
        /// </summary>
        private const string timeFormat = "yyyy.MM.dd-HHmm";
        private readonly IGetApplicationsData _getApplicationsData;
        private readonly IGetWindowsUpdatesData _getWindowsUpdatesData;
        private string historyFolderPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["HistoryFolderPath"]);

        public JsonDbFileDS(IGetApplicationsData getApplicationsData, IGetWindowsUpdatesData getWindowsUpdatesData)
        {
            _getApplicationsData = getApplicationsData;
            _getWindowsUpdatesData = getWindowsUpdatesData;
        }

        public void SerializeJsonDbFile(JsonDbFile jsonDbFile)
        {
            // Invariant culture keeps the stamp's format fixed whatever the user's locale, so
            // GetJsonDbFiles can parse it back; a save at 14:05 ends in "-1405.json".
            string fileName = $"{Environment.MachineName}-{DateTime.Now.ToString(timeFormat, CultureInfo.InvariantCulture)}.json";
            File.WriteAllText(Path.Combine(historyFolderPath, fileName), JsonConvert.SerializeObject(jsonDbFile, Formatting.Indented));
        }

        public JsonDbFile DeserializeJsonDbFile(string fileName)
        {
            return JsonConvert.DeserializeObject<JsonDbFile>(File.ReadAllText(Path.Combine(historyFolderPath, fileName)));
        }

        /// <summary>
        /// Oldest first, so the last item is the latest snapshot.
        /// </summary>
        public IEnumerable<SelectedHistoryItems> GetJsonDbFiles()
        {
            // ParseExact throws on any .json file whose stripped name doesn't match timeFormat,
            // which fails the whole listing; GUIName uses the current culture's short formats.
            return Directory.GetFiles(historyFolderPath, "*.json")
                .Select(Path.GetFileName)
                .Select(fileName => new { fileName, time = DateTime.ParseExact(fileName.Replace(".json", "").Replace($"{Environment.MachineName}-", ""), timeFormat, CultureInfo.InvariantCulture) })
                .OrderBy(file => file.time)
                .Select(file => new SelectedHistoryItems
                {
                    Item = file.fileName,
                    GUIName = $"{Environment.MachineName} {file.time.ToShortDateString()} {file.time.ToShortTimeString()}"
                })
                .ToList();
        }

        public void DeleteJsonDbFiles(string fileName)
        {
            File.Delete(Path.Combine(historyFolderPath, fileName));
        }

        public List<Application> GetApplicationsData()
        {
            // ToList runs the collector's query once, here.
            return _getApplicationsData.GetInfo().ToList();
        }

        public List<WindowsUpdate> GetWindowsUpdatesData()
        {
            return _getWindowsUpdatesData.GetKBInfo().ToList();
        }
    }
}
