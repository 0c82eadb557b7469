using System.Collections.Generic;

namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// A snapshot of the programs and updates, saved as one JSON file in the history folder.
    /// </summary>
    public class JsonDbFile
    {
        public List<Application> Application { get; set; }
        public List<WindowsUpdate> WindowsUpdate { get; set; }
    }
}
