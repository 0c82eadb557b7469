/*
 * Lets a caller supply the snapshot list and switch the application and Windows update filters.
 */
using System.Collections.ObjectModel;
using ProgramsAndUpdatesDesktop.Helpers;

namespace ProgramsAndUpdatesDesktop.Interfaces.ViewModels
{
    public interface ISoftwareComparationViewModel
    {
        ObservableCollection<SelectedHistoryItems> JsonDbFilesOC_A { set; }
        bool ApplicationFilter { set; }
        bool WindowsUpdateFilter { set; }
    }
}
