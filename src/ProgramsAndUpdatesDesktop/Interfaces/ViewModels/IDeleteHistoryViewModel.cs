/*
 * Lets a caller supply the list of saved snapshot files to choose from.
 */
using System.Collections.ObjectModel;
using ProgramsAndUpdatesDesktop.Helpers;

namespace ProgramsAndUpdatesDesktop.Interfaces.ViewModels
{
    public interface IDeleteHistoryViewModel
    {
        ObservableCollection<SelectedHistoryItems> JsonDbFilesOC { set; }
    }
}
