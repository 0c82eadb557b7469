namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// A program with what happened to it between two snapshots.
    /// </summary>
    public class ApplicationCompare : Application
    {
        public AppEvents AppEvent { get; set; }
    }
}
