/*
 * Declares equality and hashing for Application, the shape an equality comparer needs.
 */
using ProgramsAndUpdatesDesktop.Models;

namespace ProgramsAndUpdatesDesktop.Interfaces
{
    public interface IApplicationComparer
    {
        bool Equals(Application x, Application y);
        int GetHashCode(Application obj);
    }
}
