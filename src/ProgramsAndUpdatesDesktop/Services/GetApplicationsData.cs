using System.Collections.Generic;
using Microsoft.Win32;
using ProgramsAndUpdatesDesktop.Interfaces;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Services
{
    /// <summary>
    /// Reads the installed programs from the registry's Uninstall keys: the machine's, its 32-bit
    /// twin under WOW6432Node, and the current user's.
    /// </summary>
    public class GetApplicationsData : IGetApplicationsData
    {
        private const string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public IEnumerable<Application> GetInfo()
        {
            var keys = new[]
            {
                Registry.LocalMachine.OpenSubKey(uninstallKey),
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"),
                Registry.CurrentUser.OpenSubKey(uninstallKey)
            };
            foreach (var key in keys)
            {
                if (key == null)
                {
                    continue;
                }
                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    using (var subKey = key.OpenSubKey(subKeyName))
                    {
                        // Only entries with a DisplayName are programs; a missing value is "", since
                        // the comparison and the search call string methods on every field.
                        object displayName = subKey?.GetValue("DisplayName");
                        if (displayName == null)
                        {
                            continue;
                        }
                        yield return new Application
                        {
                            Name = displayName.ToString(),
                            Version = subKey.GetValue("DisplayVersion", "").ToString(),
                            Manufacturer = subKey.GetValue("Publisher", "").ToString(),
                            InstallDate = subKey.GetValue("InstallDate", "").ToString(),
                            SystemComponent = subKey.GetValue("SystemComponent", 0).ToString() == "1" ? ApplicationSystemComponent.System : ApplicationSystemComponent.NULL
                        };
                    }
                }
                key.Dispose();
            }
        }
    }
}
