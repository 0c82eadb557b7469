/*
 * Byte-backed enum naming the change a comparison entry reports.
 */
namespace ProgramsAndUpdatesDesktop
{
    public enum AppEvents : byte
    {
        Removed,
        Installed,
        Updated,
        Downgraded
    }
}
