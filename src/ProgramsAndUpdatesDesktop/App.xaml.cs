using System.Windows;

namespace ProgramsAndUpdatesDesktop
{
    /// <summary>
    /// The AppBootstrapper in the resources starts the program.
    /// </summary>
    public partial class App : Application
    {
    }
}
