// Stand-in for the version-reporting service, whose client is not part of this source: Start writes
// the program's name and version to the log.
using log4net;

namespace ProgramsAndUpdatesDesktop.Services
{
    public static class Obs
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Obs));

        public static void Start(string application, string version)
        {
            log.Info($"Obs.Start: {application} {version}");
        }
    }
}
