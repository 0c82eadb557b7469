/*
 * Code-behind for the software comparison window; the constructor only loads its XAML layout
 * through InitializeComponent.
 */
using ProgramsAndUpdatesDesktop.Interfaces.ViewModels;
using System.Windows;

namespace ProgramsAndUpdatesDesktop.Views
{
    /// <summary>
    /// Interaction logic for SoftwareComparationView.xaml
    /// </summary>
    public partial class SoftwareComparationView : Window
	{
		public SoftwareComparationView()
		{
			InitializeComponent();
			
		}
	}
}
