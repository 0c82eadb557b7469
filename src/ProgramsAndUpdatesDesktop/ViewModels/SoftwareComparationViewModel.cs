/*
 * Lets the user pick two saved history snapshots (the .json files in the configured history
 * folder) and shows what changed between them, either for applications or for Windows updates.
 * Choosing snapshot A fills B's list with only the later snapshots. Choosing B then deserializes
 * both files, asks the two comparison services for the differences, and caches the results.
 * ApplyFilter copies the cached list for the active filter into the grid's bound collection. The
 * canChangeSelection flag makes the comparison wait until A's handler has finished rebuilding B's
 * list.
 */
using Caliburn.Micro;
using log4net;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Interfaces.ViewModels;
using ProgramsAndUpdatesDesktop.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramsAndUpdatesDesktop.ViewModels
{
    internal class SoftwareComparationViewModel : Screen, ISoftwareComparationViewModel
    {
        // Var
        private bool canChangeSelection;

        // Services
        private readonly IJsonDbFileDS _jsonDbFileDS;
        private readonly ICompareApplicationHistory _compareApplicationHistory;
        private readonly ICompareWindowsUpdateHistory _compareWindowsUpdateHistory;

        private bool applicationFilter;
        private bool windowsUpdateFilter;
        private bool applicationVisibility;
        private bool windowsUpdateVisibility;
        private SelectedHistoryItems jsonDbFiles_A_SelectedItem;
        private SelectedHistoryItems jsonDbFiles_B_SelectedItem;

        #region Properties
        public ObservableCollection<ApplicationCompare> ApplicationCompareOC
        {
            get => applicationCompareOC;
            set
            {
                applicationCompareOC = value;
                NotifyOfPropertyChange(() => ApplicationCompareOC);
            }
        }

        public ObservableCollection<WindowsUpdateCompare> WindowsUpdateCompareOC
        {
            get => windowsUpdateCompareOC;
            set
            {
                windowsUpdateCompareOC = value;
                NotifyOfPropertyChange(() => WindowsUpdateCompareOC);
            }
        }

        public ObservableCollection<SelectedHistoryItems> JsonDbFilesOC_A
        {
            get => jsonDbFilesOC_A;
            set
            {
                jsonDbFilesOC_A = value;
                NotifyOfPropertyChange(() => JsonDbFilesOC_A);
            }
        }

        public ObservableCollection<SelectedHistoryItems> JsonDbFilesOC_B
        {
            get => jsonDbFilesOC_B;
            set
            {
                jsonDbFilesOC_B = value;
                NotifyOfPropertyChange(() => JsonDbFilesOC_B);
            }
        }

        public bool ApplicationFilter
        {
            get => applicationFilter;
            set
            {
                applicationFilter = value;
                NotifyOfPropertyChange(() => ApplicationFilter);
            }
        }
        public bool WindowsUpdateFilter
        {
            get => windowsUpdateFilter;
            set
            {
                windowsUpdateFilter = value;
                NotifyOfPropertyChange(() => WindowsUpdateFilter);
            }
        }

        public bool ApplicationVisibility
        {
            get => applicationVisibility;
            set
            {
                applicationVisibility = value;
                NotifyOfPropertyChange(() => ApplicationVisibility);
            }
        }

        public bool WindowsUpdateVisibility
        {
            get => windowsUpdateVisibility;
            set
            {
                windowsUpdateVisibility = value;
                NotifyOfPropertyChange(() => WindowsUpdateVisibility);
            }
        }

        public SelectedHistoryItems JsonDbFiles_A_SelectedItem
        {
            get => jsonDbFiles_A_SelectedItem;
            set
            {
                jsonDbFiles_A_SelectedItem = value;
                NotifyOfPropertyChange(() => JsonDbFiles_A_SelectedItem);
            }
        }

        public SelectedHistoryItems JsonDbFiles_B_SelectedItem
        {
            get => jsonDbFiles_B_SelectedItem;
            set
            {
                jsonDbFiles_B_SelectedItem = value;
                NotifyOfPropertyChange(() => JsonDbFiles_B_SelectedItem);
            }
        }
        #endregion Properties

        // Global Variable
        private string historyFolderPath = Environment.ExpandEnvironmentVariables(System.Configuration.ConfigurationManager.AppSettings["HistoryFolderPath"]);

        /// <summary>
        /// ApplyFilter clears and refills this same instance instead of assigning a new one, so the
        /// grid sees the change through the collection's own notifications rather than through the
        /// property setter.
        /// </summary>
        public ObservableCollection<ApplicationCompare> applicationCompareOC = new ObservableCollection<ApplicationCompare>();
        public ObservableCollection<WindowsUpdateCompare> windowsUpdateCompareOC = new ObservableCollection<WindowsUpdateCompare>();
        public ObservableCollection<SelectedHistoryItems> jsonDbFilesOC_A = new ObservableCollection<SelectedHistoryItems>();
        private ObservableCollection<SelectedHistoryItems> jsonDbFilesOC_B = new ObservableCollection<SelectedHistoryItems>();

        // Local (current) Collection
        private List<ApplicationCompare> currentApplicationCompareList = new List<ApplicationCompare>();
        /// <summary>
        /// Together with the list above, holds the full result of the last comparison. Switching
        /// filters refills the visible collection from these lists without reading the snapshot
        /// files again.
        /// </summary>
        private List<WindowsUpdateCompare> currentWindowsUpdateCompareList = new List<WindowsUpdateCompare>();

        public SoftwareComparationViewModel(ICompareApplicationHistory compareApplicationHistory, ICompareWindowsUpdateHistory compareWindowsUpdateHistory, IJsonDbFileDS jsonDbFileDS)
        {
            _jsonDbFileDS = jsonDbFileDS;
            _compareApplicationHistory = compareApplicationHistory;
            _compareWindowsUpdateHistory = compareWindowsUpdateHistory;

            DisplayName = "Compare";
        }

        /// <summary>
        /// The application grid is visible from the start, but it stays empty until a comparison
        /// has run and a filter is active.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            ApplicationVisibility = true;
            return Task.CompletedTask;
        }

        #region Methods
        /// <summary>
        /// Replaces the bound collection of the active filter with the cached list, item by item,
        /// and shows that grid while hiding the other. With both filters false, which is the
        /// initial state, nothing is copied. FilterAction keeps the two flags exclusive, so only
        /// one block runs.
        /// </summary>
        private void ApplyFilter()
        {
            if (ApplicationFilter) {
                ApplicationVisibility = true;
                WindowsUpdateVisibility = false;

                applicationCompareOC.Clear();

                foreach (var app in currentApplicationCompareList) {
                    applicationCompareOC.Add(app);
                }
            }

            if (windowsUpdateFilter) {
                WindowsUpdateVisibility = true;
                ApplicationVisibility = false;

                WindowsUpdateCompareOC.Clear();

                foreach (var update in currentWindowsUpdateCompareList) {
                    WindowsUpdateCompareOC.Add(update);
                }
            }
        }

        #endregion Methods

        #region Actions
        public void JsonDbFiles_A_ComBoxSelectionChangedAction()
        {
            canChangeSelection = false;

            // Clears B first so snapshots that were later than the previous A don't stay offered.
            JsonDbFilesOC_B.Clear();
            // With no A, e.g. after snapshot A was deleted, B's list stays empty.
            if (JsonDbFiles_A_SelectedItem == null)
            {
                return;
            }

            // Strips ".json" and the "MACHINE-" prefix, leaving a timestamp in the form
            // yyyy.MM.dd-HHmm, where a time part of 0930 parses as 09:30. It uses the invariant
            // culture so the result doesn't depend on the user's locale.
            DateTime timeA = DateTime.ParseExact(JsonDbFiles_A_SelectedItem.Item.Replace(".json", "").Replace($"{Environment.MachineName}-", ""), "yyyy.MM.dd-HHmm", CultureInfo.InvariantCulture);
            // The result includes A's own file and every earlier one; the time test below removes
            // them.
            string[] historyFiles = Directory.GetFiles(historyFolderPath, "*.json");

            foreach (string file in historyFiles)
            {
                string itemName = Path.GetFileName(file);
                // Any .json file whose name doesn't reduce to the timestamp pattern makes
                // ParseExact throw, including one carrying another machine's prefix. An exception
                // here leaves canChangeSelection false, so the flag is not reset to true.
                DateTime timeB = DateTime.ParseExact(itemName.Replace(".json", "").Replace($"{Environment.MachineName}-", ""), "yyyy.MM.dd-HHmm", CultureInfo.InvariantCulture);

                // The test is strictly later, so a snapshot from the same minute as A is left out.
                if (timeA < timeB) {
                    JsonDbFilesOC_B.Add(new SelectedHistoryItems()
                        {
                            Item = itemName,
                            GUIName = $"{Environment.MachineName} {timeB.ToShortDateString()} {timeB.ToShortTimeString()}"
                        });
                }
            }

            // Set only after B's list is fully rebuilt. Calls to UpdateCompareDataGridAction that
            // arrive while the list is being cleared and refilled do nothing.
            canChangeSelection = true;
        }

        public void UpdateCompareDataGridAction()
        {
            // Both selected items are dereferenced below, so this path relies on A and B both
            // being chosen once the flag is true.
            if (canChangeSelection) 
            {
                var selectedItemA = _jsonDbFileDS.DeserializeJsonDbFile(JsonDbFiles_A_SelectedItem.Item);
                var selectedItemB = _jsonDbFileDS.DeserializeJsonDbFile(JsonDbFiles_B_SelectedItem.Item);

                currentApplicationCompareList.Clear();
                // The application service keeps the two snapshots from this call. InitialSelection
                // has to come before Installed_Updated and Removed, whereas the Windows update
                // service takes both snapshots on every call.
                _compareApplicationHistory.InitialSelection(selectedItemA.Application, selectedItemB.Application);

                // Installed and updated entries are added first and removed ones after, so the
                // grid shows them in that order.
                foreach (ApplicationCompare app in _compareApplicationHistory.Installed_Updated()) {
                    currentApplicationCompareList.Add(app);
                }
                foreach (ApplicationCompare app in _compareApplicationHistory.Removed()) {
                    currentApplicationCompareList.Add(app);
                }

                currentWindowsUpdateCompareList.Clear();
                foreach (WindowsUpdateCompare update in _compareWindowsUpdateHistory.Installed(selectedItemA.WindowsUpdate, selectedItemB.WindowsUpdate)) {
                    currentWindowsUpdateCompareList.Add(update);
                }
                foreach (WindowsUpdateCompare update in _compareWindowsUpdateHistory.Removed(selectedItemA.WindowsUpdate, selectedItemB.WindowsUpdate)) {
                    currentWindowsUpdateCompareList.Add(update);
                }
                // Refreshes only the grid of the active filter. If no filter has been chosen yet,
                // the results stay cached until FilterAction is called.
                ApplyFilter();
            }
        }

        /// <summary>
        /// The parameter comes from the view and is compared case-sensitively. An unknown value
        /// returns at once, without changing the filters or the grids.
        /// </summary>
        public void FilterAction(string param)
        {
            switch (param)
            {
                case "applications":
                    ApplicationFilter = true;
                    WindowsUpdateFilter = false;
                    break;
                case "windowsupdates":
                    WindowsUpdateFilter = true;
                    ApplicationFilter = false;
                    break;
                default:
                    return;
            }

            ApplyFilter();
        }
        #endregion Actions
    }
}
