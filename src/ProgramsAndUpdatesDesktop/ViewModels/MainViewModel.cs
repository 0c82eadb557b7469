/*
 * Loads the current installed-application and Windows-update data, shows it in filtered,
 * searchable lists, and lets the user switch between saved history snapshots. On initialization it
 * builds a live snapshot and compares it with the last entry in the history list. It saves that
 * snapshot only when differences are found or no history exists, then reloads the history list.
 * The filter flags drive ApplyFilter, which refills the bound collections and attaches view
 * predicates that the SearchString setter re-runs. Export, compare, delete and about actions open
 * windows through the window manager, and some of them receive the shared collections.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Interfaces.ViewModels;
using ProgramsAndUpdatesDesktop.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Xml.Serialization;
using Application = ProgramsAndUpdatesDesktop.Models.Application;

namespace ProgramsAndUpdatesDesktop.ViewModels
{
    /// <summary>
    /// MainView ViewModel of the application
    /// </summary>
    /// <seealso cref="Caliburn.Micro.Screen" />
    /// <seealso cref="ProgramsAndUpdatesDesktop.Interfaces.IShell" />
    internal class MainViewModel : Screen, IShell
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly log4net.ILog log = Helpers.LogHelper.GetLogger();

        /// <summary>
        /// Snapshot currently on display: the live data built in OnInitializeAsync, replaced
        /// whenever a history entry is selected; ApplyFilter and UpdateCompareDataGridAction read
        /// from it.
        /// </summary>
        private JsonDbFile jsonDbFile;
        private readonly IWindowManager _windowManager;
        private readonly IJsonDbFileDS _jsonDbFileDS;
        private readonly ICompareApplicationHistory _compareApplicationHistory;
        private readonly ICompareWindowsUpdateHistory _compareWindowsUpdateHistory;
        private readonly IDeleteHistoryViewModel _deleteHistoryViewModel;
        private readonly ISoftwareComparationViewModel _softwareComparationViewModel;

        /// <summary>
        /// Environment.ExpandEnvironmentVariables replaces %NAME% tokens in the configured value;
        /// if the setting key is absent AppSettings yields null and the expansion throws
        /// ArgumentNullException while the view model is being constructed.
        /// </summary>
        private string historyFolderPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["HistoryFolderPath"]);

        public ObservableCollection<Application> ApplicationOC
        {
            get { return applicationOC; }
            set
            {
                applicationOC = value;
                NotifyOfPropertyChange(() => ApplicationOC);
            }
        }
        public ObservableCollection<WindowsUpdate> WindowsUpdateOC
        {
            get { return windowsUpdateOC; }
            set
            {
                windowsUpdateOC = value;
                NotifyOfPropertyChange(() => WindowsUpdateOC);
            }
        }
        public ObservableCollection<SelectedHistoryItems> JsonDbFilesOC
        {
            get { return jsonDbFilesOC; }
            set
            {
                jsonDbFilesOC = value;
                NotifyOfPropertyChange(() => JsonDbFilesOC);
            }
        }
        /// <summary>
        /// Default views over the two collections, assigned in ApplyFilter; each stays null until
        /// its list has been filtered at least once, which is why the SearchString setter only
        /// refreshes the view whose filter flag is on.
        /// </summary>
        private ICollectionView applicationOC_CollectionView;
        private ICollectionView windowsUpdateOC_CollectionView;
        private ObservableCollection<Application> applicationOC = new ObservableCollection<Application>();
        private ObservableCollection<WindowsUpdate> windowsUpdateOC = new ObservableCollection<WindowsUpdate>();
        private ObservableCollection<SelectedHistoryItems> jsonDbFilesOC = new ObservableCollection<SelectedHistoryItems>();
        /// <summary>
        /// ApplicationFilter selects entries whose SystemComponent is NULL, ApplicationHiddenFilter
        /// those marked System; FilterAction keeps exactly one of the three filter flags true.
        /// </summary>
        private bool applicationVisibility;
        private bool windowsUpdateVisibility;
        private bool applicationFilter;
        private bool windowsUpdateFilter;
        private bool applicationHiddenFilter;
        public bool ApplicationVisibility
        {
            get { return applicationVisibility; }
            set
            {
                applicationVisibility = value;
                NotifyOfPropertyChange(() => ApplicationVisibility);
            }
        }
        public bool WindowsUpdateVisibility
        {
            get { return windowsUpdateVisibility; }
            set
            {
                windowsUpdateVisibility = value;
                NotifyOfPropertyChange(() => WindowsUpdateVisibility);
            }
        }
        public bool ApplicationFilter
        {
            get { return applicationFilter; }
            set
            {
                applicationFilter = value;
                NotifyOfPropertyChange(() => ApplicationFilter);
            }
        }
        public bool WindowsUpdateFilter
        {
            get { return windowsUpdateFilter; }
            set
            {
                windowsUpdateFilter = value;
                NotifyOfPropertyChange(() => WindowsUpdateFilter);
            }
        }
        public bool ApplicationHiddenFilter
        {
            get { return applicationHiddenFilter; }
            set
            {
                applicationHiddenFilter = value;
                NotifyOfPropertyChange(() => ApplicationHiddenFilter);
            }
        }
        private string searchString = "";
        public string SearchString
        {
            get { return searchString; }
            set
            {
                searchString = value;
                NotifyOfPropertyChange(() => SearchString);

                // Refresh re-runs the view predicate, which reads SearchString, so only the list
                // on display is re-filtered on each keystroke.
                if (ApplicationFilter || ApplicationHiddenFilter)
                {
                    applicationOC_CollectionView.Refresh();
                }
                if (WindowsUpdateFilter)
                {
                    windowsUpdateOC_CollectionView.Refresh();
                }
            }
        }
        public string RetrievingKbStatus
        {
            get { return retrievingKbStatus; }
            set
            {
                retrievingKbStatus = value;
                NotifyOfPropertyChange(() => RetrievingKbStatus);
            }
        }
        private string retrievingKbStatus = "";
        public SelectedHistoryItems HistoryListBoxSelectedItem
        {
            get { return historyListBoxSelectedItem; }
            set
            {
                historyListBoxSelectedItem = value;
                NotifyOfPropertyChange(() => HistoryListBoxSelectedItem);
            }
        }
        private SelectedHistoryItems historyListBoxSelectedItem;
        private EventsModel eventsModel = new EventsModel();
        public EventsModel EventsModel
        {
            get { return eventsModel; }
            set
            {
                eventsModel = value;
                NotifyOfPropertyChange(() => EventsModel);
            }
        }
        public MainViewModel(IWindowManager windowManager, IJsonDbFileDS jsonDbFileDS, ICompareApplicationHistory compareApplicationHistory, ICompareWindowsUpdateHistory compareWindowsUpdateHistory, IDeleteHistoryViewModel deleteHistoryViewModel, ISoftwareComparationViewModel softwareComparationViewModel)
        {
            DisplayName = "Programs and Updates";
            _windowManager = windowManager;
            _jsonDbFileDS = jsonDbFileDS;
            _compareApplicationHistory = compareApplicationHistory;
            _compareWindowsUpdateHistory = compareWindowsUpdateHistory;
            _deleteHistoryViewModel = deleteHistoryViewModel;
            _softwareComparationViewModel = softwareComparationViewModel;
        }
        /// <summary>
        /// Order matters: the history list must be filled before UpdateCompareDataGridAction reads
        /// its last entry, and it is filled again afterwards so a snapshot just saved appears. All
        /// work is synchronous, so a completed task is returned.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            jsonDbFile = new JsonDbFile
            {
                Application = _jsonDbFileDS.GetApplicationsData(),
                WindowsUpdate = _jsonDbFileDS.GetWindowsUpdatesData()
            };
            // Turning on ApplicationFilter before ApplyFilter makes the first view the non-system
            // application list and also creates applicationOC_CollectionView, which the
            // SearchString setter relies on.
            ApplicationVisibility = true;
            ApplicationFilter = true;
            ApplyFilter();
            FillJsonDbFilesList();
            if (UpdateCompareDataGridAction())
            {
                _jsonDbFileDS.SerializeJsonDbFile(jsonDbFile);
            }
            FillJsonDbFilesList();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Clears and re-adds instead of assigning a new collection, so the same instance handed to
        /// the compare and delete view models stays the one the view is bound to.
        /// </summary>
        private void FillJsonDbFilesList()
        {
            JsonDbFilesOC.Clear();
            foreach (var jsonDbFile in _jsonDbFileDS.GetJsonDbFiles())
            {
                JsonDbFilesOC.Add(jsonDbFile);
            }
        }
        /// <summary>
        /// Rebuilds the visible list from jsonDbFile according to the filter flags; with no flag
        /// set nothing changes. The application branch runs before the Windows-update branch, so if
        /// both were on, the update list would end up visible.
        /// </summary>
        private void ApplyFilter()
        {
            if (ApplicationFilter || ApplicationHiddenFilter)
            {
                ApplicationVisibility = true;
                WindowsUpdateVisibility = false;

                // With both application flags on, both sets are added, non-system entries first.
                // Example: 3 applications, 2 with NULL and 1 with System, give 2 rows under
                // ApplicationFilter, 1 under ApplicationHiddenFilter and 3 with both.
                ApplicationOC.Clear();
                if (ApplicationFilter)
                {
                    foreach (var application in jsonDbFile.Application.Where(s => s.SystemComponent == ApplicationSystemComponent.NULL))
                    {
                        ApplicationOC.Add(application);
                    }
                }
                if (ApplicationHiddenFilter)
                {
                    foreach (var application in jsonDbFile.Application.Where(s => s.SystemComponent == ApplicationSystemComponent.System))
                    {
                        ApplicationOC.Add(application);
                    }
                }
                // GetDefaultView returns the same view for the same collection instance, so
                // reassigning Filter here replaces the predicate; assigning it also refreshes the
                // view, so the current SearchString applies at once.
                applicationOC_CollectionView = CollectionViewSource.GetDefaultView(ApplicationOC);
                applicationOC_CollectionView.Filter = ApplicationOCCollectionViewFilter;
            }
            if (windowsUpdateFilter)
            {
                WindowsUpdateVisibility = true;
                ApplicationVisibility = false;

                WindowsUpdateOC.Clear();
                foreach (var windowsUpdate in jsonDbFile.WindowsUpdate)
                {
                    WindowsUpdateOC.Add(windowsUpdate);
                }
                windowsUpdateOC_CollectionView = CollectionViewSource.GetDefaultView(WindowsUpdateOC);
                windowsUpdateOC_CollectionView.Filter = WindowsUpdateOCCollectionViewFilter;
            }
        }
        /// <summary>
        /// Writes the rows the CSV branch of SaveAsAction would write, as XML.
        /// </summary>
        public void SaveAsXmlFile(string fileName)
        {
            // The StreamWriter overwrites any existing file. The whole backing collection is
            // serialized, so rows hidden by the search box are still written.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                if (ApplicationFilter || ApplicationHiddenFilter)
                {
                    new XmlSerializer(typeof(ObservableCollection<Application>)).Serialize(writer, ApplicationOC);
                }
                if (WindowsUpdateFilter)
                {
                    new XmlSerializer(typeof(ObservableCollection<WindowsUpdate>)).Serialize(writer, WindowsUpdateOC);
                }
            }
        }
        /// <summary>
        /// Save as action
        /// </summary>
        public void SaveAsAction()
        {
            // The ShowDialog result is not checked; cancelling leaves FileName empty, and the
            // check below turns that into a no-op.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV Comma Separated Values|*.csv|XML |*.xml";
            saveFileDialog.Title = "Save as";
            saveFileDialog.ShowDialog();
            if (saveFileDialog.FileName != "")
            {
                // FilterIndex is 1-based, so 1 is the first filter entry, CSV, and 2 is XML.
                if (saveFileDialog.FilterIndex == 1)
                {
                    // Rows are semicolon separated, with no header line and no quoting, so a value
                    // containing a semicolon shifts later columns. Column order follows the order
                    // reflection returns the properties in. Null property values become empty
                    // fields. Like the XML export, this walks the backing collection, not the
                    // search-filtered view.
                    string delimiter = ";";
                    StringBuilder sb = new StringBuilder();
                    if (ApplicationFilter || ApplicationHiddenFilter)
                    {
                        PropertyInfo[] propertyInfos = typeof(Application).GetProperties();
                        foreach (var row in ApplicationOC)
                        {
                            var csvRow = propertyInfos.Select(p => p.GetValue(row, null));
                            sb.AppendLine(string.Join(delimiter, csvRow));
                        }
                    }
                    if (WindowsUpdateFilter)
                    {
                        PropertyInfo[] propertyInfos = typeof(WindowsUpdate).GetProperties();
                        foreach (var row in WindowsUpdateOC)
                        {
                            var csvRow = propertyInfos.Select(p => p.GetValue(row, null));
                            sb.AppendLine(string.Join(delimiter, csvRow));
                        }
                    }
                    File.WriteAllText(saveFileDialog.FileName, sb.ToString());
                }
                else if (saveFileDialog.FilterIndex == 2)
                {
                    SaveAsXmlFile(saveFileDialog.FileName);
                }
            }
        }
        /// <summary>
        /// Compare action which is used by Compare button
        /// shows windows with compared list from two selected items
        /// from the history list
        /// </summary>
        public void CompareAction()
        {
            dynamic expando = new ExpandoObject();
            expando.WindowStyle = WindowStyle.SingleBorderWindow;
            // When neither the applications nor the Windows-updates filter is on, i.e. the hidden
            // filter is active, the comparison window falls back to applications.
            if (ApplicationFilter == false && WindowsUpdateFilter == false)
            {
                _softwareComparationViewModel.ApplicationFilter = true;
            }
            else
            {
                _softwareComparationViewModel.ApplicationFilter = ApplicationFilter;
            }
            // The comparison view model gets the same history collection instance, not a copy.
            _softwareComparationViewModel.JsonDbFilesOC_A = JsonDbFilesOC;
            _softwareComparationViewModel.WindowsUpdateFilter = WindowsUpdateFilter;
            // ShowWindow opens it modelessly; the expando's entries are applied as property values
            // on the created window.
            _windowManager.ShowWindow(_softwareComparationViewModel, null, expando);
        }
        /// <summary>
        /// Selection Changed Event of the History ListBox
        /// </summary>
        public void HistoryListBoxSelectionChangedAction()
        {
            // Selecting a snapshot replaces the displayed data but keeps the current filter
            // choice. With no selection, e.g. after the selected snapshot was deleted, the shown
            // data stays.
            if (HistoryListBoxSelectedItem == null)
            {
                return;
            }
            jsonDbFile = null;
            // Item identifies the saved snapshot for the data service. ApplyFilter then redraws
            // with the current flags; EventsModel is not recomputed here.
            jsonDbFile = _jsonDbFileDS.DeserializeJsonDbFile(HistoryListBoxSelectedItem.Item);
            ApplyFilter();
        }
        /// <summary>
        /// Filter Action which toggles filters on and off
        /// </summary>
        /// <param name="param"></param>
        public void FilterAction(string param)
        {
            // Parameters come from the view as strings and match case-sensitively; an unknown
            // value returns before ApplyFilter, leaving flags and display unchanged.
            switch (param)
            {
                case "applications":
                    ApplicationFilter = true;
                    ApplicationHiddenFilter = false;
                    WindowsUpdateFilter = false;
                    break;
                case "windowsupdates":
                    WindowsUpdateFilter = true;
                    ApplicationFilter = false;
                    ApplicationHiddenFilter = false;
                    break;
                case "hidden":
                    ApplicationHiddenFilter = true;
                    ApplicationFilter = false;
                    WindowsUpdateFilter = false;
                    break;
                default:
                    return;
            }
            ApplyFilter();
        }
        /// <summary>
        /// Deletes selected history items
        /// </summary>
        public void DeleteHistoryAction()
        {
            // The dialog receives the shared history collection and is shown modally, so this
            // method returns only after it closes.
            _deleteHistoryViewModel.JsonDbFilesOC = JsonDbFilesOC;
            _windowManager.ShowDialog(_deleteHistoryViewModel);
        }
        /// <summary>
        /// About dialog
        /// </summary>
        public void AboutAction()
        {
            // Modal, fixed-size and centred; a new AboutViewModel is created on each call.
            dynamic expando = new ExpandoObject();
            expando.ResizeMode = ResizeMode.NoResize;
            expando.WindowStyle = WindowStyle.SingleBorderWindow;
            expando.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _windowManager.ShowDialog(new AboutViewModel(_windowManager), null, expando);
        }
        /// <summary>
        /// Updates the history table
        /// </summary>
        public bool UpdateCompareDataGridAction()
        {
            // With no saved history there is nothing to compare against, so true is returned and
            // the caller saves the first snapshot.
            if (jsonDbFilesOC.Count == 0)
            {
                return true;
            }
            List<ApplicationCompare> applications = new List<ApplicationCompare>();
            List<WindowsUpdateCompare> windowsUpdates = new List<WindowsUpdateCompare>();
            // Count is above zero here, so LastOrDefault returns an element; the comparison
            // baseline is the last entry in the history list.
            JsonDbFile lastJsonDbFile = _jsonDbFileDS.DeserializeJsonDbFile(JsonDbFilesOC.LastOrDefault().Item);
            // Installed_Updated and Removed take no arguments and work from the two lists given
            // here, so this call has to come first.
            _compareApplicationHistory.InitialSelection(lastJsonDbFile.Application, jsonDbFile.Application);
            foreach (var application in _compareApplicationHistory.Installed_Updated())
            {
                applications.Add(application);
            }
            foreach (var application in _compareApplicationHistory.Removed())
            {
                applications.Add(application);
            }
            foreach (var windowsUpdate in _compareWindowsUpdateHistory.Installed(lastJsonDbFile.WindowsUpdate, jsonDbFile.WindowsUpdate))
            {
                windowsUpdates.Add(windowsUpdate);
            }
            foreach (var windowsUpdate in _compareWindowsUpdateHistory.Removed(lastJsonDbFile.WindowsUpdate, jsonDbFile.WindowsUpdate))
            {
                windowsUpdates.Add(windowsUpdate);
            }
            // Installed and Removed sum across applications and Windows updates; Downgraded and
            // Updated count applications only. Example: 2 applications installed, 1 update
            // installed and 1 application updated give Installed 3, Removed 0, Downgraded 0,
            // Updated 1, and the method returns true.
            EventsModel = new EventsModel()
            {
                Installed = applications.Count(s => s.AppEvent == AppEvents.Installed) + windowsUpdates.Count(s => s.AppEvent == AppEvents.Installed),
                Removed = applications.Count(s => s.AppEvent == AppEvents.Removed) + windowsUpdates.Count(s => s.AppEvent == AppEvents.Removed),
                Downgraded = applications.Count(s => s.AppEvent == AppEvents.Downgraded),
                Updated = applications.Count(s => s.AppEvent == AppEvents.Updated)
            };
            // False means the live data matches the last saved snapshot, so OnInitializeAsync
            // skips saving a new file.
            if (applications.Count == 0 && windowsUpdates.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Case-insensitive substring match across name, manufacturer, install date and version; an
        /// empty SearchString matches every row because Contains("") is true.
        /// </summary>
        private bool ApplicationOCCollectionViewFilter(object obj)
        {
            var application = obj as Application;
            var filterString = SearchString.ToLower();
            return (application.Name.ToLower().Contains(filterString) || 
                    application.Manufacturer.ToLower().Contains(filterString) ||
                    application.InstallDate.ToLower().Contains(filterString) || 
                    application.Version.ToLower().Contains(filterString));
        }
        /// <summary>
        /// Windows updates match on name and install date only.
        /// </summary>
        private bool WindowsUpdateOCCollectionViewFilter(object obj)
        {
            var windowsUpdate = obj as WindowsUpdate;
            var filterString = SearchString.ToLower();
            return (windowsUpdate.Name.ToLower().Contains(filterString) ||
                    windowsUpdate.InstallDate.ToLower().Contains(filterString));
        }
    }
}
