/*
 * Storage of snapshots as JSON files: saving, loading by file name, listing the saved files as
 * selectable items, deleting, and reading current application and update data.
 */
using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface IJsonDbFileDS
    {
        void SerializeJsonDbFile(JsonDbFile jsonDbFile);
        JsonDbFile DeserializeJsonDbFile(string fileName);
        IEnumerable<SelectedHistoryItems> GetJsonDbFiles();
        void DeleteJsonDbFiles(string fileName);
        List<Application> GetApplicationsData();
        List<WindowsUpdate> GetWindowsUpdatesData();
    }
}
