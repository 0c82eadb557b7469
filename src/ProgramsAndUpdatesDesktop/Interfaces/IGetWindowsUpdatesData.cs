/*
 * Source of the current list of installed Windows updates.
 */
using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface IGetWindowsUpdatesData
    {
        IEnumerable<WindowsUpdate> GetKBInfo();
    }
}
