namespace ProgramsAndUpdatesDesktop.Interfaces
{
    /// <summary>
    /// The root view model that the bootstrapper shows at startup.
    /// </summary>
    public interface IShell
    {
    }
}
