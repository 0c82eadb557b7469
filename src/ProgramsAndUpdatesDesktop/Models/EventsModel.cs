namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// Counts of the changes found between the last snapshot and the current state.
    /// </summary>
    public class EventsModel
    {
        public int Installed { get; set; }
        public int Removed { get; set; }
        public int Downgraded { get; set; }
        public int Updated { get; set; }
    }
}
