/*
 * Source of the current list of installed applications.
 */
using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface IGetApplicationsData
    {
        IEnumerable<Application> GetInfo();
    }
}
