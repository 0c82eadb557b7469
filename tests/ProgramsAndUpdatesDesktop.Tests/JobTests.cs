/*
 * Runs the program's jobs against real files, the registry and an environment variable, with no
 * windows involved. The constructor clears the history folder, and WriteSnapshot puts snapshot
 * files there with a chosen timestamp in the name. The tests then drive a shared JsonDbFileDS and
 * the view models built on it. Registry keys and the WUAPI_HISTORY variable are set inside try
 * blocks and removed in finally, so a failing assertion leaves nothing behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Caliburn.Micro;
using Microsoft.Win32;
using Newtonsoft.Json;
using ProgramsAndUpdatesDesktop.Functions;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Models;
using ProgramsAndUpdatesDesktop.Services;
using ProgramsAndUpdatesDesktop.Services.DataService;
using ProgramsAndUpdatesDesktop.ViewModels;
using Xunit;

// The tests share the history folder and the registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProgramsAndUpdatesDesktop.Tests
{
    /// <summary>
    /// One test a job that runs without WPF, through the classes as AppBootstrapper's container joins
    /// them. Each test starts with an empty history folder (HistoryFolderPath in the tests' App.config).
    /// </summary>
    public class JobTests
    {
        private readonly string historyFolder = ConfigurationManager.AppSettings["HistoryFolderPath"];
        /// <summary>
        /// Built from the real readers, so GetApplicationsData reads the Uninstall keys and
        /// GetWindowsUpdatesData reads the file that WUAPI_HISTORY names.
        /// </summary>
        private readonly JsonDbFileDS jsonDbFileDS = new JsonDbFileDS(new GetApplicationsData(), new GetWindowsUpdatesData());

        public JobTests()
        {
            if (Directory.Exists(historyFolder))
            {
                // Recursive, because the folder can hold snapshots, history.txt and programs.xml
                // left by an earlier test.
                Directory.Delete(historyFolder, true);
            }
            Directory.CreateDirectory(historyFolder);
        }

        internal static Application App(string name, string version)
        {
            // Manufacturer and InstallDate are "" rather than null, matching what
            // GetApplicationsData yields for missing values; SystemComponent stays at its default,
            // NULL.
            return new Application { Name = name, Version = version, Manufacturer = "", InstallDate = "" };
        }

        private static WindowsUpdate Update(string name, string installDate)
        {
            return new WindowsUpdate { Name = name, InstallDate = installDate };
        }

        private string WriteSnapshot(string time, List<Application> applications, List<WindowsUpdate> windowsUpdates)
        {
            string fileName = $"{Environment.MachineName}-{time}.json";
            File.WriteAllText(Path.Combine(historyFolder, fileName), JsonConvert.SerializeObject(new JsonDbFile { Application = applications, WindowsUpdate = windowsUpdates }));
            return fileName;
        }

        [Fact]
        public void ProgramsAreReadFromTheUninstallKeys()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            // The current user's Uninstall key is one of the three that GetInfo opens, so writing
            // there needs no administrator rights.
            using (var key = Registry.CurrentUser.CreateSubKey(uninstall + "Test.Editor"))
            {
                key.SetValue("DisplayName", "Test Editor");
                key.SetValue("DisplayVersion", "2.1");
                key.SetValue("Publisher", "Test Maker");
                key.SetValue("InstallDate", "20260101");
            }
            using (var key = Registry.CurrentUser.CreateSubKey(uninstall + "Test.Runtime"))
            {
                key.SetValue("DisplayName", "Test Runtime");
                // Stored as a DWord; GetInfo turns the value into the string "1" before comparing,
                // which gives System.
                key.SetValue("SystemComponent", 1, RegistryValueKind.DWord);
            }
            // A key with no DisplayName is no program.
            Registry.CurrentUser.CreateSubKey(uninstall + "Test.Patch").Dispose();
            try
            {
                var applications = jsonDbFileDS.GetApplicationsData();

                var editor = applications.Single(a => a.Name == "Test Editor");
                Assert.Equal(("2.1", "Test Maker", "20260101", ApplicationSystemComponent.NULL), (editor.Version, editor.Manufacturer, editor.InstallDate, editor.SystemComponent));
                var runtime = applications.Single(a => a.Name == "Test Runtime");
                // This key sets no DisplayVersion, Publisher or InstallDate, so each of those
                // comes back as the "" default.
                Assert.Equal(("", "", "", ApplicationSystemComponent.System), (runtime.Version, runtime.Manufacturer, runtime.InstallDate, runtime.SystemComponent));
            }
            finally
            {
                foreach (var name in new[] { "Test.Editor", "Test.Runtime", "Test.Patch" })
                {
                    // DeleteSubKeyTree removes each test key together with its values.
                    Registry.CurrentUser.DeleteSubKeyTree(uninstall + name);
                }
            }
        }

        [Fact]
        public void UpdateHistoryIsReadThroughTheUpdateSession()
        {
            string historyFile = Path.GetFullPath(Path.Combine(historyFolder, "history.txt"));
            // Each line is a date, a tab and a title. The searcher parses the date with the
            // invariant culture.
            File.WriteAllText(historyFile, "2026-11-02 10:15:00\tUpdate for Test (KB5000001)\n2026-11-20 08:00:00\tSecurity Update (KB5000002)\n");
            Environment.SetEnvironmentVariable("WUAPI_HISTORY", historyFile);
            try
            {
                // Read while the variable is still set. GetKBInfo is an iterator, so the history
                // file is only read once the results are enumerated.
                var windowsUpdates = jsonDbFileDS.GetWindowsUpdatesData();

                Assert.Equal(new[] { "Update for Test (KB5000001)", "Security Update (KB5000002)" }, windowsUpdates.Select(u => u.Name));
                // InstallDate comes from DateTime.ToString() in the current culture, so the
                // expected value is formatted the same way instead of being hard-coded.
                Assert.Equal(new DateTime(2026, 11, 2, 10, 15, 0).ToString(), windowsUpdates[0].InstallDate);
            }
            finally
            {
                Environment.SetEnvironmentVariable("WUAPI_HISTORY", null);
            }
        }

        [Fact]
        public void SnapshotIsSavedListedReadBackAndDeleted()
        {
            // Saved under the current time, which sorts after the year-2000 file and so lands in
            // files[1].
            jsonDbFileDS.SerializeJsonDbFile(new JsonDbFile { Application = new List<Application> { App("Editor", "1.0") }, WindowsUpdate = new List<WindowsUpdate> { Update("KB1", "01.11.2026") } });
            string older = WriteSnapshot("2000.01.01-0930", new List<Application>(), new List<WindowsUpdate>());

            // Oldest first: the startup comparison reads the last one.
            var files = jsonDbFileDS.GetJsonDbFiles().ToList();
            Assert.Equal(older, files[0].Item);
            // The name's time part 0930 becomes 9:30, shown with the short date and short time
            // formats.
            Assert.Equal($"{Environment.MachineName} {new DateTime(2000, 1, 1).ToShortDateString()} {new DateTime(2000, 1, 1, 9, 30, 0).ToShortTimeString()}", files[0].GUIName);
            Assert.Matches($@"^{Regex.Escape(Environment.MachineName)}-\d{{4}}\.\d\d\.\d\d-\d{{4}}\.json$", files[1].Item);

            var saved = jsonDbFileDS.DeserializeJsonDbFile(files[1].Item);
            Assert.Equal(("Editor", "1.0", "KB1"), (saved.Application.Single().Name, saved.Application.Single().Version, saved.WindowsUpdate.Single().Name));

            jsonDbFileDS.DeleteJsonDbFiles(files[1].Item);
            Assert.Equal(new[] { older }, jsonDbFileDS.GetJsonDbFiles().Select(f => f.Item));
        }

        [Fact]
        public async Task CompareListsWhatChangedFromSnapshotAToANewerB()
        {
            // An older snapshot than A. It must not appear in B's list, which holds only snapshots
            // newer than A.
            WriteSnapshot("2026.01.01-0900", new List<Application>(), new List<WindowsUpdate>());
            string a = WriteSnapshot("2026.02.01-0900",
                new List<Application> { App("Keep", "1.0"), App("Editor 1.0", "1.0"), App("Player", "3.0"), App("Old Tool", "1.0") },
                new List<WindowsUpdate> { Update("KB1", "01.01.2026"), Update("KB2", "02.01.2026") });
            string b = WriteSnapshot("2026.03.01-0900",
                new List<Application> { App("Keep", "1.0"), App("Editor 2.0", "2.0"), App("Player", "2.5"), App("New Tool", "1.0") },
                new List<WindowsUpdate> { Update("KB1", "01.01.2026"), Update("KB3", "03.01.2026") });
            // "Editor 1.0" and "Editor 2.0" pair into one update once the version is taken out of
            // the name. Player pairs as a downgrade, and Keep is unchanged, so it is not listed.
            var compare = new SoftwareComparationViewModel(new CompareApplicationHistory(), new CompareWindowsUpdateHistory(), jsonDbFileDS);
            // As MainViewModel.CompareAction hands it over and the window manager activates it.
            compare.JsonDbFilesOC_A = new ObservableCollection<SelectedHistoryItems>(jsonDbFileDS.GetJsonDbFiles());
            compare.ApplicationFilter = true;
            // The same call that WindowManager.CreateWindow makes when it opens the window.
            await ((IActivate)compare).ActivateAsync();

            compare.JsonDbFiles_A_SelectedItem = compare.JsonDbFilesOC_A.Single(f => f.Item == a);
            // Called directly, because with no ComboBox nothing raises SelectionChanged.
            compare.JsonDbFiles_A_ComBoxSelectionChangedAction();
            Assert.Equal(new[] { b }, compare.JsonDbFilesOC_B.Select(f => f.Item));

            compare.JsonDbFiles_B_SelectedItem = compare.JsonDbFilesOC_B[0];
            compare.UpdateCompareDataGridAction();
            Assert.True(compare.ApplicationVisibility);
            Assert.Equal(new[] { "Editor Updated 1.0 => 2.0", "Player Downgraded 2.5 <= 3.0", "New Tool Installed 1.0", "Old Tool Removed 1.0" },
                compare.ApplicationCompareOC.Select(c => $"{c.Name} {c.AppEvent} {c.Version}"));

            // The same string argument a Message.Attach FilterAction call would pass.
            compare.FilterAction("windowsupdates");
            Assert.Equal((false, true), (compare.ApplicationVisibility, compare.WindowsUpdateVisibility));
            // KB1 has the same name and date in both snapshots, so it is unchanged and not listed.
            Assert.Equal(new[] { "KB3 Installed", "KB2 Removed" }, compare.WindowsUpdateCompareOC.Select(c => $"{c.Name} {c.AppEvent}"));

            // Deleting snapshot A empties A's selection, and B's list with it.
            compare.JsonDbFiles_A_SelectedItem = null;
            compare.JsonDbFiles_A_ComBoxSelectionChangedAction();
            Assert.Empty(compare.JsonDbFilesOC_B);
        }

        [Fact]
        public void DeleteHistoryDeletesTheTickedSnapshots()
        {
            string kept = WriteSnapshot("2026.01.01-0900", new List<Application>(), new List<WindowsUpdate>());
            string ticked = WriteSnapshot("2026.02.01-0900", new List<Application>(), new List<WindowsUpdate>());
            var history = new ObservableCollection<SelectedHistoryItems>(jsonDbFileDS.GetJsonDbFiles());
            // The view model gets the same collection instance, so its deletions show up in
            // history.
            var deleteHistory = new DeleteHistoryViewModel(jsonDbFileDS) { JsonDbFilesOC = history };

            history.Single(f => f.Item == ticked).IsSelected = true;
            // Deletes the file and removes the entry from the collection for every ticked item.
            deleteHistory.DeleteHistoryButtonAction();

            Assert.Equal(new[] { kept }, history.Select(f => f.Item));
            Assert.Equal(new[] { kept }, jsonDbFileDS.GetJsonDbFiles().Select(f => f.Item));

            // Deleting the snapshot selected in the main list empties its selection, and the list calls its action.
            var main = new MainViewModel(new WindowManager(), jsonDbFileDS, new CompareApplicationHistory(), new CompareWindowsUpdateHistory(), deleteHistory, null);
            main.HistoryListBoxSelectionChangedAction();
        }

        [Fact]
        public void SaveAsXmlWritesTheShownPrograms()
        {
            var main = new MainViewModel(new WindowManager(), jsonDbFileDS, new CompareApplicationHistory(), new CompareWindowsUpdateHistory(),
                new DeleteHistoryViewModel(jsonDbFileDS), new SoftwareComparationViewModel(new CompareApplicationHistory(), new CompareWindowsUpdateHistory(), jsonDbFileDS));
            // Switches the main view to its program list before SaveAsXmlFile runs.
            main.ApplicationFilter = true;
            main.ApplicationOC.Add(new Application { Name = "Editor", Version = "2.0", Manufacturer = "Test Maker", InstallDate = "20260101" });
            // Checks that the System enum value and empty strings survive the XML round trip.
            main.ApplicationOC.Add(new Application { Name = "Runtime", Version = "", Manufacturer = "", InstallDate = "", SystemComponent = ApplicationSystemComponent.System });
            string fileName = Path.Combine(historyFolder, "programs.xml");

            main.SaveAsXmlFile(fileName);

            using (var reader = File.OpenRead(fileName))
            {
                var saved = (List<Application>)new XmlSerializer(typeof(List<Application>)).Deserialize(reader);
                // Application has no Equals override, so both lists are compared as JSON text.
                Assert.Equal(JsonConvert.SerializeObject(main.ApplicationOC), JsonConvert.SerializeObject(saved));
            }
        }
    }
}
