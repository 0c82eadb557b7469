/*
 * Stateless update comparison, where each method takes both snapshots and yields entries found in
 * only one of them.
 */
using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface ICompareWindowsUpdateHistory
    {
        IEnumerable<WindowsUpdateCompare> Removed(List<WindowsUpdate> compareList, List<WindowsUpdate> compareWith);
        IEnumerable<WindowsUpdateCompare> Installed(List<WindowsUpdate> compareList, List<WindowsUpdate> compareWith);
    }
}
