/*
 * Stateful application comparison: in the implementation shown, InitialSelection stores the data
 * that the parameterless Installed_Updated and Removed enumerate.
 */
using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface ICompareApplicationHistory
    {
        void InitialSelection(List<Application> compareList, List<Application> compareWith);
        IEnumerable<ApplicationCompare> Installed_Updated();
        IEnumerable<ApplicationCompare> Removed();
    }
}
