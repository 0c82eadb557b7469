using System.Collections.Generic;
using System.Linq;
using ProgramsAndUpdatesDesktop.Functions;
using ProgramsAndUpdatesDesktop.Models;
using Xunit;

namespace ProgramsAndUpdatesDesktop.Tests
{
    /// <summary>
    /// The rules that pair a removed and an installed program into an update or a downgrade.
    /// </summary>
    public class CompareApplicationHistoryTests
    {
        private readonly CompareApplicationHistory compare = new CompareApplicationHistory();

        [Theory]
        [InlineData("1.0", "", AppEvents.Downgraded)] // an empty version counts as 0.0.0
        [InlineData("4.2", "5", AppEvents.Updated)] // a version with no dot gets ".0"
        [InlineData("2.0 beta", "v2.1 (x64)", AppEvents.Updated)] // only the dotted run of numbers counts
        [InlineData("2019 Edition", "2020 Edition", AppEvents.Updated)] // of a version with no dot, only its number counts
        [InlineData("1.2.3.4.5", "1.2.4.0.1", AppEvents.Updated)] // of a longer run, the first four numbers count
        [InlineData("Beta.x", "1.0", AppEvents.Updated)] // a version with no dotted run of numbers counts as 0.0.0
        public void VersionFormsArePairedIntoUpdatesAndDowngrades(string olderVersion, string newerVersion, AppEvents appEvent)
        {
            compare.InitialSelection(new List<Application> { JobTests.App("Editor", olderVersion) }, new List<Application> { JobTests.App("Editor", newerVersion) });

            Assert.Equal(appEvent, compare.Installed_Updated().Single().AppEvent);
            Assert.Empty(compare.Removed());
        }

        [Fact]
        public void VersionNumbersAreTakenOutOfNamesBeforeTheyArePaired()
        {
            compare.InitialSelection(new List<Application> { JobTests.App("App 1.2 X", "1.2") }, new List<Application> { JobTests.App("App 1.3 X", "1.3") });

            var updated = compare.Installed_Updated().Single();
            Assert.Equal(("App X", AppEvents.Updated, "1.2 => 1.3"), (updated.Name, updated.AppEvent, updated.Version));
            Assert.Empty(compare.Removed());
        }
    }
}
