using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Helpers
{
    /// <summary>
    /// Updates are the same when name and install date are.
    /// </summary>
    public class WindowsUpdateComparer : IEqualityComparer<WindowsUpdate>
    {
        public bool Equals(WindowsUpdate x, WindowsUpdate y)
        {
            return x.Name == y.Name && x.InstallDate == y.InstallDate;
        }

        public int GetHashCode(WindowsUpdate obj)
        {
            return (obj.Name ?? "").GetHashCode() ^ (obj.InstallDate ?? "").GetHashCode();
        }
    }
}
