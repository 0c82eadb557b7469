namespace ProgramsAndUpdatesDesktop.Models
{
    /// <summary>
    /// System marks a program whose SystemComponent value is 1; such programs are hidden from the
    /// ordinary list.
    /// </summary>
    public enum ApplicationSystemComponent
    {
        NULL,
        System
    }
}
