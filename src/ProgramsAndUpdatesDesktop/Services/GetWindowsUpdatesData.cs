using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Models;
using WUApiLib;

namespace ProgramsAndUpdatesDesktop.Services
{
    /// <summary>
    /// Reads the update history through the Windows Update Agent.
    /// </summary>
    public class GetWindowsUpdatesData : IGetWindowsUpdatesData
    {
        public IEnumerable<WindowsUpdate> GetKBInfo()
        {
            UpdateSession updateSession = new UpdateSession();
            IUpdateSearcher updateSearcher = updateSession.CreateUpdateSearcher();
            // The history is local; nothing needs to be asked of the update servers.
            updateSearcher.Online = false;
            IUpdateHistoryEntryCollection history = updateSearcher.QueryHistory(0, updateSearcher.GetTotalHistoryCount());
            for (int i = 0; i < history.Count; i++)
            {
                IUpdateHistoryEntry entry = history[i];
                yield return new WindowsUpdate
                {
                    Name = entry.Title,
                    InstallDate = entry.Date.ToString()
                };
            }
        }
    }
}
