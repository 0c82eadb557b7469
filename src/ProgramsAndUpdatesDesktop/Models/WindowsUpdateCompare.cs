namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// An update with what happened to it between two snapshots.
    /// </summary>
    public class WindowsUpdateCompare : WindowsUpdate
    {
        public AppEvents AppEvent { get; set; }
    }
}
