namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// One entry of the Windows update history.
    /// </summary>
    public class WindowsUpdate
    {
        public string Name { get; set; }
        public string InstallDate { get; set; }
    }
}
