/*
 * Empty view model that implements IShell and inherits property-change notification.
 */
using Caliburn.Micro;
using ProgramsAndUpdatesDesktop.Helpers;
using ProgramsAndUpdatesDesktop.Interfaces;

namespace ProgramsAndUpdatesDesktop
{
    public class ShellViewModel : PropertyChangedBase, IShell
	{
	}
}
