/*
 * Code-behind for the main window; its constructor only loads the XAML-defined layout through
 * InitializeComponent and adds no logic of its own.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using ProgramsAndUpdatesDesktop.ViewModels;
using System.Management;
using System.Windows;
using System.Windows.Controls;

namespace ProgramsAndUpdatesDesktop.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : Window
	{
		public MainView()
		{
			InitializeComponent();

		}
	}
}
