using System.Windows;

namespace ProgramsAndUpdatesDesktop.Views
{
    /// <summary>
    /// Its title comes from the view model's DisplayName.
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
