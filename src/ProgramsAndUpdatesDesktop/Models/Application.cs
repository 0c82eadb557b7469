namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// One installed program, as read from an Uninstall key of the registry.
    /// </summary>
    public class Application
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Manufacturer { get; set; }
        public string InstallDate { get; set; }
        public ApplicationSystemComponent SystemComponent { get; set; }
    }
}
