/*
 * Compares two snapshots of installed applications and labels the differences as removed,
 * installed, updated or downgraded. InitialSelection must run first: it fills two private lists
 * with entries found in only one snapshot, after cleaning their names. Installed_Updated and
 * Removed are lazy iterators that read those lists when enumerated. They pair entries only by
 * identical cleaned name and compare parsed versions. A same-name pair with differing versions is
 * reported once, as Updated or Downgraded, by Installed_Updated. Removed leaves that pair out.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Functions
{
    public class CompareApplicationHistory : Interfaces.ICompareApplicationHistory
    {
        /// <summary>
        /// Read from the NameRegex app setting when the object is built. Every match is deleted
        /// from a name before pairing, so names that differ only in matched text pair up.
        /// </summary>
        private string regexPattern = ConfigurationManager.AppSettings["NameRegex"];
        /// <summary>
        /// Fallback that pulls a dotted numeric run out of a version string, e.g. "1.2.3 beta"
        /// gives "1.2.3"; it takes at most four numbers, as Version does, so "1.2.3.4.5" gives "1.2.3.4".
        /// </summary>
        private Regex versionRegex = new Regex(@"(\d+\.){1,3}(\d+)");

        /// <summary>
        /// Cleaned entries present in compareList but not in compareWith. InitialSelection replaces
        /// these lists, and both enumerators read them, so re-running InitialSelection
        /// mid-enumeration changes what the enumerators see.
        /// </summary>
        private List<ApplicationCompare> removedApplicationCompareList = new List<ApplicationCompare>();
        /// <summary>
        /// Cleaned entries present in compareWith but not in compareList.
        /// </summary>
        private List<ApplicationCompare> installedApplicationCompareList = new List<ApplicationCompare>();

        /// <summary>
        /// Clearing first makes each call replace the previous selection rather than add to it.
        /// Except also yields distinct items by the comparer, so duplicates within one list appear
        /// once.
        /// </summary>
        public void InitialSelection(List<Application> compareList, List<Application> compareWith)
        {
            removedApplicationCompareList.Clear();
            installedApplicationCompareList.Clear();

            // Removed Compare List
            var removedApplications = compareList.Except(compareWith, new Helpers.ApplicationComparer());

            // Equality here is decided by Helpers.ApplicationComparer on the raw entries, while
            // pairing later uses the cleaned names.
            foreach (var item in removedApplications)
            {
                // A null name becomes empty. Pattern matches are removed, then each pair of spaces
                // left behind becomes one, and the ends are trimmed.
                var replacedName = Regex.Replace(item.Name ?? "", regexPattern, "").Replace("  ", " ").Trim();

                // Version stays the raw string, and each enumerator parses it again when it runs.
                removedApplicationCompareList.Add(
                    new ApplicationCompare
                    {
                        Name = replacedName,
                        Version = item.Version,
                        Manufacturer = item.Manufacturer,
                        InstallDate = item.InstallDate,
                        SystemComponent = item.SystemComponent,
                        AppEvent = AppEvents.Removed
                    });
            }

            // Installed Compare List
            var installedApplications = compareWith.Except(compareList, new Helpers.ApplicationComparer());

            // Mirror of the loop above, for entries only in the newer snapshot.
            foreach (var item in installedApplications)
            {
                var replacedName = Regex.Replace(item.Name ?? "", regexPattern, "").Replace("  ", " ").Trim();

                installedApplicationCompareList.Add(
                    new ApplicationCompare
                    {
                        Name = replacedName,
                        Version = item.Version,
                        Manufacturer = item.Manufacturer,
                        InstallDate = item.InstallDate,
                        SystemComponent = item.SystemComponent,
                        AppEvent = AppEvents.Installed
                    });
            }
        }

        /// <summary>
        /// Yields, for each installed entry, one Updated or Downgraded result per same-name removed
        /// entry with a different version. If there is none, it yields a single Installed result.
        /// </summary>
        public IEnumerable<ApplicationCompare> Installed_Updated()
        {
            foreach (var installedApp in installedApplicationCompareList)
            {
                bool addInstalledItem = true;

                //We need just the application version to be a valid Version
                Version installedAppVersion;
                // An empty version parses as 0.0.0, so any real version compares above it.
                if (installedApp.Version == "")
                {
                    installedAppVersion = new Version("0.0.0");
                }
                else if (!installedApp.Version.Contains("."))
                {
                    // Version needs at least two parts, so "5" becomes "5.0". Only the first number is
                    // taken, so "2019 Edition" gives "2019.0"; with no number it compares as 0.0.0.
                    if (!Version.TryParse(Regex.Match(installedApp.Version, @"\d+").Value + ".0", out installedAppVersion)) installedAppVersion = new Version("0.0.0");
                }
                else
                {
                    // The constructor throws on text such as "1.2.3 beta", on more than four
                    // parts, or on a part over int.MaxValue. Each of these falls to the regex
                    // fallback.
                    try
                    {
                        installedAppVersion = new Version(installedApp.Version);
                    }
                    catch (Exception)
                    {
                        // If the full string does not parse, only its numeric run is tried; if
                        // that fails too it compares as 0.0.0, like an empty version.
                        Match m = versionRegex.Match(installedApp.Version);
                        try
                        {
                            installedAppVersion = new Version(m.Value);
                        }
                        catch (Exception)
                        {
                            // Reached when no dotted numeric run exists: m.Value is then empty and
                            // new Version("") throws.
                            installedAppVersion = new Version("0.0.0");
                        }
                    }
                }

                // Every removed entry is checked, and its version is reparsed for each installed
                // entry, so the cost grows as installed × removed.
                foreach (var removedApp in removedApplicationCompareList)
                {
                    Version removedAppVersion;
                    // The same three parsing rules as for the installed version, applied to the
                    // removed entry.
                    if (removedApp.Version == "")
                    {
                        removedAppVersion = new Version("0.0.0");
                    }
                    else if (!removedApp.Version.Contains("."))
                    {
                        if (!Version.TryParse(Regex.Match(removedApp.Version, @"\d+").Value + ".0", out removedAppVersion)) removedAppVersion = new Version("0.0.0");
                    }
                    else
                    {
                        try
                        {
                            removedAppVersion = new Version(removedApp.Version);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                Match m = versionRegex.Match(removedApp.Version);
                                removedAppVersion = new Version(m.Value);
                            }
                            catch (Exception)
                            {
                                removedAppVersion = new Version("0.0.0");
                            }
                        }
                    }

                    // For example, removed 1.2 and installed 1.3 gives Updated with "1.2 => 1.3".
                    // Version(1,2) sorts below Version(1,2,0) because its missing build is -1, so
                    // "1.2" to "1.2.0" also counts as Updated.
                    if (installedApp.Name == removedApp.Name && installedAppVersion > removedAppVersion)
                    {
                        yield return Return_New_CompareAppInfo(installedApp, AppEvents.Updated, $"{removedApp.Version} => {installedApp.Version}");
                        addInstalledItem = false;
                    }
                    // The Downgraded text puts the installed version first, as in "1.2 <= 1.3".
                    // Both checks run for every removed entry, so several same-name entries can
                    // yield several results.
                    if (installedApp.Name == removedApp.Name && installedAppVersion < removedAppVersion)
                    {
                        yield return Return_New_CompareAppInfo(installedApp, AppEvents.Downgraded, $"{installedApp.Version} <= {removedApp.Version}");
                        addInstalledItem = false;
                    }
                }

                // A same-name pair with equal parsed versions leaves the flag true, so the
                // installed entry is still reported as plain Installed.
                if (addInstalledItem)
                {
                    yield return Return_New_CompareAppInfo(installedApp, AppEvents.Installed);
                }
            }
        }

        /// <summary>
        /// Counterpart to Installed_Updated: a removed entry is suppressed when some same-name
        /// installed entry has a different version, because Installed_Updated already reports that
        /// pair.
        /// </summary>
        public IEnumerable<ApplicationCompare> Removed()
        {
            foreach (var removedApp in removedApplicationCompareList)
            {
                bool addRemovedItem = true;

                //We need just the application version to be a valid Version
                Version removedAppVersion;
                // Parsed by the same rules as in Installed_Updated, so both methods agree on which
                // pairs differ.
                if (removedApp.Version == "")
                {
                    removedAppVersion = new Version("0.0.0");
                }
                else if (!removedApp.Version.Contains("."))
                {
                    if (!Version.TryParse(Regex.Match(removedApp.Version, @"\d+").Value + ".0", out removedAppVersion)) removedAppVersion = new Version("0.0.0");
                }
                else
                {
                    try
                    {
                        removedAppVersion = new Version(removedApp.Version);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            Match m = versionRegex.Match(removedApp.Version);
                            removedAppVersion = new Version(m.Value);
                        }
                        catch (Exception)
                        {
                            removedAppVersion = new Version("0.0.0");
                        }
                    }
                }

                foreach (var installedApp in installedApplicationCompareList)
                {
                    Version installedAppVersion;
                    if (installedApp.Version == "")
                    {
                        installedAppVersion = new Version("0.0.0");
                    }
                    else if (!installedApp.Version.Contains("."))
                    {
                        if (!Version.TryParse(Regex.Match(installedApp.Version, @"\d+").Value + ".0", out installedAppVersion)) installedAppVersion = new Version("0.0.0");
                    }
                    else
                    {
                        try
                        {
                            installedAppVersion = new Version(installedApp.Version);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                Match m = versionRegex.Match(installedApp.Version);
                                installedAppVersion = new Version(m.Value);
                            }
                            catch (Exception)
                            {
                                installedAppVersion = new Version("0.0.0");
                            }
                        }
                    }

                    // The two clauses together mean "same name and unequal versions". Equal
                    // versions keep the entry reported as Removed, matching Installed_Updated,
                    // which reports the other side as Installed.
                    if ((removedApp.Name == installedApp.Name && removedAppVersion < installedAppVersion) || (removedApp.Name == installedApp.Name && removedAppVersion > installedAppVersion))
                    {
                        addRemovedItem = false;
                    }
                }
                if (addRemovedItem)
                {
                    yield return Return_New_CompareAppInfo(removedApp, AppEvents.Removed);
                }
            }
        }

        /// <summary>
        /// Builds a fresh object so the stored list entries are never changed. A null version keeps
        /// item.Version, and otherwise the given text replaces it.
        /// </summary>
        private ApplicationCompare Return_New_CompareAppInfo(ApplicationCompare item, AppEvents appEvent, string version = null)
        {
            return new ApplicationCompare
            {
                Name = item.Name,
                Version = version ?? item.Version,
                Manufacturer = item.Manufacturer,
                InstallDate = item.InstallDate,
                SystemComponent = item.SystemComponent,
                AppEvent = appEvent
            };
        }
    }


}
