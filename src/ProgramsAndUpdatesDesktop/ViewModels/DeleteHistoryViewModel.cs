/*
 * Screen for deleting saved history files: a bound list of SelectedHistoryItems marks entries, and
 * the delete action passes each selected entry's Item to the shared IJsonDbFileDS, then drops
 * those entries from the list.
 */
using Caliburn.Micro;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Interfaces.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace ProgramsAndUpdatesDesktop.ViewModels
{
	class DeleteHistoryViewModel : Screen, IDeleteHistoryViewModel
	{
		private readonly IJsonDbFileDS _jsonDbFileDS;

		private ObservableCollection<SelectedHistoryItems> deleteHistoryListBox = new ObservableCollection<SelectedHistoryItems>();
		public ObservableCollection<SelectedHistoryItems> DeleteHistoryListBox
		{
			get { return deleteHistoryListBox; }
			set
			{
				deleteHistoryListBox = value;
				NotifyOfPropertyChange((() => DeleteHistoryListBox));
			}
		}

		private ObservableCollection<SelectedHistoryItems> jsonDbFilesOC;
		public ObservableCollection<SelectedHistoryItems> JsonDbFilesOC
		{
			get { return jsonDbFilesOC; }
			set
			{
				jsonDbFilesOC = value;
				NotifyOfPropertyChange((() => JsonDbFilesOC));
				// Also raises a change for DeleteHistorySelectedItems, so bindings on the
				// selection re-read it when the list is replaced.
				NotifyOfPropertyChange((() => DeleteHistorySelectedItems));
			}
		}


		private SelectedHistoryItems deleteHistorySelectedItems;

		public SelectedHistoryItems DeleteHistorySelectedItems
		{
			get
			{
				return deleteHistorySelectedItems;
			}
			set
			{
				// Stores the assigned value for the getter.
				deleteHistorySelectedItems = value;
				NotifyOfPropertyChange((() => DeleteHistorySelectedItems));
			}
		}

		public DeleteHistoryViewModel(IJsonDbFileDS jsonDbFileDS)
		{
			DisplayName = "Delete History";

			_jsonDbFileDS = jsonDbFileDS;
		}

		/// <summary>
		/// JsonDbFilesOC starts out null and must be assigned before this action runs.
		/// </summary>
		public void DeleteHistoryButtonAction()
		{
			// Files are deleted first through the data service; removal happens in a separate pass
			// because changing the collection while this lazy Where enumerates it would throw.
			foreach (var item in JsonDbFilesOC.Where(s => s.IsSelected))
			{
				_jsonDbFileDS.DeleteJsonDbFiles(item.Item);
			}

			// Walking backwards keeps the indexes of unvisited items valid: for [A selected, B, C
			// selected], i=2 removes C, i=1 keeps B, i=0 removes A.
			for (int i = JsonDbFilesOC.Count() - 1; i >= 0; i--)
			{
				var item = JsonDbFilesOC[i];
				if (item.IsSelected)
				{
					JsonDbFilesOC.Remove(item);
				}
			}
		}
	}
}
