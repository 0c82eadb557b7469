using System.Runtime.CompilerServices;
using log4net;

// log4net reads its settings from the log4net section of App.config the first time a logger is asked for.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace ProgramsAndUpdatesDesktop.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// A logger named after the file of its caller.
        /// </summary>
        public static ILog GetLogger([CallerFilePath] string fileName = "")
        {
            return LogManager.GetLogger(fileName);
        }
    }
}
