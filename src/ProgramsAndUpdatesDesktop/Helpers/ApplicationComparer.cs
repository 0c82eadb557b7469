using System.Collections.Generic;
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Helpers
{
    /// <summary>
    /// Programs are the same when name and version are, so a new version of a program counts as
    /// removed and installed, and the comparison then pairs the two into an update.
    /// </summary>
    public class ApplicationComparer : IEqualityComparer<Application>, Interfaces.IApplicationComparer
    {
        public bool Equals(Application x, Application y)
        {
            return x.Name == y.Name && x.Version == y.Version;
        }

        public int GetHashCode(Application obj)
        {
            return (obj.Name ?? "").GetHashCode() ^ (obj.Version ?? "").GetHashCode();
        }
    }
}
