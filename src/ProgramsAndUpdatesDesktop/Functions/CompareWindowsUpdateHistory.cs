/*
 * Lists Windows updates found in only one of two snapshots, without any state or version pairing.
 * Removed yields items in compareList missing from compareWith, and Installed yields the reverse,
 * both judged by WindowsUpdateComparer. Both iterate lazily and clean names with the NameRegex
 * setting.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Functions
{
    public class CompareWindowsUpdateHistory : Interfaces.ICompareWindowsUpdateHistory
    {
        /// <summary>
        /// Read from app settings at construction, and every match is stripped from update names.
        /// </summary>
        private string regexPattern = ConfigurationManager.AppSettings["NameRegex"];

        public IEnumerable<WindowsUpdateCompare> Removed(List<WindowsUpdate> compareList, List<WindowsUpdate> compareWith)
        {
            // Except yields distinct items, so a duplicate in compareList is reported once.
            foreach (var item in compareList.Except(compareWith, new WindowsUpdateComparer()))
            {
                // A null name becomes empty, matches are deleted, each pair of spaces becomes one,
                // and the ends are trimmed.
                var replacedName = Regex.Replace(item.Name ?? "", regexPattern, "").Replace("  ", " ").Trim();

                yield return new WindowsUpdateCompare
                {
                    Name = replacedName,
                    InstallDate = item.InstallDate,
                    AppEvent = AppEvents.Removed
                };
            }
        }

        public IEnumerable<WindowsUpdateCompare> Installed(List<WindowsUpdate> compareList, List<WindowsUpdate> compareWith)
        {
            foreach (var item in compareWith.Except(compareList, new WindowsUpdateComparer()))
            {
                var replacedName = Regex.Replace(item.Name ?? "", regexPattern, "").Replace("  ", " ").Trim();

                yield return new WindowsUpdateCompare
                {
                    Name = replacedName,
                    InstallDate = item.InstallDate,
                    AppEvent = AppEvents.Installed
                };
            }
        }
    }
}
