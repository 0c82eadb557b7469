/*
 * Screen titled "About" that keeps the injected window manager in a public field.
 */
using Caliburn.Micro;
using System.Windows;

namespace ProgramsAndUpdatesDesktop.ViewModels
{
	class AboutViewModel : Caliburn.Micro.Screen
	{
		public IWindowManager WindowManager;

		public AboutViewModel(IWindowManager windowManager)
		{
			WindowManager = windowManager;
			DisplayName = "About";
		}

	}

}
